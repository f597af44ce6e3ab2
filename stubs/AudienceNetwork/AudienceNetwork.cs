// Stand-in for the Facebook Audience Network SDK's ad types (AudienceNetwork.InterstitialAd,
// AudienceNetwork.NativeAd). An interstitial loads at the end of the frame; a shown one is closed
// by the user at the end of the frame. The SDK's own files in src/AudienceNetwork/ stay there.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public class InterstitialAd : IDisposable
    {
        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;
        public Action InterstitialAdDidClose;

        bool loaded, disposed;

        public InterstitialAd(string placementId) { }

        /// <summary>Ties the ad to an object of the scene; the stand-in's callbacks need none.</summary>
        public void Register(GameObject gameObject) { }

        public void LoadAd()
        {
            EngineLoop.EndOfFrame.Enqueue(() =>
            {
                if (disposed) return;
                loaded = true;
                InterstitialAdDidLoad?.Invoke();
            });
        }

        public bool Show()
        {
            if (disposed || !loaded) return false;
            loaded = false;
            EngineLoop.EndOfFrame.Enqueue(() => { if (!disposed) InterstitialAdDidClose?.Invoke(); });
            return true;
        }

        public void Dispose() { disposed = true; }
    }

    /// <summary>A native ad; the project's listener proxy raises its impression callback.</summary>
    public class NativeAd
    {
        public Action NativeAdWillLogImpression;

        /// <summary>Runs an SDK callback on the engine's main thread: at the end of the frame.</summary>
        public void executeOnMainThread(Action action) { EngineLoop.EndOfFrame.Enqueue(action); }
    }
}
