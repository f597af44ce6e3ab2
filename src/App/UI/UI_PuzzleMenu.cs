/*
 * Drives the menu for one selected puzzle. Start reads the price and id from puzzleSelect and
 * checks whether the user's PuzzleList already holds that product. It then switches between the
 * full board with a buy section and the short board without one. The game button raises the game
 * subject, the room button changes to the Puzzle scene, and the buy button opens a purchase dialog
 * whose yes path calls the BuyPuzzle API. Initialize only sets the completed image, and the device
 * back key acts as the game button when no dialog is open.
 */
using System;
using App.Entity;
using Cymemex.Framework;
using static App.System.User;
using App.System.Utility;
using LSLibrary.AttributeLoader;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using Ad;

namespace App.UI
{
    /// <summary>
    /// パズルメニュー画面のUIクラス
    /// </summary>
    public class UI_PuzzleMenu : AttributeLoaderBaseBehaviour
    {
        [SerializeField]
        private UI_DialogPuzzleFromDia buyDialogPrefab;
        [SerializeField]
        private UI_PuzzleSelect puzzleSelect;
        [SerializeField]
        private UI_Dialog buyCompleteDialogPrefab;

        [ChildComponent("Frame/Complete", true)]
        private Image image = null;
        [ChildComponent("Game", true)]
        private Button gameButton = null;
        [ChildComponent("Room", true)]
        private Button roomButton = null;
        [ChildComponent("Buy", true)]
        private Button buyButton = null;
        [ChildComponent("Price", true)]
        private Text priceText = null;
        [ChildComponent("Board", true)]
        private GameObject board = null;
        [ChildComponent("BoardShort", true)]
        private GameObject boardShort = null;
        [ChildComponent("Buy", true)]
        private GameObject buy = null;
        [ChildComponent("BottomButtons", true)]
        private RectTransform bottomButton = null;
        [TypeComponent("")]
        UI_PuzzleMove puzzleMove = null;
        private Subject<Unit> game;

        void Start()
        {
            // お値段を取得
            var table = SingletonMonoBehaviour<Core>.I.App.master.puzzleItems;
            var list = SingletonMonoBehaviour<Core>.I.App.user.PuzzleList;
            priceText.text = puzzleSelect.Price.ToString();

            // FindIndex returns -1 when no owned entry has the selected productId. So an unowned
            // puzzle shows board and buy, while an owned one shows boardShort and hides buy.
            int find = list.FindIndex(one => one.productId == puzzleSelect.SelectId);
            if (find == -1)
            {
                board.SetActive(true);
                boardShort.SetActive(false);
                buy.SetActive(true);
            }
            else
            {
                board.SetActive(false);
                boardShort.SetActive(true);
                buy.SetActive(false);
            }

            // ゲームボタンイベント
            gameButton
                .OnClickAsObservable()
                .Subscribe(_ => OnGame())
                .AddTo(this);

            // 部屋ボタンイベント
            roomButton
                .OnClickAsObservable()
                .Subscribe(_ => SingletonMonoBehaviour<Core>.I.ChangeScene("Puzzle"))
                .AddTo(this);

            // 買うぼたんイベント
            buyButton
                .OnClickAsObservable()
                .Subscribe(_ => 
                {
                    // The dialog's price is set two frames after it opens, through DelayFrame(2).
                    // That subscription and the yes/no subscriptions are added to the dialog, so
                    // they are disposed when the dialog is destroyed.
                    var dialog = SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenDialog(buyDialogPrefab);

                    Observable.Return(1)
                        .DelayFrame(2)
                        .Subscribe(__ =>
                        {
                            dialog.Initialize(puzzleSelect.Price);
                        })
                        .AddTo(dialog);

                    dialog.YesAsObservable()
                        .Subscribe(__ =>
                        {
                            // When the API callback arrives, the dialog closes, puzzleMove.Clear
                            // raises that board's clear event, and the purchase-complete dialog
                            // opens. These steps run for any result value.
                            SingletonMonoBehaviour<Core>.I.App.api.BuyPuzzle(puzzleSelect.SelectId, (result) =>
                            {
                                dialog.Close();
                                puzzleMove.Clear();
                                // 購入完了ダイアログを出す
                                var completeDlg = SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenDialog(buyCompleteDialogPrefab);
                            });

                        })
                        .AddTo(dialog);

                    dialog.NoAsObservable()
                        .Subscribe(__ =>
                        {
                            dialog.Close();
                        })
                        .AddTo(dialog);
                })
                .AddTo(this);
        }

        /// <summary>
        /// UIの初期化
        /// </summary>
        /// <param name="sprite">表示する画像</param>
        public void Initialize(Sprite sprite)
        {
            image.sprite = sprite;
        }

        void Update()
        {
            if (App.System.BackButtonController.BackButtonDown())
            {
                var dlg = SingletonMonoBehaviour<Core>.I.App.dialogManager.GetTopDialog();
                if (dlg == null)
                {
                    OnTerminalBackButtonClick();
                }
            }
        }

        public void OnTerminalBackButtonClick()
        {
            // The back key is routed to the game button.
            AppUtil.EmulateButtonTweenPush(gameButton);
        }

        /// <summary>
        /// ゲームボタンイベント
        /// </summary>
        void OnGame()
        {
            // The game subject exists only after GameAsObservable has been called; clicks made
            // before then are dropped.
            if (game != null)
            {
                game.OnNext(Unit.Default);
            }   
        }

        /// <summary>
        /// ゲーム時のイベントを登録
        /// </summary>
        /// <returns>イベント登録状態</returns>
        public IObservable<Unit> GameAsObservable()
        {
            return game ?? (game = new Subject<Unit>());
        }
    }
}
