// Stand-in for the Google Mobile Ads (AdMob) SDK's full-screen ads (GoogleMobileAds.Api.InterstitialAd,
// RewardBasedVideoAd, AdRequest): a load succeeds at the end of the frame (it never fails:
// OnAdFailedToLoad stays silent); a shown interstitial opens and is closed by the user at the end of the
// frame; a shown rewarded video opens and, at the end of the frame, is watched to the end (rewarded) and closed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    /// <summary>What a watched video grants (the SDK reads it from the ad unit's settings).</summary>
    public class Reward : EventArgs
    {
        public string Type { get; internal set; } = "Reward";
        public double Amount { get; internal set; } = 1;
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        bool loaded, destroyed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            EngineLoop.EndOfFrame.Enqueue(() =>
            {
                if (destroyed) return;
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show()
        {
            if (!IsLoaded()) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            EngineLoop.EndOfFrame.Enqueue(() => { if (!destroyed) OnAdClosed?.Invoke(this, EventArgs.Empty); });
        }

        public void Destroy() { destroyed = true; }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            EngineLoop.EndOfFrame.Enqueue(() =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            EngineLoop.EndOfFrame.Enqueue(() =>
            {
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
