using UnityEngine;
using UniRx;
using UniRx.Diagnostics;

namespace Ad
{
    /// <summary>
    /// AppLovin full-screen ad, loaded and shown through the SDK that ApplovinCommon sets up; the
    /// SDK's load and close come back through ApplovinCommon. A new ad is loaded after each close.
    /// </summary>
    public class ApplovinInterstitial : InterstitialBase
    {
        static Logger logger = new Logger("ApplovinInterstitial");

        [SerializeField]
        ApplovinCommon common;

        public bool IsValid { get { return IsReady; } }

        void Start()
        {
            // The SDK is set up once; initialized replays, so the order of Start does not matter.
            common.InitializedAsObservable().Subscribe(_ => {
                logger.Log("initialized");
                AppLovin.PreloadInterstitial();
            }).AddTo(this);

            common.InterstitialLoadAsObservable().Subscribe(_ => {
                logger.Log("loaded");
                OnReady();
            }).AddTo(this);

            // true: shown and closed by the user; false: a load or a show failed.
            common.InterstitialFinishedAsObservable().Subscribe(result => {
                logger.Log("finished " + result);
                if (result) {
                    AppLovin.PreloadInterstitial();
                    OnClose();
                } else {
                    OnFailed();
                }
            }).AddTo(this);
        }

        public override void Show()
        {
            if (IsReady)
            {
                logger.Log("Show");
                AppLovin.ShowInterstitial();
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
