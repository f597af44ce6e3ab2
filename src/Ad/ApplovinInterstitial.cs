using UniRx.Diagnostics;

namespace Ad
{
    /// <summary>
    /// AppLovin full-screen ad. The AppLovin bridge of this build offers rewarded videos only
    /// (see ApplovinVideo), no full-screen ads, so, as the other wrappers do where their plugin
    /// is absent, none is loaded: it never gets ready, and a Show reports a failure and a close,
    /// so that a caller waiting on the ad goes on.
    /// </summary>
    public class ApplovinInterstitial : InterstitialBase
    {
        static Logger logger = new Logger("ApplovinInterstitial");

        public bool IsValid { get { return IsReady; } }

        public override void Show()
        {
            logger.Log("no ad loaded");
            OnFailed();
            OnClose();
        }

        public override void Hide() { }
    }
}
