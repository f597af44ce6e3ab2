// Stand-in for the AdColony video ad SDK (the static AdColony class): zones configured with
// Configure are available, and a shown video is watched to the end; its reward result and then
// its finished callback arrive at the end of the frame, as the SDK's native callbacks would.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool adShown);
    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public static VideoFinishedDelegate OnVideoFinished;
    public static V4VCResultDelegate OnV4VCResult;

    /// <summary>The reward the stand-in's zones grant per video (the SDK reads it from the zone's settings).</summary>
    const string RewardName = "Reward";
    const int RewardAmount = 1;

    static readonly HashSet<string> zones = new HashSet<string>();

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        zones.UnionWith(zoneIds);
    }

    public static bool IsV4VCAvailable(string zoneId) { return zones.Contains(zoneId); }

    /// <summary>Shows the video after a confirmation pop-up, which the stand-in answers yes.</summary>
    public static void OfferV4VC(bool postPopup, string zoneId) { ShowV4VC(postPopup, zoneId); }

    public static void ShowV4VC(bool postPopup, string zoneId)
    {
        var available = IsV4VCAvailable(zoneId);
        EngineLoop.EndOfFrame.Enqueue(() =>
        {
            if (available) OnV4VCResult?.Invoke(true, RewardName, RewardAmount);
            OnVideoFinished?.Invoke(available);
        });
    }
}
