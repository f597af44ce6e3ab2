// Rewarded video ads as the game plays them: VideoAdManager picks the first ready network in
// DataStore's order and calls back when the video was watched; the networks are the SDK stand-ins.
using System.IO;
using App.System;
using Cymemex.Framework;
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
}
