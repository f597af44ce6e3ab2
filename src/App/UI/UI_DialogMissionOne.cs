/*
 * Drives one card in the mission dialog. It reads a mission's user progress and master data and
 * chooses a gray (received), yellow (claimable) or blue/pink (in progress) look for the
 * background, gauge and buttons. It also sets the title and the reward thumbnail. Initialize(int)
 * binds the card to one of the user's daily missions. The parameterless Initialize binds it to
 * slot 3, whose progress is how many of the first three daily missions are complete. Claiming
 * calls the clear-mission API, opens a reward popup, marks the slot received and saves the user.
 * Listeners subscribe through two lazily created subjects.
 */
using System;
using App.Entity;
using static App.System.User;
using static AppMain;
using LSLibrary.AttributeLoader;
using Cymemex.Framework;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace App.UI
{
    public class UI_DialogMissionOne : MonoBehaviour
    {
        /// <summary>
        /// Logger named after this class, used to trace which mission a card shows and which reward
        /// it gives.
        /// </summary>
        UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_DialogMissionOne");

        /// <summary>
        /// Popup prefab passed to the parent dialog's OpenDialog when a reward is claimed.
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
        /// Reward thumbnail. After its Initialize runs, ReceiveMissionReward reads the reward's
        /// name, count and category from it.
        /// </summary>
        [ChildComponent]
        private UI_DialogMissionThumb thumb;

        /// <summary>
        /// Parent dialog that opens the reward popup on top of this card.
        /// </summary>
        [ParentComponent]
        private UI_Dialog dialog;

        /// <summary>
        /// Optional owning dialog. Initialize(int) increments its dailyMissionsRemaining for each
        /// unfinished mission with no clear limit.
        /// </summary>
        [SerializeField] UI_DialogMission2 dialogMission;

        /// <summary>
        /// Slot that SetReceived marks when the reward is claimed: 3 for the aggregate card,
        /// otherwise the index given to Initialize(int).
        /// </summary>
        private int missionIndex;

        /// <summary>
        /// Set only by Initialize(int). The parameterless Initialize leaves it untouched.
        /// </summary>
        private MissionItem userMission;
        private Entity.DailyMission masterMission;

        /// <summary>
        /// Neither assigned nor read by the code here.
        /// </summary>
        private ReactiveProperty<MissionType> missionType;

        /// <summary>
        /// Both subjects stay null until a caller asks for the matching observable. OnNext calls
        /// before that are dropped.
        /// </summary>
        private Subject<Unit> receiveReward;
        private Subject<Unit> showNewShopItem;

        private void Awake()
        {
            // Runs the attribute loader on this component, which the attribute-tagged fields above
            // depend on before Start or Initialize touches them.
            AttributeLoader.Load(this, false);
        }

        private void Start()
        {
            gameObject.SetActive(false);
            gameObject.SetActive(true);

            // 報酬受け取り
            getButton.GetComponent<Button>().OnClickAsObservable()
                .Subscribe(_ =>
                {
                    // When the user's Tutorial flag is false, the click only raises the
                    // receive-reward event. No API call is made and nothing is marked received.
                    if (!Core.I.App.user.Tutorial)
                    {
                        OnReceiveReward();
                        return;
                    }

                    // The button stays disabled until the API callback returns, so repeated taps
                    // cannot send a second clear request for the same mission.
                    getButton.GetComponent<Button>().interactable = false;
                    Core.I.App.api.ClearMission(masterMission, (result) =>
                    {
                        Debug.Log("ミッション報酬受取");
                        // The reward is granted locally only on a true result. The button is
                        // re-enabled either way, so a failed call can be retried.
                        if (result) { ReceiveMissionReward(); }
                        getButton.GetComponent<Button>().interactable = true;
                    });
                })
                .AddTo(this);

            if (!Core.I.App.user.Tutorial)
            {
                return;
            }
        }

        /// <summary>
        /// Aggregate card: its goal is finishing all three daily missions.
        /// </summary>
        public void Initialize()
        {
            missionIndex = 3;

            // Counts the first three daily missions whose progress has reached the master target.
            // For example, progress 5/5, 2/4 and 3/3 gives cnt 2, then SetProgress(2, 3), which
            // shows "2/3" and a fill of about 0.67.
            int cnt = 0;
            for (int i = 0; i < 3; i++)
            {
                var mu = Core.I.App.user.dailyMission.mission[i];
                var md = Core.I.App.master.dailyMissions[mu.missionId];
                if (mu.num >= md.num)
                {
                    cnt++;
                }
            }
            SetProgress(cnt, 3);

            // Received takes priority over complete, and only the in-progress branch shows the
            // gauge.
            if (Core.I.App.user.dailyMission.IsReceived(3))
            {
                EnableBg(grayBg);
                EnableGauge(null);
                EnableButton(alreadyGetButton);
            }
            else if (cnt == 3)
            {
                EnableBg(yellowBg);
                EnableGauge(null);
                EnableButton(getButton);
            }
            else
            {
                EnableBg(blueBg);
                EnableGauge(orangeGauge);
                EnableButton(null);
            }

            // Picks the master mission with type 99 whose openDate and endDate both parse to year
            // 1900. If several match, the last one in index order wins. DateTime.Parse throws on a
            // date string it cannot read.
            var mBase = Core.I.App.master.dailyMissions;
            for (int i = 0; i < mBase.Count; i++)
            {
                var mIns = mBase.GetByIndex(i);
                if (mIns.type == 99)
                {
                    DateTime n = DateTime.Parse(mIns.openDate);
                    if (n.Year == 1900)
                    {
                        var n2 = DateTime.Parse(mIns.endDate);
                        if (n2.Year == 1900)
                        {
                            masterMission = mIns;
                        }
                    }
                }
            }

            SetTitle();
            thumb.Initialize(masterMission);
        }

        /// <summary>
        /// Binds the card to the user's daily mission at missionIndex and looks up its master entry
        /// by missionId.
        /// </summary>
        public void Initialize(int missionIndex)
        {
            this.missionIndex = missionIndex;

            userMission = Core.I.App.user.dailyMission.mission[missionIndex];
            masterMission = Core.I.App.master.dailyMissions[userMission.missionId];

            if (Core.I.App.user.dailyMission.IsReceived(missionIndex))
            {
                EnableBg(grayBg);
                EnableGauge(null);
                EnableButton(alreadyGetButton);
            }
            else if (userMission.num >= masterMission.num)
            {
                EnableBg(yellowBg);
                EnableGauge(null);
                EnableButton(getButton);
            }
            else
            {
                logger.LogFormat("index {0} id {1} clearLimit {2}", missionIndex, masterMission.id, masterMission.clearLimit);

                // A positive clearLimit switches the in-progress card to the pink background and
                // gauge. It also recolors the title and turns its outlines white.
                if (masterMission.clearLimit > 0)
                {
                    titleText.color = new Color (0.77f, 0.11f, 0.31f);
                    Outline[] outlines = titleText.gameObject.GetComponentsInChildren<Outline>();
                    foreach (Outline outline in outlines) {
                        outline.effectColor = Color.white;
                    }

                    EnableBg(pinkBg);
                    EnableGauge(pinkGauge);
                }
                else
                {
                    EnableBg(blueBg);
                    EnableGauge(orangeGauge);

                    if (dialogMission != null)
                    {
                        // Counts this card as an unfinished daily mission without a clear limit.
                        // Received, claimable and pink cards are not counted.
                        dialogMission.dailyMissionsRemaining += 1;
                    }
                }

                EnableButton(null);
                SetProgress(userMission.num, masterMission.num);
            }

            SetTitle();
            thumb.Initialize(masterMission);
        }

        private void SetTitle()
        {
            // A description containing a brace is used as a format string with the target count as
            // argument {0}. For example, "Clear {0} stages" with num 5 gives "Clear 5 stages".
            if (masterMission.desc.Contains("{"))
            {
                titleText.text = string.Format(masterMission.desc, masterMission.num);
            }
            else
            {
                titleText.text = masterMission.desc;
            }
        }

        /// <summary>
        /// Shows only the background that matches the given object. Passing null hides all four.
        /// </summary>
        private void EnableBg(GameObject enable)
        {
            blueBg.SetActive(blueBg == enable);
            yellowBg.SetActive(yellowBg == enable);
            grayBg.SetActive(grayBg == enable);
            pinkBg.SetActive(pinkBg == enable);
        }

        /// <summary>
        /// A non-null image shows the base gauge, progress text, tori object and that one fill.
        /// Null hides all of them.
        /// </summary>
        private void EnableGauge(Image enable)
        {
            baseGauge.gameObject.SetActive(enable != null);
            orangeGauge.gameObject.SetActive(orangeGauge == enable);
            pinkGauge.gameObject.SetActive(pinkGauge == enable);
            progressText.gameObject.SetActive(enable != null);
            tori.SetActive(enable != null);
        }

        /// <summary>
        /// Both fills get the same ratio, so switching gauges does not need another call. For
        /// example, current 1 and max 4 gives 0.25 and "1/4".
        /// </summary>
        private void SetProgress(int current, int max)
        {
            orangeGauge.fillAmount = (float)current / max;
            pinkGauge.fillAmount = (float)current / max;
            progressText.text = string.Format("{0}/{1}", current, max);
        }

        private void EnableButton(GameObject enable)
        {
            getButton.SetActive(getButton == enable);
            alreadyGetButton.SetActive(alreadyGetButton == enable);
        }

        /// <summary>
        /// ミッション報酬受取
        /// </summary>
        private void ReceiveMissionReward()
        {
            logger.Log("ミッション報酬アイテム");
            logger.LogFormat("ミッション報酬アイテム {0} {1}", thumb.RewardName, thumb.RewardNum);

            // Opens the popup first, then fills it. Key, coin and dia rewards keep CharaAttr None,
            // which hides the attribute icon. Only toys get an attribute from the toy master.
            var dlg = this.dialog.OpenDialog(DialogMissionRewardItem);
            dlg.Name = thumb.RewardName;
            dlg.CharaAttr = CharaAttr.None;
            dlg.SetNum(thumb.RewardCategory, thumb.RewardNum);
            
            var rewardId = masterMission.rewardId;

            // Thumbnails load asynchronously. Each callback writes into the popup's image whenever
            // the sprite arrives.
            switch (thumb.RewardCategory)
            {
                case RewardCategory.Toy:
                    dlg.CharaAttr = AppUtil.GetCharaAttr(Core.I.App.master.toys[rewardId]);
                    Core.I.App.assetBundleController.LoadToyThumb(rewardId,
                        (s) => { dlg.Thumb.sprite = s; });
                    break;
                case RewardCategory.Snack:
                    Core.I.App.assetBundleController.LoadSnackThumb(rewardId,
                        (s) => { dlg.Thumb.sprite = s; });
                    break;
                case RewardCategory.Present:
                    Core.I.App.assetBundleController.LoadPresentThumb(rewardId,
                        (s) => { dlg.Thumb.sprite = s; });
                    break;
                case RewardCategory.Key:
                    Core.I.App.assetBundleController.LoadCommonKeyThumb(
                        (s) => { dlg.Thumb.sprite = s; });
                    break;
                case RewardCategory.Coin:
                    Core.I.App.assetBundleController.LoadCommonCoinThumb(
                        (s) => { dlg.Thumb.sprite = s; });
                    break;
                case RewardCategory.Dia:
                    Core.I.App.assetBundleController.LoadCommonDiaThumb(
                        (s) => { dlg.Thumb.sprite = s; });
                    break;
            }

            // When the reward has an open level, pressing OK in the popup raises the new-shop-item
            // event after the popup closes.
            if (masterMission.rewardOpenLevel > 0)
            {
                dlg.OnOk = () =>
                {
                    OnShowNewShopItem();
                };
            }

            // Marks the slot received and saves before raising the event, so subscribers see the
            // updated user state. The card switches to the gray, already-claimed look.
            Core.I.App.user.dailyMission.SetReceived(missionIndex);
            Core.I.App.user.Save();
            EnableBg(grayBg);
            EnableButton(alreadyGetButton);

            OnReceiveReward();
        }

        /// <summary>
        /// チュートリアルクリア
        /// ミッション進行させる
        /// </summary>
        public void TutorialClear()
        {
            // With the Tutorial flag false, copies the master target into the user's count, so the
            // mission becomes complete on the next Initialize.
            if (!Core.I.App.user.Tutorial) { userMission.num = masterMission.num; }
        }

        private void OnShowNewShopItem()
        {
            if (showNewShopItem != null) showNewShopItem.OnNext(Unit.Default);
        }

        private void OnReceiveReward()
        {
            if (receiveReward != null) receiveReward.OnNext(Unit.Default);
        }

        public IObservable<Unit> ShowNewShopItemAsObservable()
        {
            // Creates the subject on first request. Later calls return the same instance.
            return showNewShopItem ?? (showNewShopItem = new Subject<Unit>());
        }

        public IObservable<Unit> ReceiveRewardAsObservable()
        {
            return receiveReward ?? (receiveReward = new Subject<Unit>());
        }

        public UI_DialogMissionThumb Thumb
        {
            get { return thumb; }
        }
    }
}
