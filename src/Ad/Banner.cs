using UnityEngine;
using UniRx.Diagnostics;

namespace Ad
{
    /// <summary>
    /// A banner of an ad network, placed by its object on the screen that holds it. The banner
    /// plugins (AdMob, nend) are not part of this build, so no ad is loaded into it: Show and
    /// Hide only switch the banner's place on the screen on and off.
    /// </summary>
    public abstract class Banner : MonoBehaviour, IBanner
    {
        [SerializeField] string android = string.Empty;

        public void Show()
        {
            new Logger(GetType().Name).Log("no ad loaded for " + android);
            gameObject.SetActive(true);
        }

        public void Hide() { gameObject.SetActive(false); }
    }
}
