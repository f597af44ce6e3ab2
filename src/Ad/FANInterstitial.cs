/*
 * Loads a full-screen ad through InterstitialAd as soon as the component starts, and passes load
 * success or failure to the base class through OnReady and OnFailed. When the ad closes, the used
 * ad is disposed, a new load starts, and then OnClose runs. Show plays the ad only while IsReady
 * is true; otherwise it calls the base class's Reserve.
 */
using AudienceNetwork;
using System;
using UnityEngine;
using UniRx.Diagnostics;

namespace Ad
{
    public class FANInterstitial : InterstitialBase
    {
        static UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("FANInterstitial");

        InterstitialAd interstitial;

        [SerializeField]
        string android = string.Empty;

        [SerializeField]
        string iOS = string.Empty;

        /// <summary>
        /// The placement id used for every new InterstitialAd; it returns the android field.
        /// </summary>
        string Id
        {
            get
            {
                return android;
            }
        }

        void Start()
        {
            logger.Log("Start ");
            RequestInterstitial();
        }

        /// <summary>
        /// インタースティシャル(インステ)をロードします
        /// </summary>

        public void RequestInterstitial()
        {
            // Each call replaces the field with a new ad object. The callbacks are attached before
            // LoadAd, so the load result always reaches them.
            interstitial = new InterstitialAd(Id);
            interstitial.Register(this.gameObject);

            interstitial.InterstitialAdDidLoad = delegate ()
            {
                logger.Log("InterstitialAdDidLoad ");
                OnReady();
            };


            interstitial.InterstitialAdDidFailWithError = delegate (string error)
            {
                logger.Log("InterstitialAdDidFailWithError " + error);
                OnFailed();
            };

            interstitial.InterstitialAdDidClose = delegate ()
            {
                logger.Log("InterstitialAdDidClose ");
                // The shown ad is disposed before a replacement is requested, so the field points
                // at the new ad before OnClose runs.
                interstitial.Dispose();
                RequestInterstitial();
                OnClose();
            };

            interstitial.LoadAd();
            logger.Log("RequestInterstitial");
        }

        //表示
        public override void Show()
        {
            if (IsReady)
            {
                if (interstitial != null)
                {
                    logger.Log("Show");
                    interstitial.Show();
                }
            }
            else
            {
                // When the ad is not ready, the request goes to the base class's Reserve instead
                // of to the ad.
                Reserve();
                logger.Log("Show not ready! reserve");
            }
        }

        public override void Hide()
        {
            throw new Exception("No Implement Hide Method");
        }
    }
}
