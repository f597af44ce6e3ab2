// Rewarded video ads as the game plays them: VideoAdManager picks the first ready network in
// DataStore's order and calls back when the video was watched; the networks are the SDK stand-ins.
// The cleaning's flyer ads: the first ready of the boot scene's tagged full-screen ads.
using System.Collections.Generic;
using System.IO;
using Ad;
using App.System;
using App.UI;
using Cymemex.Framework;
using UniRx;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class AdsTests
{
    static void Frames(int n) { for (var i = 0; i < n; i++) EngineLoop.Step(1f / 60f); }

    [Theory]
    [InlineData("maio")]
    [InlineData("applovin")]
    [InlineData("adcolony")]
    public void RewardedVideoReachesTheGamesRewardCallback(string network)
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Directory.CreateTempSubdirectory("ads").FullName;
        // What the game's scenes hold: the data store and the video players, then the framework's root.
        var ads = new GameObject("Ads");
        var dataStore = ads.AddComponent<DataStore>();
        ads.AddComponent<MaioVideo>();
        Blank.Fill(ads.AddComponent<ApplovinVideo>(), 2);
        var core = new GameObject("core");
        core.SetActive(false);
        Blank.Fill(core.AddComponent<Core>(), Blank.Depth);
        core.SetActive(true);
        Frames(3);

        dataStore.videoOrder.Clear();
        dataStore.videoOrder.Add(network);
        int finished = 0, failed = 0;
        Core.I.App.videoAdManager.Show(() => finished++, () => failed++);
        Frames(3);

        Assert.Equal((1, 0), (finished, failed));
    }

    [Theory]
    [InlineData(true, "ApplovinInterstitial")]
    [InlineData(false, "AdmobInterstitialNative")]  // offline, AppLovin's SDK is never set up, so its ad is not ready
    public void FlyerAdsShowTheFirstReadyNetworkAppLovinFirst(bool online, string shown)
    {
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        try
        {
            var s = Game.Home();
            var closed = new List<string>();
            foreach (var tag in new[] { "ApplovinInterstitial", "AdmobInterstitialNative", "NendInterstitialNative" })
                GameObject.FindWithTag(tag).GetComponent<InterstitialBase>().CloseAsObservable().Subscribe(_ => closed.Add(tag));
            Game.Run(s, "call HomeController.OnCleanBoxClick", "wait 2", "call UI_DialogUseKey.OnButtonYesClick", "wait 8",
                "call Button@chirashiPrefab(Clone).OnPointerClick", "wait 30", "call CleaningController.OnButtonFinishCleaningClick", "wait 2",
                "call UI_DialogPickupChirashi.OnYesClick", "wait 2");
            Assert.Equal(new[] { shown }, closed);
            Assert.NotNull(Object.FindObjectOfType<UI_DialogShownChirashi>());
        }
        finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }
}
