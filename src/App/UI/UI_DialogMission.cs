/*
 * Shows the user's current daily mission in a dialog and lets them claim its reward. Start calls
 * Initialize, which resets expired missions and hides the flags, then UpdateMission reads the
 * mission at user.dailyMission.index, looks up its master entry and fills in the title, progress,
 * reward name, count and a thumbnail that loads asynchronously. OnButtonReceiveClick sends the
 * clear request and, on success, opens a reward item dialog, can chain a product list dialog,
 * saves the user and refreshes the view. The claim reads the reward fields that UpdateMission last
 * set (rewardId, RewardName, RewardNum and RewardItemCategory), so UpdateMission must run before a
 * claim.
 */
using App.Entity;
using App.System;
using App.System.Event;
using static App.System.User;
using ObdeNex.AttributeLoader;
using Cymemex.Framework;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    public class UI_DialogMission : UI_Dialog
    {
        /// <summary>
        /// Prefab passed to OpenDialog when a claim succeeds. The reward-level prefab below is
        /// opened from that dialog's OK, and only when the claimed mission has a rewardOpenLevel
        /// above zero.
        /// </summary>
        [HeaderAttribute("Private Reference")]
        [SerializeField]
        private UI_DialogMissionRewardItem DialogMissionRewardItem;

        [SerializeField]
        private UI_DialogMissionRewardLevel DialogMissionRewardLevel;
        
        /// <summary>
        /// Invoked by OnButtonOkClick after Close. It may stay null, and then nothing is called.
        /// </summary>
        public Action OnOk { get; set; }
        /// <summary>
        /// Forwarded from the reward-level dialog's shop button. When it is unset, that button does
        /// nothing here.
        /// </summary>
        public Action OnShop { get; set; }

        [SerializeField]
        private GameObject objEvent;
        [SerializeField]
        private Text textRemainNum;
        [SerializeField]
        private GameObject objTitle;
        [SerializeField]
        private GameObject objTitleMust;
        [SerializeField]
        private Image imageThumb;
        [SerializeField]
        private Sprite[] spritesType;
        [SerializeField]
        private Text textMsg;
        [SerializeField]
        private Slider sliderProgress;
        [SerializeField]
        private Text textClearNum;
        [SerializeField]
        private GameObject objComplete;
        [SerializeField]
        private GameObject objChallenge;
        [SerializeField]
        private Image imageRewardThumb;
        [SerializeField]
        private GameObject imageIconCoin;
        [SerializeField]
        private GameObject imageIconDia;
        [SerializeField]
        private Text textRewardNum;
        /// <summary>
        /// Format strings given the reward count as {0}. SetRewardNum uses the coin one, the dia
        /// one, or the other one for every remaining category.
        /// </summary>
        [SerializeField]
        private string strFmtCoinUnit;
        [SerializeField]
        private string strFmtDiaUnit;
        [SerializeField]
        private string strFmtOtherUnit;
        [SerializeField]
        private Button buttonReceive;
        [SerializeField]
        private GameObject objNotAllClear;
        [SerializeField]
        private GameObject objAllClear;
        [SerializeField]
        private GameObject objRewardNotAllClear;
        [SerializeField]
        private GameObject objRewardAllClear;
        /// <summary>
        /// Item id of the current mission's reward, set by UpdateMission. On a claim it picks the
        /// thumbnail to load and, for toys, the master entry that the character attribute is read
        /// from.
        /// </summary>
        public int rewardId { get; set; }

        private int _remainNum = 0;

        private AppMain.MissionType _type;

        public bool Event
        {
            get
            {
                return objEvent.activeSelf;
            }
            set
            {
                objEvent.SetActive(value);
            }
        }

        public bool Must
        {
            get
            {
                return objTitleMust.activeSelf;
            }
            set
            {
                // Exactly one title shows: the plain one when false, the must one when true. The
                // getter reads only the must title's state.
                objTitle.SetActive(!value);
                objTitleMust.SetActive(value);
            }
        }

        public int RemainNum
        {
            get
            {
                return _remainNum;
            }
            set
            {
                _remainNum = value;
                // Concatenating with an empty string turns the int into its text. The field keeps
                // the number for the getter.
                textRemainNum.text = string.Empty + value;
            }
        }

        public AppMain.MissionType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                // Mission types start at 1, so type 1 uses spritesType[0]. Type 0, negative types,
                // or types past the array's length hide the thumbnail instead of throwing.
                int i = (int)value - 1;
                if (i >= 0 && i < spritesType.Length)
                {
                    imageThumb.sprite = spritesType[i];
                    imageThumb.gameObject.SetActive(true);
                }
                else
                {
                    imageThumb.gameObject.SetActive(false);
                }
            }
        }

        public string Message
        {
            set
            {
                textMsg.text = value;
            }
        }

        /// <summary>
        /// Holds the values exactly as passed to SetProgress, without clamping. A count of 7
        /// against a target of 5 stays 7 here while the label shows 5/5.
        /// </summary>
        public int clearNum { get; private set; }

        public int clearMax { get; private set; }

        public Image RewardThumb
        {
            get
            {
                return imageRewardThumb;
            }
            set
            {
                imageRewardThumb = value;
            }
        }

        private AppMain.RewardCategory _rewardCategory;

        public AppMain.RewardCategory RewardItemCategory {
            get
            {
                return _rewardCategory;
            }
            set
            {
                _rewardCategory = value;

                // Only Coin and Dia have an icon beside the count. Every other category hides both
                // icons.
                if (RewardItemCategory == AppMain.RewardCategory.Coin)
                {
                    imageIconCoin.SetActive(true);
                    imageIconDia.SetActive(false);
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Dia)
                {
                    imageIconCoin.SetActive(false);
                    imageIconDia.SetActive(true);
                }
                else
                {
                    imageIconCoin.SetActive(false);
                    imageIconDia.SetActive(false);                 
                }
            }
        }

        private string _rewardName;

        public string RewardName
        {
            get
            {
                return _rewardName;
            }
            set
            {
                _rewardName = value;
            }
        }

        private int _rewardNum = 0;
        public int RewardNum
        {
            get
            {
                return _rewardNum;
            }
        }

        public bool Receive
        {
            get
            {
                return buttonReceive.interactable;
            }
            set
            {
                // A claimable mission enables the button and shows the complete marker. Otherwise
                // the challenge marker shows, so exactly one of the two is visible.
                buttonReceive.interactable = value;
                objComplete.SetActive(value);
                objChallenge.SetActive(!value);
            }
        }

        private bool AllClear
        {
            set
            {
                // Swaps the mission and reward panels together. When every daily mission is done,
                // only the all-clear pair is visible.
                objNotAllClear.SetActive(!value);
                objRewardNotAllClear.SetActive(!value);
                objAllClear.SetActive(value);
                objRewardAllClear.SetActive(value);
            }
        }

        private void Start()
        {
            Initialize();
        }

        private void Update()
        {
        }

        public void OnButtonDebugResetClick()
        {
            // Debug action: resets the missions through the API and redraws the dialog straight
            // away.
            Core.I.App.api.InitializeMission();
            UpdateMission();
        }

        public void OnButtonDebugClearClick()
        {
            // Debug action: adds exactly the current mission's target count to its type, so
            // Receive turns true after the refresh. Once the index has passed the last mission, it
            // falls back to a reset.
            if (Core.I.App.user.dailyMission.index < Core.I.App.user.dailyMission.mission.Length)
            {
                MissionItem missionItem = Core.I.App.user.dailyMission.mission[Core.I.App.user.dailyMission.index];
                Entity.DailyMission dailyMission = Core.I.App.master.dailyMissions[missionItem.missionId];
                Core.I.App.api.AddMissionCount((AppMain.MissionType)dailyMission.type, dailyMission.num);
                UpdateMission();
            }
            else
            {
                OnButtonDebugResetClick();
            }
        }

        public void SetProgress(int clearNum, int clearMax)
        {
            // The raw values are stored first, and only the local copy is clamped for display. For
            // example, 7 and 5 give the text "5/5" and a slider of 1.0.
            this.clearNum = clearNum;
            this.clearMax = clearMax;

            if (clearNum > clearMax)
            {
                clearNum = clearMax;
            }

            textClearNum.text = clearNum + "/" + clearMax;

            // A count of zero or a target of zero leaves the bar empty. Clamping already drops the
            // count to 0 when the target is 0, so no division by zero is reached.
            if (clearNum == 0 || clearMax == 0)
            {
                sliderProgress.value = 0.0f;
            }
            else
            {
                sliderProgress.value = (float)clearNum / clearMax;
            }
        }

        public void SetRewardNum(AppMain.RewardCategory rewardCategory, int num)
        {
            // The format is chosen by _rewardCategory, the category last assigned through
            // RewardItemCategory. UpdateMission therefore sets that property before this call.
            _rewardNum = num;

            if (_rewardCategory == AppMain.RewardCategory.Coin)
            {
                textRewardNum.text = string.Format(strFmtCoinUnit, _rewardNum);
            }
            else if (_rewardCategory == AppMain.RewardCategory.Dia)
            {
                textRewardNum.text = string.Format(strFmtDiaUnit, _rewardNum);
            }
            else
            {
                textRewardNum.text = string.Format(strFmtOtherUnit, _rewardNum);
            }
        }
        
        private void Initialize()
        {
            // Expired missions are reset before any mission state is read, so UpdateMission sees
            // the fresh set.
            if (AppUtil.isExpireMission())
            {
                Core.I.App.api.InitializeMission();
            }

            // Every flag starts hidden or zero. UpdateMission then overwrites the ones that apply
            // to the current mission.
            Event = false;
            RemainNum = 0;
            Must = false;
            AllClear = false;
            Receive = false;
            UpdateMission();
        }

        private void UpdateMission()
        {
            // The index points at the mission currently in progress. When it reaches the array
            // length, all missions are done and the else branch shows the all-clear panels.
            if (Core.I.App.user.dailyMission.index < Core.I.App.user.dailyMission.mission.Length)
            {
                MissionItem missionItem = Core.I.App.user.dailyMission.mission[Core.I.App.user.dailyMission.index];
                Entity.DailyMission dailyMission = Core.I.App.master.dailyMissions[missionItem.missionId];

                Event = false;
                // Counts the current mission as remaining. With 3 missions and index 1, this shows
                // 2.
                RemainNum = Core.I.App.user.dailyMission.mission.Length - Core.I.App.user.dailyMission.index;
                Must = dailyMission.clearLimit > 0;
                Type = (AppMain.MissionType)dailyMission.type;
                // The master description is a format string that receives the target count as {0}.
                this.Message = string.Format(dailyMission.desc, dailyMission.num);
                SetProgress(missionItem.num, dailyMission.num);
                this.rewardId = dailyMission.rewardId;
                RewardItemCategory = (AppMain.RewardCategory)dailyMission.rewardCategory;
                Debug.LogFormat("報酬種類={0}, 報酬ID={1}, 報酬数={2}", dailyMission.rewardCategory, dailyMission.rewardId, dailyMission.rewardNum);
                if (RewardItemCategory == AppMain.RewardCategory.Toy)
                {
                    RewardName = Core.I.App.master.toys[dailyMission.rewardId].name;
                    // The thumbnail arrives later through the callback, so the reward image can
                    // keep its previous sprite until loading finishes. The same holds for each
                    // branch below.
                    Core.I.App.assetBundleController.LoadToyThumb(dailyMission.rewardId, sprite =>
                    {
                        RewardThumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Snack)
                {
                    RewardName = Core.I.App.master.snacks[dailyMission.rewardId].name;
                    Core.I.App.assetBundleController.LoadSnackThumb(dailyMission.rewardId, sprite =>
                    {
                        RewardThumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Present)
                {
                    RewardName = Core.I.App.master.presents[dailyMission.rewardId].name;
                    Core.I.App.assetBundleController.LoadPresentThumb(dailyMission.rewardId, sprite =>
                    {
                        RewardThumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Key)
                {
                    RewardName = AppMain.NAME_KEY;
                    Core.I.App.assetBundleController.LoadCommonKeyThumb(sprite =>
                    {
                        RewardThumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Coin)
                {
                    RewardName = AppMain.NAME_COIN;
                    Core.I.App.assetBundleController.LoadCommonCoinThumb(sprite =>
                    {
                        RewardThumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Dia)
                {
                    RewardName = AppMain.NAME_DIA;
                    Core.I.App.assetBundleController.LoadCommonDiaThumb(sprite =>
                    {
                        RewardThumb.sprite = sprite;
                    });
                }
                // Must come after RewardItemCategory is assigned, because the unit format depends
                // on the stored category.
                SetRewardNum(RewardItemCategory, dailyMission.rewardNum);
                // The reward becomes claimable once the stored count reaches the target. For
                // example, 5 of 5 or 6 of 5 enables the button.
                Receive = missionItem.num >= dailyMission.num;
                AllClear = false;
            }
            else
            {
                // Nothing is left to do, so the remaining count is zeroed and the all-clear panels
                // are shown. The other fields keep their last values.
                RemainNum = 0;
                AllClear = true;
            }
        }

        public void OnButtonReceiveClick()
        {
            Debug.Log("ミッション報酬受取");
            // The master entry is looked up before the request, and the callback reads it only for
            // rewardOpenLevel. The reward name, count, id and category come from this dialog's
            // fields.
            MissionItem missionItem = Core.I.App.user.dailyMission.mission[Core.I.App.user.dailyMission.index];
            Entity.DailyMission mission = Core.I.App.master.dailyMissions[missionItem.missionId];
            Core.I.App.api.ClearMission(isSuccess =>
            {
                // On a failed clear the method stops here: no dialog opens, the user is not saved
                // and the view is not refreshed.
                if (!isSuccess)
                {
                    return;
                }

                Debug.Log("ミッション報酬アイテム");
                UI_DialogMissionRewardItem dlg = OpenDialog<UI_DialogMissionRewardItem>(DialogMissionRewardItem);
                Debug.LogFormat("ミッション報酬アイテム {0} {1}", RewardName, RewardNum);
                dlg.Name = RewardName;
                // The attribute defaults to None. Only the Toy branch replaces it with the
                // attribute derived from the toy's master entry.
                dlg.CharaAttr = AppMain.CharaAttr.None;
                dlg.SetNum(RewardItemCategory, RewardNum);


                if (RewardItemCategory == AppMain.RewardCategory.Toy)
                {
                    dlg.CharaAttr = AppUtil.GetCharaAttr(Core.I.App.master.toys[this.rewardId]);

                    Core.I.App.assetBundleController.LoadToyThumb(this.rewardId, sprite =>
                    {
                        dlg.Thumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Snack)
                {
                    Core.I.App.assetBundleController.LoadSnackThumb(this.rewardId, sprite =>
                    {
                        dlg.Thumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Present)
                {
                    Core.I.App.assetBundleController.LoadPresentThumb(this.rewardId, sprite =>
                    {
                        dlg.Thumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Key)
                {
                    Core.I.App.assetBundleController.LoadCommonKeyThumb(sprite =>
                    {
                        dlg.Thumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Coin)
                {
                    Core.I.App.assetBundleController.LoadCommonCoinThumb(sprite =>
                    {
                        dlg.Thumb.sprite = sprite;
                    });
                }
                else if (RewardItemCategory == AppMain.RewardCategory.Dia)
                {
                    Core.I.App.assetBundleController.LoadCommonDiaThumb(sprite =>
                    {
                        dlg.Thumb.sprite = sprite;
                    });
                }

                // The product list is built lazily, when the reward dialog's OK is pressed, so it
                // reflects the time and level at that moment.
                if (mission.rewardOpenLevel > 0)
                {
                    dlg.OnOk = () =>
                    {
                        string product = string.Empty;
                        DateTime nowTime = DateTime.Now;
                        int colorIndex = 0;
                        // A product is listed only when its openLevel equals the user's level
                        // exactly, its openDate is present and not in the future, and its endDate
                        // is present and not past. A product missing either date is skipped.
                        for (int i = 0; i < Core.I.App.master.products.Count; i++)
                        {
                            Product p = Core.I.App.master.products.GetByIndex(i);
                            if (Core.I.App.user.Level != p.openLevel)
                            {
                                continue;
                            }
                            if (p.openDate.Length > 0)
                            {
                                DateTime openDate = DateTime.Parse(p.openDate);
                                if (openDate.CompareTo(nowTime) > 0)
                                {
                                    continue;
                                }
                                if (p.endDate.Length > 0)
                                {
                                    DateTime endDate = DateTime.Parse(p.endDate);
                                    if (endDate.CompareTo(nowTime) < 0)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                            // Entries are separated by newlines, with no newline before the first
                            // entry.
                            if (!product.Equals(string.Empty))
                            {
                                product += "\n";
                            }
                            // colorIndex counts only the products that are listed, so the two
                            // color tags alternate per visible line.
                            if (colorIndex % 2 == 0)
                            {
                                product += "<color=#E50012>";
                            }
                            else
                            {
                                product += "<color=#FE5A5A>";
                            }
                            ++colorIndex;

                            // Categories other than Toy, Snack and Present add no name, which
                            // leaves an empty colored entry.
                            ShopController.ShopCategory cat = (ShopController.ShopCategory)p.category;
                            switch (cat)
                            {
                                case ShopController.ShopCategory.Toy:
                                    product += Core.I.App.master.toys[p.itemId].name;
                                    break;
                                case ShopController.ShopCategory.Snack:
                                    product += Core.I.App.master.snacks[p.itemId].name;
                                    break;
                                case ShopController.ShopCategory.Present:
                                    product += Core.I.App.master.presents[p.itemId].name;
                                    break;
                            }
                            product += "</color>";
                        }

                        // Opened from the reward dialog rather than from this one, so it stacks on
                        // top of the reward dialog.
                        UI_DialogMissionRewardLevel dlg2 = dlg.OpenDialog<UI_DialogMissionRewardLevel>(DialogMissionRewardLevel);
                        dlg2.Product = product;
                        dlg2.GetComponent<UI_WindowController>().onOpened = () =>
                        {
                            dlg2.Product += " ";
                        };
                        dlg2.OnShop = () =>
                        {
                            if (OnShop != null)
                            {
                                OnShop();
                            }
                        };
                    };
                }
                // These run as soon as the reward dialog opens, without waiting for its OK, so the
                // mission view already shows the next mission behind it.
                Core.I.App.user.Save();
                UpdateMission();
            });
        }

        public void OnButtonOkClick()
        {
            // Closes first and then notifies the caller.
            Close();
            if (OnOk != null)
            {
                OnOk();
            }
        }
    }
}
