/*
 * Runs the puzzle play screen. Initialize shows one of three prebuilt boards (Easy, Normal or
 * Hard), points currentMove at that board's UI_PuzzleMove and puts the given sprite on the piece
 * images; Start then wires the buttons and the board events. The menu, hint and shuffle buttons
 * either act on currentMove or raise the menu subject. Clear and fit events from all three boards
 * are merged, so whichever board is playing updates the remaining-piece text and raises the clear
 * subject. Hints are unlocked either by a video, limited by a wait time stored on the user, or by
 * buying them with coins through the API.
 */
using System;
using App.Entity;
using Cymemex.Framework;
using App.System.Utility;
using LSLibrary.AttributeLoader;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Ad;

namespace App.UI
{
    /// <summary>
    /// パズルゲーム画面のUIクラス
    /// </summary>
    public class UI_PuzzleGame : MonoBehaviour
    {
        /// <summary>
        /// パズルの難易度
        /// </summary>
        public enum PuzzleLevel
        {
            None = 0,
            Easy = 1,
            Normal = 2,
            Hard = 3,
        }

        [ChildComponent("Easy", true)]
        private GameObject easy;
        [ChildComponent("Easy/Move", true)]
        private UI_PuzzleMove easyMove;
        [ChildComponent("Normal", true)]
        private GameObject normal;
        [ChildComponent("Normal/Move", true)]
        private UI_PuzzleMove normalMove;
        [ChildComponent("Hard", true)]
        private GameObject hard;
        [ChildComponent("Hard/Move", true)]
        private UI_PuzzleMove hardMove;
        [ChildComponent("Board/Bottom/Menu", true)]
        private Button menuButton = null;
        [ChildComponent("Board/Bottom/Hints", true)]
        private Button hintsButton = null;
        [ChildComponent("Board/Top/Shuffle", true)]
        private Button shuffleButton = null;
        [ChildComponent("Remain", true)]
        private Text remainText = null;
        [RegexFind]
        [ChildComponents("Move[0-9][0-9]/image", true)]
        private Image[] images;
        [TypeComponent("Ad/Puzzle/Admob/Banner")]
        private AdmobBanner admobBanner = null;
        [TypeComponent("Ad/Puzzle/Nend/Banner")]
        private NendBanner nendBanner = null;
        [TypeComponent("")]
        private DataStore dataStore;
        [SerializeField]
        private UI_DialogYesNo hintDialogPrefab;
        [SerializeField]
        private UI_DialogPuzzleCoinLack coinLackDialogPrefab;

        private GameObject currentLevel;
        private UI_PuzzleMove currentMove;
        private Subject<Unit> menu;
        private Subject<Unit> clear;

        /// <summary>
        /// Minutes a player must wait after the last video before a video hint is offered again;
        /// CanShowVideo compares this value with TotalMinutes. If dataStore is unset, it is looked
        /// up once in the scene and cached in the field. If it is still missing, 1440 minutes (24
        /// hours) is used.
        /// </summary>
        private int VideoWaitTime {
            get {
                if (dataStore == null)
                {
                    dataStore = FindObjectOfType<DataStore>();
                    if (dataStore == null)
                    {
                        Debug.Log("VideoWaitTime: default 1 days");
                        return 1440;
                    }
                }
                Debug.Log("VideoWaitTime: " + dataStore.puzzleVideoShowWaitTime);
                return dataStore.puzzleVideoShowWaitTime;
            }            
        }

        /// <summary>
        /// True once more than VideoWaitTime minutes have passed since the user's
        /// NextPuzzleShowVideoTime, which the hint handler sets to the moment a video is started.
        /// Example: with the default of 1440, a video started 1000 minutes ago gives false and one
        /// started 1500 minutes ago gives true. Each read evaluates DateTime.Now again.
        /// </summary>
        private bool CanShowVideo {
            get {
                var diff = DateTime.Now - SingletonMonoBehaviour<Core>.I.App.user.NextPuzzleShowVideoTime;
                Debug.LogFormat("UI_PuzzleGame pass days {0} hours {1} minuts {2}", diff.TotalDays, diff.TotalHours, diff.TotalMinutes);
                var value = diff.TotalMinutes > VideoWaitTime;
                Debug.LogFormat("UI_PuzzleGame CanShowVideo " + value);
                return value;
            }
        }

