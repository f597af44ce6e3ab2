/*
 * Runs the chain of dialogs shown on entering the home screen, one at a time, and signals when
 * none are left. Initialize splits the comma-separated notice IDs held in the shared user
 * temporary data and calls CheckDialog, which picks and opens the next dialog. Each dialog's close
 * or OK callback calls CheckDialog again, so the chain moves on only as the user dismisses
 * dialogs. Notice details go first, indexed by topicInfoIdx, then the notice list once, then the
 * login bonus, subscription end, rebuy, start dash, comeback and tutorial skip dialogs in that
 * priority. When none applies, flags are cleared and checkDialogFinished emits; separately, Awake
 * reopens the subscription-end dialog after a subscription purchase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App.System;
using App.Entity;
using Cymemex.Framework;
using System.Linq;
using UniRx;
using System;

namespace App.UI
{
    /// <summary>
    /// ホーム用ダイアログコントローラクラス
    /// </summary>
    public class HomeDialogController : MonoBehaviour
    {
        #region private reference

        /// <summary>
        /// Each reference is passed to Core.I.App.OpenDialog, and the dialog it returns is then
        /// filled in and given its callbacks.
        /// </summary>
        [Header("Private Reference")]
        [SerializeField]
        private UI_DialogInfoDetail DialogLoginInfoDetail;

        [SerializeField]
        private UI_DialogInfo DialogLoginInfo;

        [SerializeField]
        private UI_DialogLoginBonus DialogLoginBonus;

        [SerializeField]
        private UI_DialogSubscription DialogSubscription;
        
        [SerializeField]
        private UI_DialogSubscriptionRebuy DialogSubscriptionRebuy;

        [SerializeField]
        private UI_DialogStartDashBonus DialogStartDashBonus;

        [SerializeField]
        private UI_DialogComebackBonus DialogComeBackBonus;

        [SerializeField]
        private UI_DialogOk DialogTutorialSkipPresent;

        #endregion //private reference

        /// <summary>
        /// ユーザ情報（get only)
        /// </summary>
        private UserTemporary UserTemp
        {
            get
            {
                // The object is read from Core on every access, so flags cleared here (titleLogin,
                // topicInfoIds, tutorialSkip) change the shared user temporary data.
                return Core.I.App.userTemporary;
            }
        }

        /// <summary>
        /// ReplaySubject作成
        /// </summary>
        private ReplaySubject<Unit> checkDialogFinished = new ReplaySubject<Unit>(1);
        
        /// <summary>
        /// 表示お知らせIDリスト格納用
        /// </summary>
        private List<int> topicInfoIdList;

        /// <summary>
        /// topicInfoIdListインデックス
        /// </summary>
        private int topicInfoIdx;

        /// <summary>
        /// topicInfoIdListの表示が1回でも終了しているか
        /// </summary>
        private bool topicInfoListEnd;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // 変数初期化
            topicInfoIdList = new List<int>();

            // 表示運営からのお知らせIDを，(,)区切りで保持しているので，分割し格納
            if (this.UserTemp.topicInfoIds.Length > 0)
            {
                // Empty pieces are dropped at the length check below, so "12,,34," gives the list
                // [12, 34].
                string[] topicIdArray = this.UserTemp.topicInfoIds.Split(',');
                for (int i = 0; i < topicIdArray.Length; i++)
                {
                    if (topicIdArray [i].Length < 1)
                    {
                        continue;
                    }
                    // int.Parse throws on a piece that is not an integer, which ends Initialize
                    // before CheckDialog runs.
                    this.topicInfoIdList.Add(int.Parse(topicIdArray [i]));
                }
            }
            // Starts the chain; every later step is driven by dialog callbacks or by CheckDialog
            // calling itself.
            CheckDialog();
        }

        /// <summary>
        /// ダイアログ表示
        /// </summary>
        private void CheckDialog()
        {
            // 「[1] ログイン時お知らせ確認」フラグがonかつ，表示させるべきIDリストに値が入っており，かつ，表示させたいインデックスがlistサイズ以下か
            if(this.UserTemp.titleLogin && topicInfoIdList.Count > 0 && topicInfoIdx <= topicInfoIdList.Count - 1)
            {
                // オフラインお知らせリストに存在しないか
                if(AppUtil.GetNoInfoDetailList().IndexOf(this.topicInfoIdList[this.topicInfoIdx]) == -1)
                {
                    // 運営お知らせ詳細を表示
                    this.ShowTopicInfoDetailDialog(this.topicInfoIdList[this.topicInfoIdx]);
                }
                else
                {
                    // お知らせが表示されない場合即座に次のお知らせ判定へ
                    this.topicInfoIdx = this.topicInfoIdx + 1;
                    // An ID found in the no-detail list is skipped without opening anything, and
                    // each skipped ID adds one level of recursion.
                    this.CheckDialog();
                }
            }
            // 「運営情報を表示しない」にチェック無しかつ，運営お知らせ一覧終了フラグ見て無しかつ，表示させるべきid無し場合
            else if(this.UserTemp.titleLogin && SingletonMonoBehaviour<Core>.I.App.pref.NoInfoList == false
                && this.topicInfoListEnd == false)
            {
                // ログイン中に運営お知らせが表示されていない場合、運営一覧を表示する
                this.ShowTopicInfoListDialog();
            }
            else
            {
                // 「ログイン時お知らせ確認」フラグオフ
                this.UserTemp.titleLogin = false;

                // 表示させるべきIDリスト初期化
                this.UserTemp.topicInfoIds = string.Empty;

                // From here titleLogin is false, so every later CheckDialog call comes straight to
                // this chain. Only the first matching branch opens a dialog per call, and its OK
                // calls CheckDialog again.
                if (this.UserTemp.loginBonusItemId != 0)
                {
                    // ログインボーナスダイアログ表示
                    this.ShowLoginBonusDialog();
                }
                else if (this.UserTemp.subscription.next.Count != 0)
                {
                    // 購読終了詳細ダイアログ表示
                    this.ShowSubscriptionDialog();
                }
                else if (this.UserTemp.titleSubscriptionRebuy == true
                    && this.UserTemp.subscription.rebuy.Count != 0
                    && SingletonMonoBehaviour<Core>.I.App.pref.NoSubscriptionReBoughtRequest == false)
                {
                    // ReBuyリスト存在時ダイアログ表示
                    this.ShowSubscriptionRebuyDialog();
                }
                else if (this.UserTemp.startDashBonusId != 0)
                {
                    // スタートダッシュボーナスダイアログ表示
                    this.ShowStartDashBonusDialog();
                }
                else if (this.UserTemp.comeBackBonusId != 0)
                {
                    // カムバックボーナスダイアログ表示
                    this.ShowComebackBonusDialog();
                }
                else if (this.UserTemp.tutorialSkip == true)
                {
                    // チュートリアルスキッププレゼントダイアログ表示
                    this.ShowTutorialSkipPresentDialog();
                }
                else
                {
                    // 「titleSubscriptionRebuy」オフ
                    this.UserTemp.titleSubscriptionRebuy = false;

                    // 購読リストクリア
                    this.UserTemp.subscription.rebuy.Clear();

                    // 終了通知
                    this.OnCheckDialogFinished();
                }
            }
        }

        /// <summary>
        /// The subscription is tied to this component by AddTo and is disposed when the GameObject
        /// is destroyed. It only reacts to purchase OKs whose product ID matches a subscription in
        /// the master data.
        /// </summary>
        private void Awake()
        {
            Core.I.App.iAPController.BuyDialogOkAsObservable()
                .Where(id =>
                    {
                    // Linear scan of the master subscriptions; a match on either productId or auId
                    // lets the event through.
                    foreach (var item in Core.I.App.master.subscriptions)
                        if (item.productId == id || item.auId == id) return true;
                    return false;
                })
                .Subscribe(_ => 
                {
                    // The check of next runs in the completion callback, after the subscription
                    // request has finished.
                    Core.I.App.api.GetSubscriptions(() =>
                    {
                        // 購読終了ダイアログ表示
                        if (this.UserTemp.subscription.next.Count != 0)
                        {
                            // Its OK calls CheckDialog, which rejoins the chain, so
                            // checkDialogFinished can emit again after an earlier finish.
                            this.ShowSubscriptionDialog();
                        }
                    });
                }
                )
                .AddTo(this);
        }

        /// <summary>
        /// 日時を "yyyy/MM/dd\nHH:mm" 形式の文字列にする
        /// </summary>
        private string GetFormatedDate(DateTime dt)
        {
            // In a .NET custom format "/" is the current culture's date separator, and "\n" puts
            // the time on a second line.
            return dt.ToString("yyyy/MM/dd\nHH:mm");
        }

        /// <summary>
        /// お知らせ詳細ダイアログ表示
        /// </summary>
        private void ShowTopicInfoDetailDialog(int infoId)
        {
            // infoIdから、情報を取得
            Info info = SingletonMonoBehaviour<Core>.I.App.master.infos[infoId];

            //プラットフォームが対象外の場合
            if(!((Platform)info.platform).IsAndroid())
            {
                // A notice for another platform is skipped, and the chain moves on without opening
                // a dialog.
                topicInfoIdx = topicInfoIdx + 1;
                CheckDialog();
                return;
            }

            UI_DialogInfoDetail topicList = Core.I.App.OpenDialog(DialogLoginInfoDetail);
            topicList.infoId = infoId;
            // DateTime.Parse reads openDate using the current culture.
            topicList.Date = GetFormatedDate(DateTime.Parse(info.openDate));
            topicList.Category = (UI_DialogInfo.InfoCategory)info.category;
            topicList.Title = info.title;
            // The ID goes in as the bare query string; for ID 12 this gives BaseUrl +
            // "page/info.html?12".
            string url = Core.I.App.api.BaseUrl + "page/info.html?" + infoId;
            topicList.url = url;

            // お知らせ既読情報更新処理
            List<int> readInfoIdList = AppUtil.GetReadInfoList();
            // The ID is added and the list saved only when it is not already present, so the read
            // list holds each ID once.
            if(readInfoIdList.IndexOf(info.id) == -1)
            {
                // 既読リストに追加
                readInfoIdList.Add(info.id);

                // 既読リスト保存
                AppUtil.PutReadInfoList(readInfoIdList);
            }


            // 閉じる(OK)時の挙動を追加
            topicList.OnOk = () =>
                {
                    // OK does not advance the index directly. Starting the coroutine by name needs
                    // WaitDiaOrPackDialog to stay an IEnumerator method on this MonoBehaviour.
                    StartCoroutine("WaitDiaOrPackDialog");
                };
        }

        /// <summary>
        /// Holds the chain while a diamond or pack shop dialog exists, then advances to the next
        /// notice. If both exist, the first OK from either one ends the wait.
        /// </summary>
        private IEnumerator WaitDiaOrPackDialog()
        {
            // FindObjectOfType returns null when no active object of the type is found.
            var dia = FindObjectOfType<UI_DialogDiaShop>();
            var pack = FindObjectOfType<UI_DialogPackShop>();
            bool wait = false;

            if (dia != null)
            {
                wait = true;
                dia.OnOk = () =>
                {
                    wait = false;
                };
            }
            if (pack != null)
            {
                wait = true;
                pack.OnOk = () =>
                {
                    wait = false;
                };
            }
                    
            // yield return null waits one frame per check, so the loop polls the flag each frame.
            while (wait)
            {
                yield return null;
            }

            // The index moves on only after the wait, so the next notice never opens on top of a
            // shop dialog.
            topicInfoIdx = topicInfoIdx + 1;
            this.CheckDialog();
        }

        /// <summary>
        /// お知らせ一覧ダイアログ表示
        /// </summary>
        private void ShowTopicInfoListDialog()
        {
            UI_DialogInfo topicList = Core.I.App.OpenDialog(DialogLoginInfo);

            // 閉じる(OK)時の挙動を追加
            topicList.OnOk = () =>
                {
                    // 表示させるべきIDリスト全て表示できた事を踏まえて、お知らせ表示終了フラグをオンにする
                    this.topicInfoListEnd = true;
                    // The end flag is set before calling CheckDialog, so the list branch is not
                    // taken again and the chain falls through to the bonus dialogs.
                    CheckDialog();
                };
        }

        /// <summary>
        /// ログインボーナスダイアログ表示
        /// </summary>
        private void ShowLoginBonusDialog()
        {
            // ダイアログオープン
            UI_DialogLoginBonus dlg = Core.I.App.OpenDialog(this.DialogLoginBonus);
            // ログインボーナス詳細取得
            dlg.Initialize(this.UserTemp.loginBonusItemId);

            // OK
            dlg.OnOk = () =>
            {
                dlg.Close();

                // Re-runs the priority order from login bonus downward to pick the next dialog.
                CheckDialog();
            };
        }

        /// <summary>
        /// 購読終了ダイアログ表示
        /// </summary>
        private void ShowSubscriptionDialog()
        {
            // ダイアログオープン
            UI_DialogSubscription dlg = Core.I.App.OpenDialog(this.DialogSubscription);

            // OK
            dlg.OnOk = () =>
            {
                dlg.Close();

                // A subscription-end dialog opened from Awake also ends here, which rejoins the
                // chain.
                CheckDialog();
            };
        }

        /// <summary>
        /// 購読期限切れダイアログ表示
        /// </summary>
        private void ShowSubscriptionRebuyDialog()
        {
            // ダイアログオープン
            UI_DialogSubscriptionRebuy dlg = Core.I.App.OpenDialog(this.DialogSubscriptionRebuy);

            // Yes
            dlg.OnYes = () =>
            {
                dlg.Close();

                // Yes and No both close the dialog and move on in the same way.
                CheckDialog();
            };

            // No
            dlg.OnNo = () =>
            {
                dlg.Close();

                // Same continuation as Yes.
                CheckDialog();
            };
        }

        /// <summary>
        /// スタートダッシュボーナスダイアログ表示
        /// </summary>
        private void ShowStartDashBonusDialog()
        {
            // ダイアログオープン
            UI_DialogStartDashBonus dlg = Core.I.App.OpenDialog(this.DialogStartDashBonus);

            // Ok
            dlg.OnOk = () =>
            {
                dlg.Close();

                // Re-runs the priority order to choose the next dialog.
                CheckDialog();
            };
        }

        /// <summary>
        /// カムバックボーナスダイアログ表示
        /// </summary>
        private void ShowComebackBonusDialog()
        {
            // ダイアログオープン
            UI_DialogComebackBonus dlg = Core.I.App.OpenDialog(this.DialogComeBackBonus);

            // Ok
            dlg.OnOk = () =>
            {
                dlg.Close();

                // Re-runs the priority order to choose the next dialog.
                CheckDialog();
            };
        }

        private void ShowTutorialSkipPresentDialog()
        {
            // The flag is cleared before opening, so the CheckDialog call after OK does not pick
            // this branch again.
            this.UserTemp.tutorialSkip = false;
            UI_DialogOk dlg = Core.I.App.OpenDialog(this.DialogTutorialSkipPresent);
            dlg.OnOk = () =>
            {
                dlg.Close();

                // With every earlier condition unmet, this call usually reaches the finishing
                // branch.
                CheckDialog();
            };
        }

        /// <summary>
        /// 終了を通知する
        /// </summary>
        private void OnCheckDialogFinished()
        {
            // The ReplaySubject has a buffer of 1, so a subscriber that arrives after this
            // emission still receives it.
            this.checkDialogFinished.OnNext(Unit.Default);
        }

        /// <summary>
        /// 終了を監視するオブザーバブルを返す
        /// </summary>
        /// <returns></returns>
        public IObservable<Unit> CheckDialogFinishedAsObservable()
        {
            // Returns the subject itself, typed as IObservable<Unit>.
            return this.checkDialogFinished;
        }
    }
}
