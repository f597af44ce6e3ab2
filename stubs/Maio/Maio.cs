// Stand-in for the maio video ad SDK's static bridge (Maio). Start initializes it at the end of the
// frame, after which ads can be shown; a shown ad starts and is closed after being watched to the
// end, at the end of the frame, as the SDK's native callbacks would arrive.
using System;
using UnityEngine;

public static class Maio
{
    public enum FailReason { AdStockOut, SDK }

    public static event Action OnInitialized;
    public static event Action<string> OnStartAd;
    public static event Action<string> OnClosedAd;
    public static event Action<string, FailReason> OnFailed;

    /// <summary>The zone the stand-in's ads play in (the SDK takes the media's default zone).</summary>
    const string ZoneId = "default";

    static bool ready;

    /// <summary>Test ads and real ones are the same to the stand-in.</summary>
    public static void SetAdTestMode(bool on) { }

    public static void Start(string mediaId)
    {
        EngineLoop.EndOfFrame.Enqueue(() =>
        {
            if (string.IsNullOrEmpty(mediaId)) { OnFailed?.Invoke(ZoneId, FailReason.SDK); return; }
            ready = true;
            OnInitialized?.Invoke();
        });
    }

    public static bool CanShow() { return ready; }

    public static void Show()
    {
        if (!ready) { EngineLoop.EndOfFrame.Enqueue(() => OnFailed?.Invoke(ZoneId, FailReason.AdStockOut)); return; }
        ready = false;
        EngineLoop.EndOfFrame.Enqueue(() =>
        {
            OnStartAd?.Invoke(ZoneId);
            OnClosedAd?.Invoke(ZoneId);
            ready = true;
        });
    }
}
