/*
 * Shows one permanent-mission card. Initialize picks the master entry for a mission type and level
 * whose open window contains the current time. It then reads the user's progress for that type and
 * switches the backgrounds, gauge and buttons between an in-progress state and a ready-to-claim
 * state. Pressing the get button sends the clear to the server; on success the reward dialog
 * opens, user data is saved, and the card is reinitialized one level higher, or destroyed when no
 * higher level is open. AttributeLoader fills the tagged fields in Awake, so Start and Initialize
 * rely on Awake having run first.
 */
using static App.System.User;
using LSLibrary.AttributeLoader;
using Cymemex.Framework;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Diagnostics;

namespace App.UI
{
   public class UI_DialogPermanentMission : MonoBehaviour
    {
        private UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_DialogMissionEvent");

        /// <summary>
        /// Loaded by AttributeLoader in Awake, this prefab is the template passed to OpenDialog
        /// when the reward is shown.
        /// </summary>
        [ResourcesObject("Prefabs/UI_DialogMissionRewardItem")]
        private UI_DialogMissionRewardItem DialogMissionRewardItem;

        [ChildComponent("Bgs/Blue")]
        private GameObject blueBg;

        [ChildComponent("Bgs/Yellow")]
        private GameObject yellowBg;

        [ChildComponent("Bgs/Gray")]
        private GameObject grayBg;

        [ChildComponent("Bgs/Pink")]
        private GameObject pinkBg;

        [ChildComponent("Bgs/Text")]
        private Text titleText;

        [ChildComponent("Gauge/Base")]
        private Image baseGauge;

        [ChildComponent("Gauge/Orange")]
        private Image orangeGauge;

        [ChildComponent("Gauge/Pink")]
        private Image pinkGauge;

        [ChildComponent("Gauge/Text")]
        private Text progressText;

        [ChildComponent("Tori")]
        private GameObject tori;

        [ChildComponent("Buttons/Get")]
        private GameObject getButton;

        [ChildComponent("Buttons/Already")]
        private GameObject alreadyGetButton;

        /// <summary>
        /// Holds the reward shown on this card; ReceiveMissionReward reads its reward name, number
        /// and category to fill the reward dialog.
        /// </summary>
        [ChildComponent]
        private UI_DialogMissionThumb thumb;

        /// <summary>サムネイルエリア</summary>
        public UI_DialogMissionThumb Thumb { get { return thumb; } }

        /// <summary>
        /// Set in Awake and fetched again in ReceiveMissionReward just before it is used to open
        /// the reward dialog.
        /// </summary>
        [ParentComponent]
        private UI_Dialog dialog;
        /// <summary>
        /// Assigned in the inspector; it supplies the shared remaining-missions counter and the
        /// room high scores that mission types 7 to 10 measure.
        /// </summary>
        [SerializeField]
        private UI_DialogMission2 dialogMission;

        /// <summary>
        /// The first argument given to Initialize; it selects both the master entries searched and
        /// the progress source in GetMissionProgress.
        /// </summary>
        private int missionType;

        /// <summary>
        /// The id of the matched master entry; 0 means no open entry was found and the card is
        /// destroyed.
        /// </summary>
        private int missionIndex;

        private int missionProgression;

        private int missionLevel;

        // ミッションユーザーデータ
        private MissionItem userMission;

        // ミッションマスターデータ
        private App.Entity.PermanentMission masterMission;


        /// <summary>
        /// Resolves every ResourcesObject, ChildComponent and ParentComponent field. Start,
        /// Initialize and the helpers all dereference those fields.
        /// </summary>
        private void Awake()
        {
            LSLibrary.AttributeLoader.AttributeLoader.Load(this);
        }

