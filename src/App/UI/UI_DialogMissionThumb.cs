/*
 * Shows a mission's reward inside a mission card. Each Initialize overload copies the reward id,
 * category and count from a daily, event or permanent master mission, then runs the same three
 * steps. Those steps resolve the reward name and start an asynchronous thumbnail load, switch the
 * coin or dia badge, and format the count text. The mission card reads RewardName, RewardNum and
 * RewardCategory back when building its reward popup. Click notifications go through a lazily
 * created subject.
 */
using System;
using App.Entity;
using static AppMain;
using LSLibrary.AttributeLoader;
using Cymemex.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
    public class UI_DialogMissionThumb : AttributeLoaderBaseBehaviour
    {
        [ChildComponent("ThumbReward")]
        private Image thumb;

        [ChildComponent("IconCoin", true)]
        private GameObject coin;

        [ChildComponent("IconDia", true)]
        private GameObject dia;

        [ChildComponent("TextRewardNum")]
        private Text num;

        [ChildComponent("Clear", true)]
        private Button debugClear;

        /// <summary>
        /// Stays null until ClickedAsObservable is called. OnClicked does nothing before then.
        /// </summary>
        private Subject<Unit> clicked;


        public int RewardId { get; private set; }

        public string RewardName { get; private set; }

        public int RewardNum { get; private set; }

        public RewardCategory RewardCategory { get; private set; }

        #region PublicMethod

        public void Initialize(DailyMission masterMission)
        {
            RewardId = masterMission.rewardId;
            // The master stores the category as an integer that is cast to the enum. A value
            // outside the six handled cases leaves the name and sprite from any earlier
            // Initialize.
            RewardCategory = (RewardCategory) masterMission.rewardCategory;
            RewardNum = masterMission.rewardNum;

            SetIcon();
            SetBottomLeftIcon();
            SetBottomNumText();
        }

        public void Initialize(EventMission masterMission)
        {
            RewardId = masterMission.rewardId;
            RewardCategory = (RewardCategory) masterMission.rewardCategory;
            RewardNum = masterMission.rewardNum;

            SetIcon();
            SetBottomLeftIcon();
            SetBottomNumText();
        }

        public void Initialize(PermanentMission masterMission)
        {
            RewardId = masterMission.rewardId;
            RewardCategory = (RewardCategory) masterMission.rewardCategory;
            RewardNum = masterMission.rewardNum;

            SetIcon();
            SetBottomLeftIcon();
            SetBottomNumText();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Toy, snack and present names come from their master tables keyed by RewardId. Key, coin
        /// and dia use fixed names and shared thumbnails that ignore RewardId.
        /// </summary>
        private void SetIcon()
        {
            var master = Core.I.App.master;
            var assetBundleController = Core.I.App.assetBundleController;

            switch (RewardCategory)
            {
                case RewardCategory.Toy:
                    RewardName = master.toys[RewardId].name;
                    assetBundleController.LoadToyThumb(RewardId,
                        (s) => { thumb.sprite = s; });
                    break;
                case RewardCategory.Snack:
                    RewardName = master.snacks[RewardId].name;
                    assetBundleController.LoadSnackThumb(RewardId,
                        (s) => { thumb.sprite = s; });
                    break;
                case RewardCategory.Present:
                    RewardName = master.presents[RewardId].name;
                    assetBundleController.LoadPresentThumb(RewardId,
                        (s) => { thumb.sprite = s; });
                    break;
                case RewardCategory.Key:
                    RewardName = AppMain.NAME_KEY;
                    assetBundleController.LoadCommonKeyThumb(
                        (s) => { thumb.sprite = s; });
                    break;
                case RewardCategory.Coin:
                    RewardName = AppMain.NAME_COIN;
                    assetBundleController.LoadCommonCoinThumb(
                        (s) => { thumb.sprite = s; });
                    break;
                case RewardCategory.Dia:
                    RewardName = AppMain.NAME_DIA;
                    assetBundleController.LoadCommonDiaThumb(
                        (s) => { thumb.sprite = s; });
                    break;
            }
        }

        /// <summary>
        /// At most one badge is shown: coin for coins, dia for dias, none for everything else.
        /// </summary>
        private void SetBottomLeftIcon()
        {
            if (RewardCategory == RewardCategory.Coin)
            {
                coin.SetActive(true);
                dia.SetActive(false);
            }
            else if (RewardCategory == RewardCategory.Dia)
            {
                coin.SetActive(false);
                dia.SetActive(true);
            }
            else
            {
                coin.SetActive(false);
                dia.SetActive(false);
            }
        }

        /// <summary>
        /// Coins and dias get a counter suffix after the number, and other rewards get a multiplier
        /// prefix. For example, 100 coins gives "100枚", and 3 toys gives "×3".
        /// </summary>
        private void SetBottomNumText()
        {
            if (RewardCategory == RewardCategory.Coin)
            {
                num.text = string.Format("{0}枚", RewardNum);
            }
            else if (RewardCategory == RewardCategory.Dia)
            {
                num.text = string.Format("{0}個", RewardNum);
            }
            else
            {
                num.text = string.Format("×{0}", RewardNum);
            }
        }

        private void OnClicked()
        {
            if (clicked != null) clicked.OnNext(Unit.Default);
        }

        public IObservable<Unit> ClickedAsObservable()
        {
            // Creates the subject on first request and returns the same instance afterwards.
            return clicked ?? (clicked = new Subject<Unit>());
        }

        #endregion
    }
}
