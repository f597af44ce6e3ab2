using System;
using System.Linq;
using System.Reflection;
using App.Entity;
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
        // A new user's room is one page wide, so the view stays on it (0, not NaN).
        Assert.Equal(0f, App.roomPos.x);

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

    [Theory]
    [InlineData(true)]   // a kept present opens with a key
    [InlineData(false)]  // a thrown-away one with diamonds
    public void A_present_from_the_keep_or_trash_box_opens_into_the_presents(bool keep)
    {
        var session = Game.Home();
        // A present the player kept (or threw away) after a draw.
        if (keep) App.user.KeepBoxList.Add(new App.System.User.KeepBoxItem { presentId = 12, keepDate = DateTime.Now });
        else App.user.TrashBoxList.Add(new App.System.User.TrashBoxItem { presentId = 12, trashDate = DateTime.Now });
        var (keys, dia) = (App.user.Key, App.user.Dia);
        Game.Run(session, keep ? "call HomeController.OnKeepBoxClick" : "call HomeController.OnTrashBoxClick", "wait 1");
        if (keep) Object.FindObjectOfType<UI_DialogKeepBox>().OnButtonKeepBoxItemOpenClick(Object.FindObjectsOfType<UI_KeepBoxItem>().First(i => i.name == "KeepBoxItem0"));
        else Object.FindObjectOfType<UI_DialogTrashBox>().OnButtonTrashBoxItemOpenClick(Object.FindObjectsOfType<UI_TrashBoxItem>().First(i => i.name == "TrashBoxItem0"));
        Game.Run(session, "wait 1", keep ? "call UI_DialogUseKey.OnButtonYesClick" : "call UI_DialogTrashBoxConfirm.OnButtonOkClick", "wait 10");
        Assert.Equal("Present", SceneManager.GetActiveScene().name);
        Assert.Equal(keep ? (keys - 1, dia) : (keys, dia - AppMain.TrashBoxOpenDia), (App.user.Key, App.user.Dia));
        Assert.Empty(keep ? (System.Collections.IList)App.user.KeepBoxList : App.user.TrashBoxList);
        Assert.Contains(App.user.PresentList, p => p.presentId == 12);
        Assert.True(((Image)Field(Object.FindObjectOfType<PresentController>(), "imgPresent")).gameObject.activeSelf);  // shown at the fade
        Game.Run(session, "call PresentController.OnButtonPutLaterClick", "wait 5");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void A_daily_mission_met_gives_its_reward_from_the_server()
    {
        var session = Game.Home();
        // The present the tutorial's Kuma gave has met one of today's missions.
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
    public void An_event_mission_met_gives_its_reward_and_the_next_level_follows()
    {
        var session = Game.Home();
        // The player rates the room during the event with a present on the shelf: its event points meet the first level (1 point).
        PutPresentOnShelfAndRate(session);
        var coin = App.user.Coin;
        Game.Run(session, "call UI_DialogRoomScoreResult.OnClose", "wait 1", "call HomeController.OnMissionClick", "wait 2",
            "call UI_DialogMission2.OnCategoryTab 2", "call Button@EventMission(Clone)/Buttons/Get.OnPointerClick", "wait 3");
        Assert.Equal(coin + App.master.eventMission[1].rewardNum, App.user.Coin);
        // Opened again, the dialog shows the next level (the room's points fall short of its 100), not the one received.
        Game.Run(session, "call UI_DialogMissionRewardItem.OnButtonOkClick", "call UI_DialogMission2.OnButtonOkClick", "wait 1",
            "call HomeController.OnMissionClick", "wait 2");
        var row = Object.FindObjectOfType<UI_DialogEventMission>();
        Assert.Equal((2, false), ((int)Field(row, "missionLevel"), ((GameObject)Field(row, "getButton")).activeSelf));
        // Cleared as in the tutorial, the row takes its target as its progress.
        App.user.Tutorial = false;
        row.TutorialClear();
        Assert.Equal(((EventMission)Field(row, "masterMission")).num, (int)Field(row, "missionProgression"));
    }

    [Fact]
    public void The_permanent_missions_list_a_new_users_and_the_login_one_gives_its_reward()
    {
        var session = Game.Home();
        var coin = App.user.Coin;
        Game.Run(session, "call HomeController.OnMissionClick", "wait 2", "call UI_DialogMission2.OnCategoryTab 3");
        // Level 0 lists the login and floor missions (the level-bound one waits for level 1); one day of login meets the first.
        var rows = Object.FindObjectsOfType<UI_DialogPermanentMission>();
        Assert.Equal(new[] { 6, 3 }, rows.Select(r => (int)Field(r, "missionType")));
        App.user.Tutorial = false;  // cleared as in the tutorial, the floor row takes its target as its progress
        rows[1].TutorialClear();
        Assert.Equal(((PermanentMission)Field(rows[1], "masterMission")).num, (int)Field(rows[1], "missionProgression"));
        App.user.Tutorial = true;
        ((GameObject)Field(rows[0], "getButton")).GetComponent<Button>().onClick.Invoke();
        Game.Run(session, "wait 3");
        Assert.Equal(coin + App.master.permanentMission[3].rewardNum, App.user.Coin);
    }

    [Fact]
    public void A_special_starts_its_areas_at_the_heart_level_of_its_own_stages()
    {
        Game.Home();
        // A special of two stages for the five-stage toy in Kuma's area.
        var special = App.master.specials[1];
        special.strokeTime3 = special.strokeTime4 = special.strokeTime5 = 0;
        var area = App.user.room.playArea[0];
        area.toyListIndex = 0;
        special.goodsIdKuma = App.user.ToyList[0].toyId;
        Assert.Equal(0, AppUtil.SetSpecial(special.presentId));
        Assert.Equal((special.presentId, AppMain.HeartLevelMax - 1 - 2), (area.specialPresentId, area.heartLevel));
    }

    [Fact]
    public void A_floor_bought_in_the_floor_list_is_moved_to_and_rated()
    {
        var session = Game.Home();
        var coin = App.user.Coin;
        Object.FindObjectOfType<UI_Footer>().OnButtonClick(new GameObject("ButtonHome"));  // the footer's Home button
        Game.Run(session, "wait 2");
        var floor2 = Object.FindObjectsOfType<UI_DialogRoomRankListItem>().First(i => i.Json.id == 2);
        ((Button)Field(floor2, "buyCoin")).onClick.Invoke();
        Game.Run(session, "wait 1");
        Game.Run(session, "call Button@buttonYes.OnPointerClick", "wait 3");  // the confirm window's Yes
        Assert.Equal(coin - App.master.floors[2].price, App.user.Coin);
        ((Button)Field(floor2, "move")).onClick.Invoke();
        Game.Run(session, "wait 5");
        Assert.Equal(1, App.pref.CurrentFloor);
        Object.FindObjectOfType<UI_Footer>().OnButtonClick(new GameObject("ButtonHome"));
        Game.Run(session, "wait 2", "call UI_DialogRoomRankList.OnButtonRateClick 2", "wait 10");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<UI_DialogRoomScoreResult>());
        Assert.False(App.userTemporary.scoreRoom);
    }

    [Fact]
    public void A_key_bought_for_diamonds_costs_the_price_the_dialog_asks()
    {
        var session = Game.Home();
        var (keys, dia) = (App.user.Key, App.user.Dia);
        Game.Run(session, "call UI_Header.OnButtonGetKeyClick", "wait 1", "call UI_DialogKeyLack.OnButtonDiaClick", "wait 1",
            "call UI_DialogKeyFromDia.OnButtonYesClick", "wait 2");
        Assert.Equal((keys + 1, dia - AppMain.KeyGetFromDia), (App.user.Key, App.user.Dia));  // as the server answered
    }

    [Fact]
    public void A_room_posted_to_Twitter_from_the_header_menu_gets_the_days_SNS_gift()
    {
        var session = Game.Home();
        Game.Run(session, "call UI_Header.OnButtonMenuClick ButtonMenu", "wait 1", "call UI_DialogMenu.OnButtonTwitterClick", "wait 3");
        Assert.True(AppUtil.IsSnsPosted(AppMain.SnsCategory.Twitter));
        Assert.IsType<UI_DialogGiftArrival>(App.dialogManager.GetTopDialog());
    }

    [Fact]
    public void A_present_dragged_onto_the_shelf_is_placed_and_counted_in_the_room_score()
    {
        var session = Game.Home();
        PutPresentOnShelfAndRate(session);
        Assert.Equal("Rack1/shelf_1/Front", App.user.room.displayPresents.Single().place);
        // Rating the room counts the present with its shelf's ratio and its size: the total rises above the empty floor's 24.
        var scoring = Object.FindObjectOfType<RoomScoringController>();
        var counted = (System.Collections.Generic.List<RoomScoringController.ScorePresent>)Field(scoring, "scorePresents");
        Assert.Equal((App.user.PresentList[0].presentId, 1f), (counted.Single().pId, counted.Single().shelfEvalRatio));
        Assert.InRange(((RoomScoringController.Room)Field(scoring, "RoomData")).totalScore, 25, int.MaxValue);
    }

    /// <summary>The player puts the stock list's first present, drags it onto the shelf, submits and rates floor 1.</summary>
    static void PutPresentOnShelfAndRate(Session session)
    {
        Game.Run(session, "call UI_Footer.OnButtonClick ButtonStock", "wait 3", "call StockListController.OnPresentListButtonClick", "wait 1",
            "call StockListController.OnItemClick ItemOriginal(Clone)", "call StockListController.OnButtonPutPresentClick", "wait 8");
        // The new present starts above the shelf; the player drags it 150 down onto the shelf's front and submits.
        var drag = "call UI_Draggable@presentOriginal(Clone).On";
        Game.Run(session, drag + "BeginDrag @375,667", drag + "Drag @375,517", drag + "EndDrag @375,517", "wait 1");
        Assert.True(Object.FindObjectOfType<UI_Present>().inEnterShelf);  // within the shelf: the submit button is on
        Game.Run(session, "call PresentRackController.OnPresentControllerSubmit", "wait 2",
            "call UI_Footer.OnButtonClick ButtonHome", "wait 2", "call UI_DialogRoomRankList.OnButtonRateClick 1", "wait 10");
    }

    static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    [Fact]
    public void A_url_gift_reaches_the_gift_box_once()
    {
        var session = Game.Home();
        // The debug panel's URL gift asks for the campaign's gift: asked twice, the box holds it once.
        Game.Run(session, "call SROptions.CustomUrlSchemeGetDia", "wait 2", "call SROptions.CustomUrlSchemeGetDia", "wait 2");
        var code = -1;
        App.api.GetGiftData(c => code = c);
        Game.Run(session, "wait 2");
        Assert.Equal(0, code);
        Assert.Equal(10, Assert.Single(App.master.gifts, g => g.msg == "キャンペーンのダイヤ").num);
    }

    [Fact]
    public void Receiving_all_gifts_lists_them_and_turns_a_toy_over_its_limit_into_coin()
    {
        var session = Game.Home();
        Game.Run(session, "call UI_DialogInfoDetail.OnButtonOkClick", "wait 1", "call UI_DialogInfo.OnButtonOkClick", "wait 1",
            "call UI_DialogLoginBonus.OnButtonOkClick", "wait 1", "call UI_DialogStartDashBonus.OnButtonOkClick", "wait 1",
            "call SROptions.CustomUrlSchemeGetToy", "wait 2", "call UI_Footer.OnButtonClick ButtonShop", "call UI_Footer.OnButtonClick ButtonShopNormal",
            "wait 5", "call ShopController.OnButtonShopItemClick content/Toy1");
        for (var i = 0; i < 3; i++) Game.Run(session, "call ShopController.OnButtonShopBuyClick", "wait 3");  // toy 1's limit: the URL toy is over it
        Game.Run(session, "call ShopController.OnButtonHomeClick", "wait 5", "call UI_Header.OnButtonMenuClick ButtonMenu", "wait 1",
            "call UI_DialogMenu.OnButtonGiftClick", "wait 3");
        var coin = App.user.Coin + App.master.gifts.Where(g => g.category == (int)AppMain.RewardCategory.Coin).Sum(g => g.num) + App.master.toys[1].sellPrice;
        Game.Run(session, "call UI_DialogGift.OnButtonReceiveAllClick", "wait 3");
        Assert.Equal(2, Object.FindObjectsOfType<UI_GiftCompleteItem>().Count(item => item.name.StartsWith("GiftCompleteItem")));  // the coin gifts
        Game.Run(session, "call UI_DialogGiftComplete.OnButtonOkClick", "wait 2");
        Assert.Equal(App.master.toys[1].sellPrice, Assert.IsType<UI_DialogPresentToCoin>(App.dialogManager.GetTopDialog()).Coin);
        // The server counted gift_exchange.php's coin: reading the currencies back keeps it.
        App.api.GetUserCurrencies(_ => { });
        Game.Run(session, "wait 2");
        Assert.Equal((coin, 3), (App.user.Coin, App.user.GetToyNum(1)));
    }
}
