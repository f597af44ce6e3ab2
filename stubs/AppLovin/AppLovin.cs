// Stand-in for the AppLovin SDK's static bridge (AppLovin). As the SDK does, it reports events by
// sending the message onAppLovinEventReceived, with the event's name, to the object named with
// SetUnityAdListener, at the end of the frame. A rewarded video, once loaded, is watched to the end:
// VIDEOBEGAN, REWARDAPPROVEDINFO|amount|currency, VIDEOSTOPPED, HIDDENREWARDED. A full-screen ad
// loads (LOADEDINTER) and, shown, is displayed and closed by the user (DISPLAYEDINTER, HIDDENINTER);
// a show with none loaded fails (LOADINTERFAILED).
using UnityEngine;

public static class AppLovin
{
    /// <summary>The reward the stand-in grants per video (the SDK reads it from the zone's settings).</summary>
    const string Reward = "1|Reward";

    static string sdkKey, listener;
    static bool initialized, rewardedReady, interstitialReady;

    public static void SetSdkKey(string key) { sdkKey = key; }
    public static void InitializeSdk() { initialized = !string.IsNullOrEmpty(sdkKey); }
    public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }

    public static bool IsIncentInterstitialReady() { return rewardedReady; }

    public static void LoadRewardedInterstitial()
    {
        Send(initialized ? "LOADEDREWARDED" : "LOADREWARDEDFAILED", () => rewardedReady = initialized);
    }

    public static void ShowRewardedInterstitial()
    {
        if (!rewardedReady) return;
        rewardedReady = false;
        foreach (var ev in new[] { "VIDEOBEGAN", "REWARDAPPROVEDINFO|" + Reward, "VIDEOSTOPPED", "HIDDENREWARDED" })
            Send(ev);
    }

    public static void PreloadInterstitial()
    {
        Send(initialized ? "LOADEDINTER" : "LOADINTERFAILED", () => interstitialReady = initialized);
    }

    public static void ShowInterstitial()
    {
        if (!interstitialReady) { Send("LOADINTERFAILED"); return; }
        interstitialReady = false;
        Send("DISPLAYEDINTER");
        Send("HIDDENINTER");
    }

    static void Send(string ev, System.Action before = null)
    {
        EngineLoop.EndOfFrame.Enqueue(() =>
        {
            before?.Invoke();
            var target = listener == null ? null : GameObject.Find(listener);
            if (target != null) target.SendMessage("onAppLovinEventReceived", ev, SendMessageOptions.DontRequireReceiver);
        });
    }
}
