using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UniRx.Diagnostics;

namespace Ad
{
    /// <summary>
    /// AdMob full-screen ad of one ad unit. An ad is loaded at Start and a new one after each close;
    /// a Show before it has loaded is reserved until it has.
    /// </summary>
    public class AdmobInterstitial : InterstitialBase
    {
        static Logger logger = new Logger("AdmobInterstitial");

        [SerializeField] string android = string.Empty;

        InterstitialAd interstitial;

        void Start()
        {
            RequestInterstitial();
        }

        void RequestInterstitial()
        {
            interstitial = new InterstitialAd(android);
            interstitial.OnAdLoaded += AdLoaded;
            interstitial.OnAdFailedToLoad += AdFailedToLoad;
            interstitial.OnAdOpening += AdOpening;
            interstitial.OnAdClosed += AdClosed;
            interstitial.LoadAd(new AdRequest.Builder().Build());
            logger.Log("RequestInterstitial " + android);
        }

        void AdLoaded(object sender, EventArgs e)
        {
            logger.Log("OnAdLoaded");
            OnReady();
        }

        void AdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            logger.Log("OnAdFailedToLoad " + e.Message);
            OnFailed();
        }

        void AdOpening(object sender, EventArgs e)
        {
            logger.Log("OnAdOpening");
            OnShow();
        }

        void AdClosed(object sender, EventArgs e)
        {
            logger.Log("OnAdClosed");
            // The closed ad is spent: it is destroyed and the next one loaded before the close is reported.
            interstitial.Destroy();
            RequestInterstitial();
            OnClose();
        }

        public override void Show()
        {
            if (IsReady && interstitial.IsLoaded())
            {
                logger.Log("Show");
                interstitial.Show();
            }
            else
            {
                Reserve();
                logger.Log("Show not ready! reserve");
            }
        }

        public override void Hide() { }
    }
}
