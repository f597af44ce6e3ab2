/*
 * Gift inbox dialog: on start it asks the api for gift data and, on success, fills a scroll list
 * by cloning a hidden template row once per gift in Core.I.App.master.gifts, naming and
 * thumbnailing each row by its reward category. Receiving one gift or all of them snapshots the
 * chosen gifts, sends their ids to the api and, on success, grants each one through ReceiveItem,
 * whose status sorts them into received and unreceived lists. Received gifts appear in a
 * completion dialog. Unreceived ones, converted to coins, appear afterwards in a one-item or a
 * several-items exchange dialog. The list is then rebuilt from the master data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cymemex.Framework;
using App.UI;
using App.Entity;

namespace App.UI
{
    public class UI_DialogGift : UI_Dialog
    {
        #region Private Const Variables


        #endregion Private Const Variables

        #region Private Variables

        [Header ("Private Reference")]
        [SerializeField]
        private Text textNum;

        /// <summary>
        /// Template row. It stays inactive and is switched on only while clones are made, so each
        /// clone starts active.
        /// </summary>
        [SerializeField]
        private UI_GiftItem itemOriginal;

        /// <summary>
        /// Placeholder shown instead of the list when there are no gifts.
        /// </summary>
        [SerializeField]
        private GameObject textEmpty;

        [SerializeField]
        private Button buttonReceiveAll;

        /// <summary>
        /// Completion dialog listing what was received, filled through its InitializeList.
        /// </summary>
        [SerializeField]
        private UI_DialogGiftComplete DialogGiftComplete;

        /// <summary>
        /// Exchange dialog used when exactly one gift could not be received; the plural one below
        /// is used for more than one.
        /// </summary>
        [SerializeField]
        private UI_DialogPresentToCoin DialogExchangeToCoin;

        [SerializeField]
        private UI_DialogPresentToCoin DialogExchangeToCoins;

        /// <summary>
        /// Number of toy units that went over the owned-count limit, keyed by gift. ReceiveItem
        /// fills it and ShowUnReceiveDialog reads it to price the coin total.
        /// </summary>
        private Dictionary<Gift, int> overflowList = new Dictionary<Gift, int> ();


        #endregion Private Variables

        #region Public Variables

        /// <summary>
        /// Run after the close button closes the dialog, if set.
        /// </summary>
        public Action OnClose { get; set; }

        #endregion Public Variables

        #region Unity Methods

        // Use this for initialization
        void Start ()
        {
            // Hide the template first so it does not show as a row while the request is pending.
            itemOriginal.gameObject.SetActive (false);

            Core.I.App.api.GetGiftData (
                (isSuccess) => 
                {
                    // The callback reports 0 for success; only then is the list built, otherwise
                    // it stays empty.
                    if (isSuccess == 0) 
                    {
                        Debug.Log ("お届け物取得成功");
                        InitializeList ();
                    } else 
                    {
                        Debug.Log ("お届け物取得失敗");
                    }
                });
        }

        // Update is called once per frame
        void Update ()
        {

        }

        #endregion Unity Methods

        #region Public Methods

        /// <summary>
        /// アイテム初期化
        /// </summary>
        public void InitializeList ()
        {
            // cnt is also the number the counter shows, including 0.
            int cnt = Core.I.App.master.gifts.Count;

            if (cnt > 0)
            {
                // Instantiate copies the template's active state, so the template is switched on
                // here to make every clone active, then switched off again after the loop.
                itemOriginal.gameObject.SetActive (true);

                for (int i = 0; i < Core.I.App.master.gifts.Count; i++) 
                {
                    Gift gift = Core.I.App.master.gifts.GetByIndex (i);
                    var item = GameObjectExtensions.Instantiate (itemOriginal.gameObject).GetComponent<UI_GiftItem> ();
                    // Clones go under the template's parent with worldPositionStays false, so
                    // their layout values stay local to the list.
                    item.transform.SetParent (itemOriginal.transform.parent, false);
                    item.name = "GiftItem" + i;
                    item.giftId = gift.id;
                    item.Msg = gift.msg;
                    // The category picks the master table for the name and the loader for the
                    // thumbnail; Key, Coin, Dia and gacha ticket rows use fixed names.
                    AppMain.RewardCategory cate = (AppMain.RewardCategory)gift.category;
                    if (cate == AppMain.RewardCategory.Toy)
                    {
                        item.Name = Core.I.App.master.toys[gift.itemId].name;
                        // Thumbnails arrive asynchronously. Each callback captures its own clone's
                        // item, so every sprite lands on the right row even if the loads finish
                        // out of order.
                        Core.I.App.assetBundleController.LoadToyThumb (gift.itemId,
                            (s) => 
                            {
                                item.Thumb.sprite = s;
                            });
                    }
                    else if (cate == AppMain.RewardCategory.Snack)
                    {
                        item.Name = Core.I.App.master.snacks[gift.itemId].name;
                        Core.I.App.assetBundleController.LoadSnackThumb (gift.itemId,
                            (s) => 
                            {
                                item.Thumb.sprite = s;
                            });
                    }
                    else if (cate == AppMain.RewardCategory.Present)
                    {
                        item.Name = Core.I.App.master.presents[gift.itemId].name;
                        Core.I.App.assetBundleController.LoadPresentThumb (gift.itemId,
                            (s) => 
                            {
                                item.Thumb.sprite = s;
                            });
                    }
                    else if (cate == AppMain.RewardCategory.PuzzlePresent)
                    {
                        item.Name = Core.I.App.master.puzzlePresents[gift.itemId].name;
                        Core.I.App.assetBundleController.LoadPuzzlePresentThumb (gift.itemId,
                            (s) => 
                            {
                                item.Thumb.sprite = s;
                            });
                    }
                    else if (cate == AppMain.RewardCategory.Interior)
                    {
                        item.Name = Core.I.App.master.interiorItem[gift.itemId].name;
                        Core.I.App.assetBundleController.LoadInteriorThumb (gift.itemId,
                            (s) => 
                            {
                                item.Thumb.sprite = s;
                            });
                    }
                    else if (cate == AppMain.RewardCategory.Key)
                    {
                        item.Name = AppMain.NAME_KEY;
                        Core.I.App.assetBundleController.LoadCommonKeyThumb (
                            (s) => 
                            {
                                item.Thumb.sprite = s;
                            });
                    }
                    else if (cate == AppMain.RewardCategory.Coin)
                    {
                        item.Name = AppMain.NAME_COIN;
                        Core.I.App.assetBundleController.LoadCommonCoinThumb (
                            (s) => 
                            {
                                item.Thumb.sprite = s;
                            });
                    }
                    else if (cate == AppMain.RewardCategory.Dia || cate == AppMain.RewardCategory.PaidDia)
                    {
                        item.Name = AppMain.NAME_DIA;
                        Core.I.App.assetBundleController.LoadCommonDiaThumb (
                            (s) => 
                            {
                                item.Thumb.sprite = s;
                            });
                    }
                    else if (cate == AppMain.RewardCategory.GachaTicket)
                    {
                        item.Name = AppMain.NAME_GACHA_TICKET;
                        Core.I.App.assetBundleController.LoadCommonGachaTicketThumb (
                            (s) => 
                            {
                                item.Thumb.sprite = s;
                            });
                    }
                    item.SetNum (cate, gift.num);
                }
                itemOriginal.gameObject.SetActive (false);
                textEmpty.SetActive (false);
                buttonReceiveAll.interactable = true;
            }
            else
            {
                // With no gifts the template stays hidden, the empty text shows and receive-all is
                // disabled.
                itemOriginal.gameObject.SetActive (false);
                textEmpty.SetActive (true);
                buttonReceiveAll.interactable = false;
            }

            // For example, 3 gifts with a GiftItemMax of 100 would show 3／100.
            SetNum (cnt, AppMain.GiftItemMax);
        }

		/// <summary>
		/// アイテム更新(受取処理後用)
		/// </summary>
		public void UpdateList ()
		{
			//アイテム破棄(テンプレ以外)
			itemOriginal.transform.parent.gameObject.SetActive(false);
			// Destroy takes effect only at the end of the frame, so the old rows still exist while
			// InitializeList adds new ones. The parent is kept inactive over the rebuild and
			// switched on again at the end.
			foreach (Transform tf in itemOriginal.transform.parent.transform)
			{
				// The template must survive because InitializeList clones it again.
				if(tf.gameObject != itemOriginal.gameObject)
					Destroy(tf.gameObject);
			}

			//アイテム初期化
			InitializeList();

			itemOriginal.transform.parent.gameObject.SetActive(true);
		}

        public void OnButtonGiftItemReceiveClick (UI_GiftItem item)
        {
            Debug.Log ("受取" + item.name);
            // Uses the gift id stored on the row when the list was built.
            ReceiveGift (item.giftId);
        }

        public void OnButtonReceiveAllClick ()
        {
            Debug.Log ("全部受け取る");
            // ReceiveGift treats any id of 0 or less as receive-all.
            ReceiveGift (-1);
        }

        public void OnButtonCloseClick ()
        {
            Close ();
            if (OnClose != null)
                OnClose ();
        }

        #endregion Public Methods

        #region Private Methods

        private void SetNum (int num, int max)
        {
            textNum.text = num + "／" + max;
        }

        /// <summary>
        /// A giftId above 0 receives that gift alone, looked up by id. Any other value collects
        /// every gift in master order, looked up by position.
        /// </summary>
        private void ReceiveGift (int giftId)
        {
            // The gifts are copied into oldGifts before the request. The list is rebuilt
            // afterwards, and ReceiveItem and the dialogs index into this snapshot by position.
            var oldGifts = new List<Gift> ();
            var sendGiftIds = new List<int> ();
            if (giftId > 0) 
            {
                var gift = Core.I.App.master.gifts[giftId];
                sendGiftIds.Add (gift.id);
                oldGifts.Add (gift);
            } else 
            {
                for (int i = 0; i < Core.I.App.master.gifts.Count; i++) 
                {
                    Gift gift = Core.I.App.master.gifts.GetByIndex (i);
                    sendGiftIds.Add (gift.id);
                    oldGifts.Add (gift);
                }
            }

            // The callback captures sendGiftIds and oldGifts and builds its two result lists from
            // positions in oldGifts.
            Core.I.App.api.ReceiveGift (sendGiftIds,
                (isSuccess) => 
                {
                    // On failure nothing is granted and the list is left as it is.
                    if (!isSuccess)
                        return;

                    var receiveList = new List<int> ();
                    var unReceivedList = new List<int> ();
                    for (int i = 0; i < oldGifts.Count; i++)
                    {
						// Status 1 means fully received. Status 2 or more means partly received
						// with the rest turned into coins, so the gift goes in both lists. Status
						// 0 means nothing was received.
						int sts = ReceiveItem (i, oldGifts);

                        if (sts == 1)
                            receiveList.Add (i);
                        else
                        if (sts >= 2)
                        {
                            //どちらもを受け取った
                            receiveList.Add (i);
                            //上限分はもらってないよ
                            unReceivedList.Add (i);
                        }
                        else
                            unReceivedList.Add (i);
                    }


                    if (receiveList.Count > 0)
                    {
                        // The completion dialog is filled in its onStart hook. The unreceived
                        // dialog waits for the completion dialog's OK, so the two never overlap.
                        var dlg = OpenDialog<UI_DialogGiftComplete> (DialogGiftComplete);
                        dlg.GetComponent<UI_WindowController> ().onStart =
                            () => 
                            {
                                dlg.InitializeList (receiveList, oldGifts);
                            };
                        dlg.OnOk =
                            () => 
                            {
                                if (unReceivedList.Count > 0)
                                    ShowUnReceiveDialog (unReceivedList, oldGifts);
                            };
                    }
                    else
                    {
                        if (unReceivedList.Count > 0)
                            ShowUnReceiveDialog (unReceivedList, oldGifts);
                    }

                    // Save, login and the list rebuild run right after the dialogs open, without
                    // waiting for the player; the login result is only logged.
                    Core.I.App.user.Save ();

                    // 情報取得
                    Core.I.App.api.Login (
                        (loginCode) => 
                        {
                            Debug.Log ("お届けものでアイテム獲得のログイン");
                            if (loginCode == 0) 
                            {

                            }
                        });

					//リストの更新
					UpdateList();
                }
            );
        }

		/// <summary>
		/// アイテムの受け取り
		/// </summary>
		/// <param name="giftIdx">お届け物一覧インデックス</param>
		/// <param name="oldGifts">元お届け物リスト</param>
		private int ReceiveItem (int giftIdx, List<Gift> oldGifts)
        {
            // Status stays 1 unless a cap branch below lowers it or a toy overflow raises it.
            int sts = 1;
            var gift = oldGifts[giftIdx];
            AppMain.RewardCategory cate = (AppMain.RewardCategory)gift.category;
            if (cate == AppMain.RewardCategory.Toy)
            {
				//トイ
                var toy = Core.I.App.master.toys[gift.itemId];
                var listIdx = AppUtil.FindToyListIndex (gift.itemId);
                // A toy missing from the user's toy list counts as 0 owned.
                var cnt = (listIdx < 0) ? 0 : Core.I.App.user.ToyList[listIdx].num;
                var limit = AppUtil.GetToyItemMax (toy);
                // over is the number of units beyond the room left under the limit. Example: limit
                // 10, owned 7 and gift 5 give over 2, so 3 toys are added, coins for 2 are paid
                // and the status is 2. With 10 already owned the room is 0, so no toy is added and
                // the status drops to 0.
                var over = (gift.num - (limit - cnt));
				if (over > 0)
				{
					//上限を超えてるので、コインに交換
					sts = 2;
                    // cntが0より大きい場合上限分を追加
                    if (limit - cnt > 0) {
                        gift.num = (limit - cnt);
				        Core.I.App.api.AddToy (gift.itemId, gift.num);
                    } else
					    sts = 0;
					// Coins for the overflow units are paid at the toy's sellPrice in both cases.
					Core.I.App.api.AddCoin (Core.I.App.master.toys[gift.itemId].sellPrice * over);
                    //例) oldValue:5, remain:3, over:2
                    overflowList.Add (gift, over);
				}
				else
                {
                    Core.I.App.api.AddToy (gift.itemId, gift.num);
                }
            }
            else if (cate == AppMain.RewardCategory.Snack)
            {
				//駄菓子
                var listIdx = AppUtil.FindSnackListIndex (gift.itemId);
                // Snacks are all-or-nothing. At SnackItemMax the whole gift is declined and one
                // sellPrice is paid, whatever gift.num is; below the cap the full amount is added.
                if (listIdx >= 0 && Core.I.App.user.SnackList[listIdx].num >= AppMain.SnackItemMax)
                {
                    sts = 0;
                    Core.I.App.api.AddCoin (Core.I.App.master.snacks[gift.itemId].sellPrice);
                }
                else
                    Core.I.App.api.AddSnack (gift.itemId, gift.num);
            }
            else if (cate == AppMain.RewardCategory.Present)
            {
				//おくりもの
                var listIdx = AppUtil.FindPresentListIndex (gift.itemId);
                // Presents follow the same rule, with PresentItemMax.
                if (listIdx >= 0 && Core.I.App.user.PresentList[listIdx].num >= AppMain.PresentItemMax)
                {
                    sts = 0;
                    Core.I.App.api.AddCoin (Core.I.App.master.presents[gift.itemId].sellPrice);
                }
                else
                    Core.I.App.api.AddPresent (gift.itemId, gift.num);
            }
            else if (cate == AppMain.RewardCategory.PuzzlePresent)
            {
				//パズルプレゼント(表示しないはず)
                var listIdx = AppUtil.FindPuzzlePresentListIndex (gift.itemId);
                // At the cap, puzzle presents and interiors pay a coin amount of 0.
                if (listIdx >= 0 && Core.I.App.user.PuzzlePresentList[listIdx].num >= AppMain.PuzzlePresentItemMax)
                {
                    sts = 0;
                    Core.I.App.api.AddCoin (0);
                }
                else
                    Core.I.App.api.AddPuzzlePresent (gift.itemId, gift.num);
            }
            else if (cate == AppMain.RewardCategory.Interior)
            {
				//インテリア
				var listIdx = AppUtil.FindInteriorListIndex (gift.itemId);
				if (listIdx >= 0 && Core.I.App.user.InteriorList[listIdx].num >= AppMain.InteriorItemMax)
				{
					sts = 0;
					Core.I.App.api.AddCoin (0);
				}
				else
					Core.I.App.api.AddInterior (gift.itemId, gift.num);
			}
            else if (cate == AppMain.RewardCategory.GachaTicket)
            {
                // The ticket grant result is only logged, and the status stays 1.
                Core.I.App.api.AddGachaTicket (gift.num, 
                    (result) => {
                        Debug.LogFormat("UI_DialogGift result {0} num {1}", result, gift.num);
                    });
            }
			return sts;
		}

		/// <summary>
		/// 受け取れなかった時の獲得メッセージ
		/// </summary>
		/// <param name="unReceivedList">受け取れなかったリスト</param>
		/// <param name="oldGifts">おくりものリスト</param>
		private void ShowUnReceiveDialog(List<int> unReceivedList, List<Gift> oldGifts)
		{
			// dstr collects the item names, one per line, and cind the coin total for the exchange
			// dialog.
			var dstr = string.Empty;
			int cind = 0;
			for (int j = 0; j < unReceivedList.Count; j++)
			{
				var gift = oldGifts[unReceivedList[j]];
				if (dstr.Length > 0)
					dstr += "\n";
				AppMain.RewardCategory cate = (AppMain.RewardCategory)gift.category;
				if (cate == AppMain.RewardCategory.Toy)
				{
					dstr += Core.I.App.master.toys[gift.itemId].name;
					// Toys are priced by their overflow count from ReceiveItem, or as one unit
					// when there is no entry. Example: sellPrice 20 with an overflow of 2 adds 40.
					int ovn = 1;
					if (overflowList.ContainsKey (gift))
					{
						ovn = overflowList[gift];
					}
					cind += Core.I.App.master.toys[gift.itemId].sellPrice * ovn;
				}
				else if (cate == AppMain.RewardCategory.Snack)
				{
					dstr += Core.I.App.master.snacks[gift.itemId].name;
					cind += Core.I.App.master.snacks[gift.itemId].sellPrice;
				}
				else if (cate == AppMain.RewardCategory.Present)
				{
					dstr += Core.I.App.master.presents[gift.itemId].name;
					cind += Core.I.App.master.presents[gift.itemId].sellPrice;
				}
				else if (cate == AppMain.RewardCategory.PuzzlePresent)
				{
					// Puzzle presents add only a name, with no coins.
					dstr += Core.I.App.master.puzzlePresents[gift.itemId].name;
				}
			}

			// More than one entry picks the plural dialog; both dialogs get the same name text and
			// coin total.
			if (unReceivedList.Count > 1)
			{
				var dlgReject = OpenDialog<UI_DialogPresentToCoin> (DialogExchangeToCoins);
				dlgReject.Name = dstr;
				dlgReject.Coin = cind;
			}
			else
			{
				var dlgReject = OpenDialog<UI_DialogPresentToCoin> (DialogExchangeToCoin);
				dlgReject.Name = dstr; 
				dlgReject.Coin = cind;
			}

			// コインで購入
			Core.I.App.api.ExchangeGiftToCoin (cind, 
				(result) => {
					Debug.LogFormat ("UI_DialogGift Exchange coin: {0} result: {1}", cind, result);
				});
        }

        #endregion Private Methods
    }
}