        void Start()
        {
            // メニューボタンイベント
            menuButton
                .OnClickAsObservable()
                .Subscribe(_ => OnMenu())
                .AddTo(this);

            // ヒントボタンイベント
            hintsButton
                .OnClickAsObservable()
                .Subscribe(_ =>
                           {
                               // The dialog's video mode is decided when it opens.
                               var dlg = SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenDialog(hintDialogPrefab);
                               dlg.GetComponent<UI_DialogPuzzleHint>().videoMode = CanShowVideo;
                               // On yes, CanShowVideo is read again at tap time. In video mode a
                               // VIP user gets the hint at once and the wait timer is not reset,
                               // so the free hint stays available. Other users restart the timer
                               // and watch a video ad, and they get the hint whether the ad
                               // succeeds or fails. Otherwise the hint is bought with coins, and a
                               // false result opens the coin-lack dialog. In every path, dlg.Close
                               // runs right after the ad or purchase is started, not from its
                               // callback.
                               dlg.OnYes = () =>
                               {
                                   // ヒント獲得
                                   if (CanShowVideo)
                                   {
                                       Action OnSuccessOrFail = () =>
                                       {
                                           currentMove.UseHint();
                                       };
                                       if (SingletonMonoBehaviour<Core>.I.App.iAPController.hasVip.Value)
                                       {
                                           OnSuccessOrFail();
                                       }
                                       else
                                       {
                                           // The time is stamped before the ad shows, so the wait
                                           // restarts even if the ad fails.
                                           SingletonMonoBehaviour<Core>.I.App.user.NextPuzzleShowVideoTime = DateTime.Now;
                                           SingletonMonoBehaviour<Core>.I.App.videoAdManager.Show(OnSuccessOrFail, OnSuccessOrFail);
                                       }
                                   }
                                   else
                                   {
                                       // コインで獲得
                                       SingletonMonoBehaviour<Core>.I.App.api.BuyPuzzleHint(
                                           result =>
                                           {
                                               if (result)
                                               {
                                                   currentMove.UseHint();
                                               }
                                               else
                                               {
                                                   SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenDialog(coinLackDialogPrefab);
                                               }
                                           });
                                   }
                                   // ダイアログを閉じて終了
                                   dlg.Close();
                               };
                               dlg.OnNo = () =>
                                  {
                                      // ダイアログを閉じて終了
                                      dlg.Close();
                                  };
                           })
                .AddTo(this);

            // シャッフルボタンイベント
            shuffleButton
                .OnClickAsObservable()
                .Subscribe(_ => SingletonMonoBehaviour<Core>.I.App.dialogManager.OpenYesNoDialog("パズルのピースをシャッフルしますか？", () => { currentMove.Shuffle(); }))
                .AddTo(this);

            // 正解イベント
            Observable.Merge(
                easyMove.ClearAsObservable(),
                normalMove.ClearAsObservable(),
                hardMove.ClearAsObservable())
                .Subscribe(_ => OnClear())
                .AddTo(this);

            // 配置イベント
            Observable.Merge(
                easyMove.FitAsObservable(),
                normalMove.FitAsObservable(),
                hardMove.FitAsObservable())
                .Subscribe(_ => {
                    // Fit fires once when a board starts and again after each piece is placed. For
                    // example, with 16 pieces and 3 placed the text reads ピース：13/16, because
                    // RemainPiece counts the pieces still to place.
                    remainText.text = string.Format("ピース：{0}/{1}", currentMove.RemainPiece, currentMove.MaxPiece);
                })
                .AddTo(this);

            // 動画見たら遊べるダイアログ出す
            if (CanShowVideo)
            {
                // When a video hint is available on entry, an OK dialog announces it. Its canvas
                // is disabled at once and enabled again after one frame through DelayFrame, so the
                // dialog first appears on the next frame. The delayed subscription is tied to this
                // object.
                var dlg = SingletonMonoBehaviour<Core>.I.App.OpenOkDialog() as UI_DialogOk;
                dlg.text = "動画を見るとヒントを使うことができます！";
                dlg.GetComponent<Canvas>().enabled = false;
                Observable.Return(1)
                    .DelayFrame(1)
                    .Subscribe(_ =>
                       {
                           dlg.GetComponent<Canvas>().enabled = true;
                       })
                    .AddTo(this);
            }
        }

        /// <summary>
        /// UIの初期化
        /// </summary>
        /// <param name="level">難易度</param>
        /// <param name="sprite">表示する画像</param>
        public void Initialize(PuzzleLevel level, Sprite sprite)
        {
            // Runs the attribute loader on this object before any of the attribute-marked fields
            // below are read. All three boards are then hidden, and only the chosen one is shown
            // again at the end.
            AttributeLoader.Load(this, true);

            easy.SetActive(false);
            normal.SetActive(false);
            hard.SetActive(false);

            if (level == PuzzleLevel.Easy)
            {
                currentLevel = easy;
                currentMove = easyMove;
            }
            else if (level == PuzzleLevel.Normal)
            {
                currentLevel = normal;
                currentMove = normalMove;
            }
            else if (level == PuzzleLevel.Hard)
            {
                currentLevel = hard;
                currentMove = hardMove;
            }

            foreach (var image in images)
            {
                image.sprite = sprite;
            }

            currentLevel.SetActive(true);
        }

        void OnEnable()
        {
            // Random.Range with ints excludes the upper bound, so rand runs from 0 to 99 and
            // dataStore.admobBanner acts as a share out of 100. For example, a value of 30 shows
            // the AdMob banner for 30 of the 100 outcomes and the Nend banner for the rest.
            int rand = UnityEngine.Random.Range(0, 100);
            if (rand < dataStore.admobBanner)
            {
                admobBanner.Show();
            }
            else
            {
                nendBanner.Show();
            }
        }

        void OnDisable()
        {
            // Both banners are hidden, whichever one was shown.
            admobBanner.Hide();
            nendBanner.Hide();
        }

        /// <summary>
        /// メニューボタンイベント
        /// </summary>
        void OnMenu()
        {
            // The menu subject exists only after MenuAsObservable has been called, so clicks made
            // before any subscriber are dropped.
            if (menu != null)
            {
                menu.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// パズルクリアイベント
        /// </summary>
        void OnClear()
        {
            if (clear != null)
            {
                clear.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// メニュー時のイベントを登録
        /// </summary>
        /// <returns>イベント登録状態</returns>
        public IObservable<Unit> MenuAsObservable()
        {
            // Creates the subject on the first call and returns the same one afterwards, so every
            // caller shares one stream.
            return menu ?? (menu = new Subject<Unit>());
        }

        /// <summary>
        /// 完了時のイベントを登録
        /// </summary>
        /// <returns>イベント登録状態</returns>
        public IObservable<Unit> ClearAsObservable()
        {
            // Created lazily like menu; until it exists, OnClear drops the event.
            return clear ?? (clear = new Subject<Unit>());
        }
    }
}
