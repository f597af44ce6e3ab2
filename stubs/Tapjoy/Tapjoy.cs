// Stand-in for the Tapjoy SDK (TapjoyUnity: Tapjoy, TJPlacement, TJActionRequest). Analytics calls
// record nothing. The SDK connects on its own at start: here the first handler added to
// OnConnectSuccess makes it connect at the end of the frame. A placement's content request
// succeeds with content; shown content (the offerwall) is dismissed at once.
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        static Action connectSuccess;

        public static bool IsConnected { get; private set; }

        public static event Action OnConnectSuccess
        {
            add
            {
                connectSuccess += value;
                if (!IsConnected) EngineLoop.EndOfFrame.Enqueue(() => { if (IsConnected) return; IsConnected = true; connectSuccess?.Invoke(); });
            }
            remove { connectSuccess -= value; }
        }

        public static event Action OnConnectFailure;

        public static void SetUserID(string userId) { }
        public static void SetUserCohortVariable(int index, string value) { }
        public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId) { }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnContentReady;
        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
        public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

        readonly string name;
        bool contentAvailable;

        TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string name) { return new TJPlacement(name); }

        public string GetName() { return name; }
        public bool IsContentAvailable() { return contentAvailable; }

        public void RequestContent()
        {
            EngineLoop.EndOfFrame.Enqueue(() =>
            {
                contentAvailable = true;
                OnRequestSuccess?.Invoke(this);
                OnContentReady?.Invoke(this);
            });
        }

        public void ShowContent()
        {
            if (!contentAvailable) return;
            contentAvailable = false;
            OnContentShow?.Invoke(this);
            EngineLoop.EndOfFrame.Enqueue(() => OnContentDismiss?.Invoke(this));
        }
    }

    /// <summary>A purchase or reward request the game must complete; the stand-in never makes one.</summary>
    public class TJActionRequest
    {
        public void Completed() { }
    }
}
