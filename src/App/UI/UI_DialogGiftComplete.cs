/*
 * Dialog that lists the gifts just received. Start turns horizontal scrolling off until the window
 * controller reports the window fully open. InitializeList clones a hidden template row once for
 * each received gift index and fills in its name, attribute icon, thumbnail and count by reward
 * category. The OK button closes the dialog first and then calls OnOk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cymemex.Framework;
using Cymemex.Framework.Entity;
using Cymemex.Framework.UI;
using App.Entity;

namespace App.UI
{
    public class UI_DialogGiftComplete : App.UI.UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField]
        private Text textNum;
        /// <summary>
        /// Template row. It is active only while InitializeList is cloning it, and is hidden
        /// otherwise so it never appears as a gift.
        /// </summary>
        [SerializeField]
        private UI_GiftCompleteItem itemOriginal;

        /// <summary>
        /// Called after Close when OK is pressed. It may stay null.
        /// </summary>
        public Action OnOk { get; set; }

        // Use this for initialization
        void Start()
        {
            // お知らせサーバーから取得したギフトの表示エリア
            ScrollRect scrollViewString = this.gameObject.GetComponentInChildren<ScrollRect>();

            // シーン遷移時の無駄なアニメーション防止
            scrollViewString.horizontalScrollbar.gameObject.SetActive(false);
            // Resets the scroll position and locks horizontal scrolling while the window opens.
            // The lock is lifted in onOpened below.
            scrollViewString.horizontalNormalizedPosition = 0;
            scrollViewString.horizontal = false;

            // ウィンドウコントローラーを取得しンドウが開ききった時の処理を記述する
            UI_WindowController WC = gameObject.GetComponent<UI_WindowController>();
            // ウィンドウが開ききった時の処理
            WC.onOpened = () =>
            {
                // Runs once the open animation finishes, which makes the list scrollable.
                scrollViewString.horizontal = true;
            };

            // INITIALIZE LIST
            itemOriginal.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// お知らせダイアログ初期化
        /// </summary>
        public void InitializeList(List<int> enReceivedList, List<Gift> oldGifts)
        {
            // The "received／total" counter appears only when there are more than one old gift. For
            // example, 2 received of 3 shows "2／3", and 0 or 1 old gifts leave it blank.
            if (oldGifts.Count > 1)
            {
                textNum.text = enReceivedList.Count + "／" + oldGifts.Count;
            }
            else
            {
                textNum.text = string.Empty;
            }
            // Switched on just while copies are made and switched off again after the loop.
            itemOriginal.gameObject.SetActive(true);
            // enReceivedList holds indexes into oldGifts. For example, {0, 2} makes two rows, for
            // oldGifts[0] and oldGifts[2]. An index outside oldGifts throws.
            for (int i = 0; i < enReceivedList.Count; i++)
            {
                // インスタンス
                var gift = oldGifts[enReceivedList[i]];

                // アイテム作成
                UI_GiftCompleteItem item = itemOriginal.gameObject.Instantiate().GetComponent<UI_GiftCompleteItem>();
                // false keeps the template's local layout values instead of its world position
                // under the shared parent.
                item.transform.SetParent(itemOriginal.transform.parent, false);
                // Rows are named by loop position i, not by the gift's index in oldGifts.
                item.name = "GiftCompleteItem" + i;

                // 属性をクリア
                item.CharaAttr = AppMain.CharaAttr.None;

                // ギフト状態によってボタンとアイテム画像切り替え
                switch ((AppMain.RewardCategory)gift.category)
                {
                    // Toy is the only category that sets an attribute icon. All others keep the
                    // None set above.
                    case AppMain.RewardCategory.Toy:
                        {
                            // Toy, Snack, Present, PuzzlePresent and Interior look up their name
                            // and thumbnail in master data by gift.itemId.
                            item.Name = Core.I.App.master.toys[gift.itemId].name;
                            item.CharaAttr = AppUtil.GetCharaAttr(Core.I.App.master.toys[gift.itemId]);
                            // 画像ロード
                            Core.I.App.assetBundleController.LoadToyThumb(gift.itemId, (Sprite s) =>
                            {
                                item.Thumb.sprite = s;
                            });
                        }
                        break;
                    case AppMain.RewardCategory.Snack:
                        {
                            item.Name = Core.I.App.master.snacks[gift.itemId].name;
                            // 画像ロード
                            Core.I.App.assetBundleController.LoadSnackThumb(gift.itemId, (Sprite s) =>
                            {
                                item.Thumb.sprite = s;
                            });
                        }
                        break;
                    case AppMain.RewardCategory.Present:
                        {
                            item.Name = Core.I.App.master.presents[gift.itemId].name;
                            // 画像ロード
                            Core.I.App.assetBundleController.LoadPresentThumb(gift.itemId, (Sprite s) =>
                            {
                                item.Thumb.sprite = s;
                            });
                        }
                        break;
                    case AppMain.RewardCategory.PuzzlePresent:
                        {
                            item.Name = Core.I.App.master.puzzlePresents[gift.itemId].name;
                            // 画像ロード
                            Core.I.App.assetBundleController.LoadPuzzlePresentThumb(gift.itemId, (Sprite s) =>
                            {
                                item.Thumb.sprite = s;
                            });
                        }
                        break;
                    case AppMain.RewardCategory.Interior:
                        {
                            item.Name = Core.I.App.master.interiorItem[gift.itemId].name;

                            // 画像ロード
                            Core.I.App.assetBundleController.LoadInteriorThumb(gift.itemId, (Sprite s) =>
                            {
                                item.Thumb.sprite = s;
                            });
                        }
                        break;
                    // Key, Coin, Dia and GachaTicket use fixed names and shared thumbnails, so
                    // itemId is ignored for them.
                    case AppMain.RewardCategory.Key:
                        {
                            item.Name = AppMain.NAME_KEY;

                            // 画像ロード
                            Core.I.App.assetBundleController.LoadCommonKeyThumb((Sprite s) =>
                            {
                                item.Thumb.sprite = s;
                            });
                        }
                        break;
                    case AppMain.RewardCategory.Coin:
                        {
                            item.Name = AppMain.NAME_COIN;

                            // 画像ロード
                            Core.I.App.assetBundleController.LoadCommonCoinThumb((Sprite s) =>
                            {
                                item.Thumb.sprite = s;
                            });
                        }
                        break;
                    // Free and paid dia appear the same way.
                    case AppMain.RewardCategory.Dia:
                    case AppMain.RewardCategory.PaidDia:
                        {
                            item.Name = AppMain.NAME_DIA;

                            // 画像ロード
                            Core.I.App.assetBundleController.LoadCommonDiaThumb((Sprite s) =>
                            {
                                item.Thumb.sprite = s;
                            });
                        }
                        break;
                    case AppMain.RewardCategory.GachaTicket:
                        {
                            // ガシャチケット
                            item.Name = AppMain.NAME_GACHA_TICKET;

                            // 画像ロード
                            Core.I.App.assetBundleController.LoadCommonGachaTicketThumb((Sprite s) =>
                            {
                                item.Thumb.sprite = s;
                            });
                        }
                        break;
                }
                // Runs for every row, including categories the switch does not handle, which keep
                // the template's name and image.
                item.SetNum((AppMain.RewardCategory)gift.category, gift.num);
            }
            // Hides the template again after cloning.
            itemOriginal.gameObject.SetActive(false);
        }

        public void OnButtonOkClick()
        {
            // Close runs before OnOk, so the callback can open another dialog.
            Close();

            if (OnOk != null)
            {
                OnOk();
            }
        }
    }
}
