using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UniRx.Diagnostics;

namespace Ad
{
    /// <summary>
    /// AdMob rewarded video of one ad unit. A video is loaded at Start and a new one after each close;
    /// a Show with none loaded reports a failure and a close and returns false.
    /// </summary>
    public class AdmobRewardVideo : VideoBase
    {
        static Logger logger = new Logger("AdmobRewardVideo");

        [SerializeField] string android = string.Empty;

        RewardBasedVideoAd video;

        public override bool IsValid { get { return video != null && video.IsLoaded(); } }

        void Start()
        {
            video = RewardBasedVideoAd.Instance;
            video.OnAdLoaded += AdLoaded;
            video.OnAdFailedToLoad += AdFailedToLoad;
            video.OnAdOpening += AdOpening;
            video.OnAdRewarded += AdRewarded;
            video.OnAdClosed += AdClosed;
            RequestVideo();
        }

        void OnDestroy()
        {
            // The video is the SDK's one instance, so this object's handlers are taken off it.
            if (video == null)
            {
                return;
            }
            video.OnAdLoaded -= AdLoaded;
            video.OnAdFailedToLoad -= AdFailedToLoad;
            video.OnAdOpening -= AdOpening;
            video.OnAdRewarded -= AdRewarded;
            video.OnAdClosed -= AdClosed;
        }

        void RequestVideo()
        {
            video.LoadAd(new AdRequest.Builder().Build(), android);
            logger.Log("RequestVideo " + android);
        }

        void AdLoaded(object sender, EventArgs e)
        {
            logger.Log("OnAdLoaded");
        }

        void AdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            logger.Log("OnAdFailedToLoad " + e.Message);
        }

        void AdOpening(object sender, EventArgs e)
        {
            logger.Log("OnAdOpening");
            OnShow();
        }

        void AdRewarded(object sender, Reward reward)
        {
            logger.LogFormat("OnAdRewarded type: {0} amount: {1}", reward.Type, reward.Amount);
            OnCompleted();
        }

        void AdClosed(object sender, EventArgs e)
        {
            logger.Log("OnAdClosed");
            RequestVideo();
            OnClose();
        }

        public override bool Show()
        {
            if (!IsValid)
            {
                logger.Log("Show not loaded");
                OnFailed();
                OnClose();
                return false;
            }
            logger.Log("Show");
            video.Show();
            return true;
        }
    }
}
