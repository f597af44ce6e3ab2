using UnityEngine;
using UniRx.Diagnostics;

namespace Ad
{
    /// <summary>
    /// AdMob full-screen ad of one ad unit. The AdMob plugin is not part of this build, so, as the
    /// other wrappers do where their plugin is absent, no ad is loaded: it never gets ready, and a
    /// Show reports a failure and a close, so that a caller waiting on the ad goes on.
    /// </summary>
    public class AdmobInterstitial : InterstitialBase
    {
        static Logger logger = new Logger("AdmobInterstitial");

        [SerializeField] string android = string.Empty;

        public override void Show()
        {
            logger.Log("no ad loaded for " + android);
            OnFailed();
            OnClose();
        }

        public override void Hide() { }
    }
}
