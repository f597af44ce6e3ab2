using UnityEngine;
using UniRx.Diagnostics;

namespace Ad
{
    /// <summary>
    /// AdMob rewarded video of one ad unit. The AdMob plugin is not part of this build, so no
    /// video is loaded: it is never valid, and a Show reports a failure and a close and returns
    /// false.
    /// </summary>
    public class AdmobRewardVideo : VideoBase
    {
        static Logger logger = new Logger("AdmobRewardVideo");

        [SerializeField] string android = string.Empty;

        public override bool IsValid { get { return false; } }

        public override bool Show()
        {
            logger.Log("no video loaded for " + android);
            OnFailed();
            OnClose();
            return false;
        }
    }
}
