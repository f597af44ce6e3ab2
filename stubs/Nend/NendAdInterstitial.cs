// Stand-in for the nend ad SDK's interstitial (NendUnityPlugin.AD.NendAdInterstitial and its
// event arguments): a load succeeds at the end of the frame; a shown ad reports a successful
// show, then the user's close as a click of the close button.
using System;
using UnityEngine;

namespace NendUnityPlugin.AD
{
    public enum NendAdInterstitialStatusCode { SUCCESS }
    public enum NendAdInterstitialShowResult { AD_SHOW_SUCCESS, AD_LOAD_INCOMPLETE, AD_SHOW_ALREADY }
    public enum NendAdInterstitialClickType { CLOSE }

    public class NendAdInterstitialLoadEventArgs : EventArgs
    {
        public string SpotId { get; internal set; }
        public NendAdInterstitialStatusCode StatusCode { get; internal set; }
    }

    public class NendAdInterstitialShowEventArgs : EventArgs
    {
        public string SpotId { get; internal set; }
        public NendAdInterstitialShowResult ShowResult { get; internal set; }
    }

    public class NendAdInterstitialClickEventArgs : EventArgs
    {
        public string SpotId { get; internal set; }
        public NendAdInterstitialClickType ClickType { get; internal set; }
    }

    public class NendAdInterstitial
    {
        static NendAdInterstitial instance;
        public static NendAdInterstitial Instance { get { return instance ?? (instance = new NendAdInterstitial()); } }

        public event EventHandler<NendAdInterstitialLoadEventArgs> AdLoaded;
        public event EventHandler<NendAdInterstitialShowEventArgs> AdShown;
        public event EventHandler<NendAdInterstitialClickEventArgs> AdClicked;

        string loadedSpot, shownSpot;

        /// <summary>
        /// The apiKey is ignored and no ad is fetched: every load reports SUCCESS at the end of the
        /// frame, whereas nend's SDK requests the ad with the key and spot and can report a failed
        /// load.
        /// </summary>
        public void Load(string apiKey, string spotId)
        {
            EngineLoop.EndOfFrame.Enqueue(() =>
            {
                loadedSpot = spotId;
                AdLoaded?.Invoke(this, new NendAdInterstitialLoadEventArgs { SpotId = spotId, StatusCode = NendAdInterstitialStatusCode.SUCCESS });
            });
        }

        public void Show()
        {
            var spot = loadedSpot;
            var result = spot == null ? NendAdInterstitialShowResult.AD_LOAD_INCOMPLETE
                : shownSpot != null ? NendAdInterstitialShowResult.AD_SHOW_ALREADY : NendAdInterstitialShowResult.AD_SHOW_SUCCESS;
            AdShown?.Invoke(this, new NendAdInterstitialShowEventArgs { SpotId = spot, ShowResult = result });
            if (result != NendAdInterstitialShowResult.AD_SHOW_SUCCESS) return;
            shownSpot = spot;
            EngineLoop.EndOfFrame.Enqueue(() =>
            {
                if (shownSpot == null) return;
                shownSpot = null;
                AdClicked?.Invoke(this, new NendAdInterstitialClickEventArgs { SpotId = spot, ClickType = NendAdInterstitialClickType.CLOSE });
            });
        }

        /// <summary>Closes a shown ad from the app's side.</summary>
        public void Dismiss() { shownSpot = null; }
    }
}