        private void Start()
        {
            //開始時に実行
            getButton
               .GetComponent<UnityEngine.UI.Button>()
               .OnClickAsObservable()
               .Subscribe(_ =>
               {
                   //ミッションをクリアしたことをサーバーに送信
                   getButton.GetComponent<Button>().interactable = false;
                   // The button stays disabled until the server replies, so repeated taps cannot
                   // send a second clear for the same level.
                   Core.I.App.api.ClearMission(masterMission.id, masterMission.type, masterMission.level, 0,
                            isSuccess =>
                            {
                                // The reward is read from thumb before Initialize points thumb at
                                // the next level's master entry; swapping these two calls would
                                // show the next level's reward instead.
                                if (isSuccess == true)
                                {
                                    ReceiveMissionReward();
                                    //ミッションレベルアップ
                                    Initialize(missionType, 0, missionLevel + 1, true);
                                }
                               
                                // Runs on failure as well as on success, so a failed clear can be
                                // retried. If Initialize destroyed the object, Unity defers the
                                // destroy to the end of the frame, so this line still runs.
                                getButton.GetComponent<Button>().interactable = true;
                            });
                   
               })
               .AddTo(gameObject);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="missionIndex"></param>
        /// <param name="progression"></param>
        public void Initialize(int missionIndex, int progression,int missionLevel, bool updated = false)
        {
            this.missionLevel = missionLevel;
            this.missionIndex = 0;
            // The method's first parameter is stored as the type, and the id field is reset to 0
            // so that a failed search below is detectable.
            missionType = missionIndex;

            Debug.Log("perm mission index: " + missionIndex);
            Debug.Log("perm mission type: " + missionType);
            Debug.Log("perm mission level: " + missionLevel);
            Debug.Log("levelcheck: ");
            // Takes the first entry of that type and level whose window contains now, with both
            // ends inclusive; for example, a window from the 1st to the 10th matches at any time
            // on the 10th up to its exact end time.
            foreach (var missions in Core.I.App.master.permanentMission)
            {
                if (missions.type == missionType && missions.level == missionLevel)
                {
                    // DateTime.Parse throws FormatException on a date string it cannot read, which
                    // aborts the whole Initialize.
                    DateTime openDate = DateTime.Parse(missions.openDate);
                    DateTime endDate = DateTime.Parse(missions.endDate);
                    DateTime nowDate = DateTime.Now;
                    if (nowDate >= openDate && nowDate <= endDate)
                    {
                        Debug.Log("levelcheck: type " + missions.type);
                        Debug.Log("levelcheck: level " + missions.level);
                        this.missionIndex = missions.id;
                        Debug.Log("levelcheck: " + missionIndex);
                        break;
                    }
                }
            }

            // An entry whose id is 0 is indistinguishable from no match here, so it also leads to
            // the card being destroyed.
            if (this.missionIndex == 0)
            {
                Debug.Log("Destryoing; "+missionIndex);
                UnityEngine.Object.Destroy(gameObject);
                return;
            }
            // Progress is read only after this.missionIndex is set, because the type-1 branch of
            // GetMissionProgress indexes by that field. The master entry is then looked up again
            // by the matched id.
            missionProgression = GetMissionProgress(missionType);
            // マスター
            masterMission = Core.I.App.master.permanentMission[this.missionIndex];

            // ミッション達成数
            int missionMax = masterMission.num;

         
            //毎日ミッションの場合最大値1で固定
            if (masterMission.type == 1)
            {
                // Type-1 progress is only ever 0 or 1, so capping the target at 1 lets such a
                // mission complete regardless of num.
                missionMax = 1;
            }
          

            // ミッション達成済
            if (missionProgression >= missionMax)
            {
                // 背景
                EnableBg(yellowBg);
                // ゲージ
                EnableGauge();
                // ボタン
                EnableButton(getButton);
            }
            else
            {
                // 背景
                EnableBg(blueBg);
                // ゲージ
                EnableGauge(orangeGauge);

                //残りの項目数
                dialogMission.permMissionsRemaining++;
                // Only the unfinished branch adds to the shared counter. Only a reinitialize after
                // a successful claim passes updated as true, so only that path redraws the board
                // from here.
                if (updated == true)
                {
                    dialogMission.SetMissionsLeftBoard(dialogMission.permMissionsRemaining);
                }
                
                // ボタン
                EnableButton();
                // 達成済ミッション数セット
                SetProgress(missionProgression, missionMax);
            }

            // タイトル
            SetTitle();

            // サムネイル
            thumb.Initialize(masterMission);
        }

        /// <summary>タイトルセット</summary>
        private void SetTitle()
        {
            // A description containing a brace is treated as a format template filled with num;
            // for example, "Get {0} items" with num 10 becomes "Get 10 items". A brace that is not
            // a valid placeholder makes string.Format throw.
            if(masterMission.desc.Contains("{") == true)
            {
                titleText.text = string.Format(masterMission.desc, masterMission.num);
            }
            else
            {
                titleText.text = masterMission.desc;
            }
        }

        /// <summary>
        /// 各種背景の有効無効セット
        /// </summary>
        /// <param name="enable"></param>
        private void EnableBg(GameObject enable)
        {
            // Exactly one background stays active; passing an object that is none of the four
            // hides them all.
            blueBg.SetActive(blueBg == enable);
            yellowBg.SetActive(yellowBg == enable);
            grayBg.SetActive(grayBg == enable);
            pinkBg.SetActive(pinkBg == enable);
        }

        /// <summary>
        /// 各種ゲージの有効無効セット
        /// </summary>
        /// <param name="enable"></param>
        private void EnableGauge(Image enable = null)
        {
            // Passing null hides the whole gauge, including the text and tori. Any other image
            // shows the base, text and tori plus whichever coloured bar equals it.
            baseGauge.gameObject.SetActive(enable != null);
            orangeGauge.gameObject.SetActive(orangeGauge == enable);
            pinkGauge.gameObject.SetActive(pinkGauge == enable);
            progressText.gameObject.SetActive(enable != null);
            tori.SetActive(enable != null);
        }

        /// <summary>
        /// 達成済ミッション数セット
        /// </summary>
        /// <param name="current">現在の達成数</param>
        /// <param name="max">最大値</param>
        private void SetProgress(int current, int max)
        {
            // ゲージ
            orangeGauge.fillAmount = (float)current / (float)max;
            // Both bars get the same ratio even though only one is visible. The method is only
            // reached when current is below max, so the ratio stays under 1; for example, 3 of 5
            // gives 0.6 and "3/5".
            pinkGauge.fillAmount = (float)current / (float)max;

            // テキスト
            progressText.text = string.Format("{0}/{1}", current, max);
        }

        /// <summary>
        /// 各種ボタンの有効無効セット
        /// </summary>
        /// <param name="enable"></param>
        private void EnableButton(GameObject enable = null)
        {
            // Calling with no argument hides both buttons, which is the in-progress state.
            getButton.SetActive(getButton == enable);
            alreadyGetButton.SetActive(alreadyGetButton == enable);
        }

        /// <summary>
        /// 最終的な報酬をもらう
        /// </summary>
        private void ReceiveMissionReward()
        {
            logger.Log("ミッション報酬アイテム");
            logger.LogFormat("ミッション報酬アイテム {0} {1}", thumb.RewardName, thumb.RewardNum);

            //前に変更がなくてもあった時のために取得しなおす
            dialog = gameObject.GetComponentInParent<UI_Dialog>();

            //報酬ダイアログ生成
            var dlg = dialog.OpenDialog<UI_DialogMissionRewardItem>(DialogMissionRewardItem);
            // The attribute is reset to None first; only the Toy case replaces it with the toy's
            // own attribute.
            dlg.Name = thumb.RewardName;
            dlg.CharaAttr = AppMain.CharaAttr.None;
            dlg.SetNum(thumb.RewardCategory, thumb.RewardNum);

            // The id for the thumbnail comes from the master entry, while the category used by the
            // switch comes from thumb.
            int thumbId = masterMission.rewardId;
            switch (thumb.RewardCategory)
            {
                case AppMain.RewardCategory.Toy:
                    {
                        dlg.CharaAttr = AppUtil.GetCharaAttr(Core.I.App.master.toys[thumbId]);
                        // Thumbnail loads finish through callbacks, so the sprite may appear after
                        // the dialog is already visible. Categories without a case here leave the
                        // default sprite.
                        Core.I.App.assetBundleController.LoadToyThumb(thumbId, s =>
                        {
                            dlg.Thumb.sprite = s;
                        });
                        break;
                    }
                case AppMain.RewardCategory.Snack:
                    {
                        Core.I.App.assetBundleController.LoadSnackThumb(thumbId, s =>
                        {
                            dlg.Thumb.sprite = s;
                        });
                        break;
                    }
                case AppMain.RewardCategory.Present:
                    {

                        Core.I.App.assetBundleController.LoadPresentThumb(thumbId, s =>
                        {
                            dlg.Thumb.sprite = s;
                        });
                        break;
                    }
                case AppMain.RewardCategory.Key:
                    {
                        Core.I.App.assetBundleController.LoadCommonKeyThumb(s =>
                        {
                            dlg.Thumb.sprite = s;
                        });
                        break;
                    }
                case AppMain.RewardCategory.Coin:
                    {
                        Core.I.App.assetBundleController.LoadCommonCoinThumb(s =>
                        {
                            dlg.Thumb.sprite = s;
                        });
                        break;
                    }
                case AppMain.RewardCategory.Dia:
                    {
                        Core.I.App.assetBundleController.LoadCommonDiaThumb(s =>
                        {
                            dlg.Thumb.sprite = s;
                        });
                        break;
                    }
            }

            //アイテムが解放されていない場合にダイアログが閉じるタイミング
            if (masterMission.rewardOpenLevel > 0)
            {
                // Only rewards with a positive open level send the new-shop-item event, and it is
                // sent when the reward dialog's OK is pressed rather than immediately.
                dlg.OnOk = () =>
                {
                    //やたらながくなるのでこの処理はメソッドにおきます
                    OnShowNewShopItem();
                  

                };
            }

            //ミッション状態をuserに保存
            Core.I.App.user.Save();
            // ミッション受け取り済みにする

            EnableBg(grayBg);
            // This grey, already-received state is overwritten right after by the Initialize call
            // in Start's success handler, unless that call destroys the card.
            EnableButton(alreadyGetButton);
            OnReceiveReward();
        }

        /// <summary>
        /// チュートリアル用
        /// </summary>
        public void TutorialClear()
        {
           
            // Only the field changes here; the gauge and buttons are not redrawn. masterMission is
            // null until Initialize has found an entry.
            if (!Core.I.App.user.Tutorial)
            {
                // Forces progress to the target when the tutorial flag is false.
                missionProgression = masterMission.num;
            }
            

        }
        #region イベント
        private void OnShowNewShopItem()
        {
            // The subject exists only after someone has called ShowNewShopItemAsObservable, so
            // events raised before the first subscription are dropped.
            if (showNewShopItem != null)
            {
                showNewShopItem.OnNext(Unit.Default);
            }
        }

        private void OnReceiveReward()
        {
            if (receiveReward != null)
            {
                receiveReward.OnNext(Unit.Default);
            }
        }

        private Subject<Unit> showNewShopItem = null;
        public IObservable<Unit> ShowNewShopItemAsObservable()
        {
            // Creates the subject on first call and returns the same instance afterwards, so every
            // subscriber shares one stream.
            return showNewShopItem ?? (showNewShopItem = new Subject<Unit>());
        }

        private Subject<Unit> receiveReward = null;
        public IObservable<Unit> ReceiveRewardAsObservable()
        {
            return receiveReward ?? (receiveReward = new Subject<Unit>());
        }
        #endregion


        /// <summary>
        /// ミッション達成数取得
        /// </summary>
        /// <returns></returns>
        private int GetMissionProgress(int mType)
        {

            Debug.Log("getting progress for:  " + mType);
            // Each mission type maps to one counter or score, and any unlisted type yields 0, so a
            // mission of that type is complete only when its target is 0 or less.
            switch (mType)
            {
                // Yields 1 if the user's present list holds the present named by
                // mustMissionPresents at the matched id, and 0 otherwise.
                case 1:
                    {
                        // X番目のプレゼントを獲得した時
                        int desc_arg = Core.I.App.master.mustMissionPresents[missionIndex].presentId;
                        var x = Core.I.App.user.PresentList.Find(
                                        item => { return item.presentId == desc_arg; });
                        if (x != null)
                        {
                            return 1;
                        }
                        return 0;
                    }
                case 2:
                    {
                        // ばらまかれたプレゼントの保有数
                        var coll = Core.I.App.user.PresentList;
                        
                        // Counts list entries, not the num held in each entry.
                        return coll.Count;
                    }
                    
                case 3:
                    {
                        var coll = Core.I.App.user.FloorList;

                        return coll.Count;

                    }
                   
                case 4:
                    {
                        return Core.I.App.userTemporary.likeData.liked.Count;
                    }
                case 5:
                    {
                       return Core.I.App.userTemporary.likeData.likedBy.Count;
                    }
                case 6:
                    {
                        // n日連続でログインした
                       return Core.I.App.userTemporary.loginCount;
                    }
                case 7:
                    {
                        // Types 7 to 10 read fields of the high score held by the mission dialog,
                        // so that dialog's RoomHighscore must be set before Initialize.
                        return dialogMission.RoomHighscore.appeal;

                    }
                case 8:
                    {
                            // リビリティのスコア
                        return dialogMission.RoomHighscore.liveliness;
                    }
                case 9:
                        {
                        return dialogMission.RoomHighscore.orderliness;
                    }
                case 10:
                    {
                        return dialogMission.RoomHighscore.totalScore;
                    }
              
            }

            return 0;
        }
    }
}
