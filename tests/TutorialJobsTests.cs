using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class TutorialJobsTests
{
    static App.System.User User => Core.I.App.user;
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Taps through a tutorial scene (messages, the cursor, the dialogs' buttons) until it changes scene.</summary>
    static void TapThrough(Session s, string scene, params string[] taps)
    {
        for (var i = 0; i < 60 && Scene == scene; i++)
        {
            foreach (var t in taps) s.Run("call " + t);
            s.Run("wait 1");
        }
    }

    const string Message = "call UI_MessageWindow.OnPointerClick", Cursor = "call UI_TutorialCursor.OnPointerClick";

    /// <summary>Taps once a second for the given seconds.</summary>
    static void TapEachSecond(Session s, int seconds, params string[] taps)
    {
        for (var i = 0; i < seconds; i++) Game.Run(s, taps.Append("wait 1").ToArray());
    }

    /// <summary>Strokes the bear: StrokeController counts drags a second apart on the real clock, and the fifth one
    /// ends the wait through the StrokeEvent that the scene wires to the cursor's OnStroke.</summary>
    static void Stroke(Session s)
    {
        for (var i = 0; i < 5; i++)
        {
            if (i > 0) Thread.Sleep(1010);
            s.Run("call StrokeController@cursorStroke/strokeController.OnDrag");
        }
        s.Run("call UI_TutorialCursor@cursorStroke.OnStroke");
    }

    [Fact]
    public void ANewUserTapsThroughTheWholeTutorialToHomeAndTheServerKeepsWhatItGave()
    {
        var s = Game.Boot();
        Game.Run(s, "call TitleController.OnButtonStartClick", "wait 1", "call UI_DialogFirstRunPrivacyPolicy.OnYesClick", "wait 1",
            "call TitleController.OnButtonStartClick", "wait 3", "call UI_DialogTutorialSkip.OnYesClick", "wait 15",
            "call UI_DialogTutorialNickName.set_Nickname くま", "call UI_DialogTutorialNickName.set_Term true",
            "call UI_DialogTutorialNickName.OnButtonOkClick", "wait 3");
        Assert.Equal("Tutorial1", Scene); // after the movie
        TapEachSecond(s, 25, Message, Cursor);
        Game.Run(s, "call UI_DialogTutorialToyGet.OnButtonPlaceClick");
        TapEachSecond(s, 25, Message, Cursor);
        Game.Run(s, "call UI_DialogTutorialSummary.OnButtonOkClick", "wait 5");
        Assert.Equal("Tutorial2", Scene);
        TapEachSecond(s, 8, Message, Cursor);
        Stroke(s);
        TapEachSecond(s, 28, Message, Cursor);
        Thread.Sleep(2100); // a 2 s pause resets the count
        Game.Run(s, "wait 0.1");
        Stroke(s);
        TapEachSecond(s, 14, Message, Cursor);
        Game.Run(s, "call UI_DialogTutorialSummary.OnButtonOkClick");
        TapEachSecond(s, 8, Message, Cursor);
        Game.Run(s, "wait 5");
        Assert.Equal("Tutorial3", Scene);
        TapEachSecond(s, 12, Message, Cursor);
        Game.Run(s, "wait 3");
        Assert.Equal("Tutorial4", Scene);
        TapEachSecond(s, 3, Message);
        // The bear's present starts beside the shelf: dragged 200 down, it lies on the shelf's front and the submit is on.
        var drag = "call UI_Draggable@presentOriginal(Clone).On";
        Game.Run(s, "wait 3", drag + "BeginDrag @375,667", drag + "Drag @375,467", drag + "EndDrag @375,467", "wait 1");
        Assert.True(Object.FindObjectOfType<App.UI.UI_Present>().inEnterShelf);
        Game.Run(s, Cursor, "call Tutorial4Controller.OnPresentControllerSubmit");
        TapEachSecond(s, 6, Message);
        Game.Run(s, "call UI_DialogTutorialSummary.OnButtonOkClick");
        TapEachSecond(s, 22, Message, Cursor);
        Game.Run(s, "call UI_DialogTutorialUseKeyCleaning.OnButtonYesClick", "wait 5");
        Assert.Equal("TutorialCleaning", Scene);
        TapEachSecond(s, 60, Message, "call TutorialCleaningController.OnButtonGetCoinClick", Cursor);
        Game.Run(s, "call TutorialCleaningController.GetCoin coinOriginal(Clone)", "call TutorialCleaningController.OnButtonFinishCleaningClick", "wait 4",
            "call UI_DialogTutorialSummary.OnButtonOkClick", "wait 5");
        Assert.Equal("Tutorial6", Scene);
        TapEachSecond(s, 14, Message, Cursor);
        Game.Run(s, "call UI_DialogTutorialMissionRewardItem.OnButtonOkClick");
        TapEachSecond(s, 8, Message);
        Game.Run(s, "call UI_DialogTutorialMissionRewardLevel.OnButtonShopClick", "wait 4", "call UI_DialogTutorialSummary.OnButtonOkClick", "wait 5");
        Assert.Equal("Tutorial7", Scene);
        TapEachSecond(s, 16, Message);
        Game.Run(s, "call Tutorial7Controller.OnButtonShopItemClick content/Toy1", "wait 1", "call Tutorial7Controller.OnButtonShopBuyClick", "wait 2");
        TapEachSecond(s, 2, Message);
        Game.Run(s, "call UI_DialogTutorialToyGet.OnButtonPlaceClick", "wait 5");
        Assert.Equal("Tutorial8", Scene);
        TapEachSecond(s, 22, Message, Cursor);
        Game.Run(s, "call UI_DialogTutorialDressWall.OnOkButtonClick");
        TapEachSecond(s, 2, Message);
        Game.Run(s, "call UI_DialogTutorialDressFloor.OnOkButtonClick");
        TapEachSecond(s, 3, Message);
        Game.Run(s, "wait 4", "call UI_DialogTutorialSummary.OnButtonOkClick");
        TapEachSecond(s, 5, Message);
        Game.Run(s, "wait 10");
        Assert.Equal("Home", Scene);
        Assert.True(User.Tutorial);

        // The server keeps the save that the tutorial's end sent: read back, it holds the tutorial's toy, the present from
        // the bear on the shelf, the cleared mission whose reward was received and the toy bought in the shop.
        var read = false;
        Core.I.App.api.GetUserData(ok => read = ok);
        Game.Run(s, "wait 2");
        Assert.True(read);
        Assert.Equal(new[] { 95, 1 }, User.ToyList.Select(t => t.toyId));
        Assert.Equal(951, Assert.Single(User.PresentList).presentId);
        Assert.Equal("Rack1/shelf_1/Front", Assert.Single(User.room.displayPresents).place);
        Assert.Contains(User.dailyMissionCleared, m => m.missionId == 2);
    }

    static readonly string[] Taps = { "UI_MessageWindow.OnPointerClick", "UI_TutorialCursor.OnPointerClick",
        "UI_DialogTutorialSummary.OnButtonOkClick", "UI_DialogTutorialToyGet.OnButtonPlaceClick", "UI_DialogTutorialUseKeyCleaning.OnButtonYesClick",
        "TutorialCleaningController.OnButtonGetCoinClick", "TutorialCleaningController.OnButtonFinishCleaningClick",
        "UI_DialogTutorialDressWall.OnOkButtonClick", "UI_DialogTutorialDressFloor.OnOkButtonClick",
        "UI_DialogTutorialMissionRewardItem.OnButtonOkClick", "UI_DialogTutorialMissionRewardLevel.OnButtonShopClick" };

    /// <summary>A player who left the tutorial at a saved step starts again from the title: "from the beginning" goes to
    /// the scene InitTutorial names, and tapping on goes through the scenes that follow (the tutorial's cleaning included),
    /// each saving its step; the last one finishes the tutorial and reaches Home.</summary>
    [Theory]
    [InlineData(15, "Tutorial4 TutorialCleaning Tutorial6", 19)]
    [InlineData(26, "Tutorial8 Home", -1)] // FinishTutorial marks the tutorial done
    public void AResumedTutorialGoesOnToTheNextScenes(int step, string scenes, int lastStep)
    {
        var s = Game.Boot();
        Game.Run(s, "call TitleController.OnButtonStartClick", "wait 1", "call UI_DialogFirstRunPrivacyPolicy.OnYesClick", "wait 1",
            "call TitleController.OnButtonStartClick", "wait 3");
        User.InitByDefaultData(); // what the tutorial's start (step 0) set up, and Tutorial1's toy
        Core.I.App.api.AddToy(95, 1);
        User.TutorialStep = step;
        Game.Run(s, "call UI_DialogTutorialSkip.OnYesClick", "wait 5");
        var names = scenes.Split(' ');
        foreach (var scene in names[..^1])
        {
            Assert.Equal(scene, Scene);
            TapThrough(s, scene, Taps);
        }
        Game.Run(s, "wait 10");
        Assert.Equal(names[^1], Scene);
        Assert.Equal(lastStep, User.TutorialStep);
        Assert.Equal(names[^1] == "Home", User.Tutorial);
    }

    [Fact]
    public void CleaningUsesAKeyStartsOnItsSignalAndBringsTheCoinsHome()
    {
        var s = Game.Home();
        int coin = User.Coin, key = User.Key;
        Game.Run(s, "call HomeController.OnCleanBoxClick", "wait 2", "call UI_DialogUseKey.OnButtonYesClick", "wait 5");
        Assert.Equal("Cleaning", Scene);
        Assert.Equal(key - 1, User.Key);
        // Two taps throw one coin; it flies back into the bag (the coin's tween ends in GetCoin).
        Game.Run(s, "call CleaningController.OnButtonGetCoinClick", "call CleaningController.OnButtonGetCoinClick", "wait 3",
            "call CleaningController.GetCoin coinOriginal(Clone)", "wait 40", "call CleaningController.OnButtonFinishCleaningClick", "wait 10");
        Assert.Equal("Home", Scene);
        Assert.Equal(coin + 1, User.Coin);
        // The server counted the coin at cleaning_finish: reading the currencies back keeps it.
        var read = false;
        Core.I.App.api.GetUserCurrencies(ok => read = ok);
        Game.Run(s, "wait 2");
        Assert.True(read);
        Assert.Equal(coin + 1, User.Coin);
    }
    [Fact]
    public void TheRelaxBearTappedInACleaningGivesItsRewardAfterTheVideo()
    {
        var s = Game.Home();
        int coin = User.Coin, dia = User.Dia;
        // The bear walks at the game's third second; a tap offers its reward for a video, watched to the end.
        Game.Run(s, "call HomeController.OnCleanBoxClick", "wait 2", "call UI_DialogUseKey.OnButtonYesClick", "wait 9",
            "call CleaningController.OnButtonRelaxBearClick", "wait 1", "call UI_DialogCleaningAd.OnButtonYesClick", "wait 2",
            "call UI_DialogCleaningAdComplete.OnButtonOkClick", "wait 1");
        var cleaning = Object.FindObjectOfType<CleaningController>();
        var ids = (List<int>)typeof(CleaningController).GetField("gainRewardIds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cleaning);
        var reward = Core.I.App.master.rewardRelaxBear[ids.Single()];
        // Its coins or diamonds fly out; each counts where its flight ends, in the bag.
        foreach (var c in Object.FindObjectsOfType<CleaningCoin>()) cleaning.GetCoin(c.gameObject);
        foreach (var d in Object.FindObjectsOfType<Transform>().Where(t => t.name == "diaOriginal(Clone)").ToList()) cleaning.GetDiamond(d.gameObject);
        Game.Run(s, "wait 30", "call CleaningController.OnButtonFinishCleaningClick", "wait 10");
        Assert.Equal("Home", Scene);
        var coins = reward.category == (int)AppMain.RewardCategory.Coin;
        Assert.Equal((coin + (coins ? reward.num : 0), dia + (coins ? 0 : reward.num)), (User.Coin, User.Dia));
    }
}
