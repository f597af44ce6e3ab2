using System;
using System.Linq;
using System.Reflection;
using App.UI;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The Home room, its missions and the Present scene, played from Home as the player taps.</summary>
[Collection("Engine")]
public class HomeJobsTests
{
    static AppMain App => Core.I.App;

    [Fact]
    public void A_toy_put_from_the_stock_list_is_stroked_until_its_present_opens()
    {
        var session = Game.Home();
        // What the stock list does when the player picks the first toy to put.
        App.appState = AppMain.AppState.PutToyFromStock;
        App.selectedIndex = 0;
        Core.I.ChangeScene("Home");
        Game.Run(session, "wait 5", "call PutToyController.OnPlayAreaClick 0", "wait 1", "call UI_DialogPutToy.OnOkClick", "wait 20");
        var toy = App.master.toys[App.user.ToyList[0].toyId];
        Assert.Equal(0, App.user.room.playArea[0].toyListIndex);
        Assert.Equal(toy.presentIdKuma, App.user.room.playArea[0].presentId);
        Assert.Equal(AppMain.AppState.Normal, App.appState);

        // Each time the character's wait is over, the player strokes it; once the toy is played out it has a present.
        var room = Object.FindObjectOfType<RoomController>();
        var chara = Object.FindObjectOfType<CharacterManager>().Characters[0];
        for (var turn = 0; chara.state.State != AppMain.PlayAreaState.Present && turn < 10; turn++)
        {
            App.user.room.playArea[0].baseTime -= chara.state.Time + TimeSpan.FromMinutes(1);  // the wait passes on the clock
            Game.Run(session, "call UI_CharaCommand.Close", "wait 1");
            room.OnCharacterStroke(chara);
            Game.Run(session, "wait 3");
        }
        var presents = App.user.PresentList.Where(p => p.presentId == toy.presentIdKuma).Sum(p => p.num);
        var keys = App.user.Key;
        Game.Run(session, "call UI_CharaCommand.Close", "wait 1");
        room.OnCharacterClick(chara);
        Game.Run(session, "call UI_CharaCommand.OnButtonPresentClick", "wait 5", "call PresentController.OnButtonOpenClick", "wait 5");
        Assert.Equal("Present", SceneManager.GetActiveScene().name);
        Assert.Equal(keys - 1, App.user.Key);
        Assert.Equal(presents + 1, App.user.PresentList.Where(p => p.presentId == toy.presentIdKuma).Sum(p => p.num));
    }

    [Fact]
    public void A_kept_present_opened_with_a_key_goes_to_the_presents()
    {
        var session = Game.Home();
        // A present the player chose to keep after a draw.
        App.user.KeepBoxList.Add(new App.System.User.KeepBoxItem { presentId = 12, keepDate = System.DateTime.Now });
        var keys = App.user.Key;
        Game.Run(session, "call HomeController.OnKeepBoxClick", "wait 1");
        var item = Object.FindObjectsOfType<UI_KeepBoxItem>().First(i => i.name == "KeepBoxItem0");
        Object.FindObjectOfType<UI_DialogKeepBox>().OnButtonKeepBoxItemOpenClick(item);
        Game.Run(session, "wait 1", "call UI_DialogUseKey.OnButtonYesClick", "wait 10");
        Assert.Equal("Present", SceneManager.GetActiveScene().name);
        Assert.Equal(keys - 1, App.user.Key);
        Assert.Empty(App.user.KeepBoxList);
        Assert.Contains(App.user.PresentList, p => p.presentId == 12);
        Game.Run(session, "call PresentController.OnButtonPutLaterClick", "wait 5");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void A_daily_mission_met_in_play_gives_its_reward_from_the_server()
    {
        var session = Game.Home();
        // The present the tutorial's Rilakkuma gave has met one of today's missions.
        var daily = App.user.dailyMission;
        var index = Array.FindIndex(daily.mission, m => m.num >= App.master.dailyMissions[m.missionId].num);
        var mission = App.master.dailyMissions[daily.mission[index].missionId];
        var coin = App.user.Coin;
        Game.Run(session, "call HomeController.OnMissionClick", "wait 2");
        var row = Object.FindObjectsOfType<UI_DialogMissionOne>().First(r => (int)Field(r, "missionIndex") == index);
        ((GameObject)Field(row, "getButton")).GetComponent<Button>().onClick.Invoke();
        Game.Run(session, "wait 3");
        Assert.True(daily.IsReceived(index));
        Assert.Equal(coin + mission.rewardNum, App.user.Coin);
    }

    [Fact]
    public void Rating_the_room_from_the_floor_list_opens_its_score()
    {
        var session = Game.Home();
        Object.FindObjectOfType<UI_Footer>().OnButtonClick(new GameObject("ButtonHome"));  // the footer's Home button
        Game.Run(session, "wait 2", "call UI_DialogRoomRankList.OnButtonRateClick 1", "wait 10");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<UI_DialogRoomScoreResult>());
        Assert.False(App.userTemporary.scoreRoom);
    }

    static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
}
