/*
 * Drives the title, login, menu dialogs, Home bonuses and debug screens through scripted taps on
 * Game sessions, then checks the app's user, preferences, master data and the top dialog or live
 * scene objects. Game.Boot starts at the title, while Game.Home goes through to Home. Some tests
 * make a new Session on a chosen data path to stand for a restart or a fresh install, and the
 * server is steered through ForceAnswer and its SetConfigForTest and SetLastLoginForTest helpers.
 * Private fields are read or set by reflection where no public member shows them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using App.UI;
using UniRx;
using Object = UnityEngine.Object;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Title and login, the settings dialogs, the Home bonuses and the debug screens, as the player taps them.</summary>
[Collection("Engine")]
public class TitleJobsTests
{
    /// <summary>
    /// Returns the first loaded active object of T, or null when none exists.
    /// </summary>
    static T Live<T>() where T : Object => Object.FindObjectOfType<T>();

    [Fact]
    public void FirstRunAgreesRegistersSkipsTheTutorialAndStartsHome()
    {
        Game.Home();
        Assert.NotNull(Live<HomeController>());
        // A non-empty id shows that registration reached the server.
        Assert.NotEqual("", Core.I.App.user.id);
        Assert.True(Core.I.App.user.Tutorial);
    }

    [Fact]
    public void DecliningThePolicyKeepsStartAtThePolicy()
    {
        var s = Game.Boot();
        // After declining, the second start tap opens the policy again instead of logging in.
        Game.Run(s, "call TitleController.OnButtonStartClick", "wait 1", "call UI_DialogFirstRunPrivacyPolicy.OnNoClick", "wait 1",
            "call TitleController.OnButtonStartClick", "wait 3");
        Assert.NotNull(Live<UI_DialogFirstRunPrivacyPolicy>());
        Assert.False(Core.I.App.user.FirstRunPrivacyPolicy);
        // The id stays empty, so no user was registered.
        Assert.Equal("", Core.I.App.user.id);
    }

    [Fact]
    public void MenuSettingsMuteBgmAndTheNicknameReachesTheServer()
    {
        var s = Game.Home();
        // The dialogs' values are set through their property setters, and then their handlers run
        // as a tap would.
        Game.Run(s, "call UI_Header.OnButtonMenuClick ButtonMenu", "call UI_DialogMenu.OnButtonSettingClick",
            "call UI_DialogSetting.set_Bgm False", "call UI_DialogSetting.OnButtonBgmClick DialogSetting(Clone)/toggleBgm", "call UI_DialogSetting.OnClose", "wait 1",
            "call UI_DialogMenu.OnButtonNickNameClick", "call UI_DialogNickName.set_Nickname Momo", "call UI_DialogNickName.OnButtonYesClick", "wait 2");
        Assert.False(Core.I.App.pref.Bgm);
        Assert.Equal("Momo", Core.I.App.user.Nickname);
    }

    [Fact]
    public void HomeShowsTodaysLoginBonusThenTheStartDashBonus()
    {
        var s = Game.Home();
        var app = Core.I.App;
        // Today's topic and the notice list must be dismissed before the login bonus opens.
        Game.Run(s, "call UI_DialogInfoDetail.OnButtonOkClick", "wait 1", "call UI_DialogInfo.OnButtonOkClick", "wait 1");
        Assert.NotNull(Live<UI_DialogLoginBonus>());
        // The temporary id reads 0 once the dialog is up, and the bonus appears among
        // master.gifts.
        Assert.Equal(0, app.userTemporary.loginBonusItemId);
        Assert.Contains(app.master.gifts, g => g.msg == "ログインボーナス");
        Game.Run(s, "call UI_DialogLoginBonus.OnButtonOkClick", "wait 1");
        Assert.NotNull(Live<UI_DialogStartDashBonus>());
        Assert.Equal(0, app.userTemporary.startDashBonusId);
        // Both bonuses leave two gifts in master.gifts.
        Assert.Equal(2, app.master.gifts.Count);
    }

    [Fact]
    public void TheNoticeListAfterTodaysTopicListsTheOpenNoticesAndOpensOne()
    {
        var s = Game.Home();
        Game.Run(s, "call UI_DialogInfoDetail.OnButtonOkClick", "wait 1");
        // Sorted by sibling index so the titles follow the on-screen order instead of
        // FindObjectsOfType's order.
        var titles = Object.FindObjectsOfType<UI_InfoItem>().OrderBy(i => i.transform.GetSiblingIndex()).Select(i => i.Title);
        Assert.Equal(new[] { "おしらせ", "イベント" }, titles);
        Game.Run(s, "call UI_DialogInfo.OnInfoItemClick InfoItem1", "wait 1");
        // The second item opens the detail page for notice 2.
        Assert.EndsWith("page/info.html?2", Live<UI_DialogInfoDetail>().url);
    }

    [Fact]
    public void TheMenusBackupCodeMovesTheDataToAFreshInstallAtTheTitle()
    {
        var s = Game.Home();
        Game.Run(s, "call UI_Header.OnButtonMenuClick ButtonMenu", "wait 1", "call UI_DialogMenu.OnButtonBackupClick", "wait 3");
        // Both values are read from the live dialog before OK closes it.
        var (id, code) = (Live<UI_DialogUserBackup>().UserId, Live<UI_DialogUserBackup>().Password);
        Game.Run(s, "call UI_DialogUserBackup.OnOkClick", "wait 1");
        Assert.IsType<UI_DialogMenu>(Core.I.App.dialogManager.GetTopDialog());  // OK closed the code's dialog
        // A new boot stands in for the fresh install that receives the data.
        s = Game.Boot();
        Game.Run(s, "call TitleController.OnButtonUserMoveClick", "wait 1", "call InputField@inputUserId.set_text " + id,
            "call InputField@inputPassword.set_text " + code, "call UI_DialogUserMove.OnButtonYesClick", "wait 3");
        Assert.Equal("データを引き継ぎました", ((UI_DialogOk)Core.I.App.dialogManager.GetTopDialog()).text);
        Game.Run(s, "call UI_DialogOk.OnOkClick", "call TitleController.OnButtonStartClick", "wait 10");
        // Reaching Home with the old id shows the data was moved.
        Assert.Equal(("Home", id), (SceneManager.GetActiveScene().name, Core.I.App.user.id));
    }

    [Fact]
    public void TitleDebugButtonsRunTheDevelopSoundAndImageScreens()
    {
        var s = Game.Boot();
        Game.Run(s, "call TitleController.OnButtonDevelopClick", "wait 3", "call DevelopController.OnButtonInitTestDataClick",
            "call UI_DialogYesNo.OnYesClick", "call UI_DialogOk.OnOkClick", "wait 10");
        Assert.Equal("Title", SceneManager.GetActiveScene().name); // reloaded through Invoke with the test save
        Assert.Equal(50000, Core.I.App.user.Coin);
        Game.Run(s, "call TitleController.OnButtonSoundTestClick", "wait 3", "call DebugSoundTestController.OnPlayBgmButtonClick",
            "call DebugSoundTestController.OnBackButtonClick", "wait 3", "call DevelopController.OnButtonBack", "wait 10",
            "call TitleController.OnButtonImageTestClick", "wait 3", "call DebugImageTestController.OnButtonTypeClick 1", "call DebugImageTestController.OnButtonClick 1");
        // textName is private, so reflection reads the label the image screen shows.
        var name = (UnityEngine.UI.Text)typeof(DebugImageTestController).GetField("textName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Live<DebugImageTestController>());
        Assert.Equal("12. くまのボールとこぐま", name.text); // the second present
    }

    [Theory]
    [InlineData("104", "この端末のプレイデータは他の端末に移動しました。\n最初から始める場合は一度アプリを削除して再インストールしてください。")]
    [InlineData("300", "新しいバージョンが出ています\nアプリの更新をお願いします")]
    [InlineData("302", "端末の時間がおかしくなっています\n時間を修正して下さい")]
    [InlineData("none", "通信に失敗しました。\nタイトルに戻ります。")]   // an answer without a code
    [InlineData("fail", "通信に失敗しました。\nリトライしますか？")]      // a failed request
    [InlineData("301 点検中", "点検中")]                                    // the Maintenance scene shows the server's message
    public void AnErrorAnswerToTheLoginOpensItsDialog(string answer, string text)
    {
        var s = Game.Boot();
        // Accepts the policy first so that the next start tap reaches the login.
        Game.Run(s, "call TitleController.OnButtonStartClick", "wait 1", "call UI_DialogFirstRunPrivacyPolicy.OnYesClick", "wait 1");
        try { Game.Run(s, "call GameServer.ForceAnswer " + answer, "call TitleController.OnButtonStartClick", "wait 3"); }
        finally { GameServer.ForceAnswer("off"); }
        var top = Core.I.App.dialogManager.GetTopDialog();
        // Reads the top dialog's text property by reflection; with no dialog up, as in the
        // Maintenance scene, it reads that scene's private textMaintenance label.
        var shown = top != null ? top.GetType().GetProperty("text").GetValue(top)
            : ((UnityEngine.UI.Text)typeof(MaintenanceController).GetField("textMaintenance", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Live<MaintenanceController>())).text;
        Assert.Equal(text, shown);
    }

    [Fact]
    public void DataStoreMergesOneConfigPerVersionFirstVersionWinning()
    {
        Game.Server.SetConfigForTest("merge-a", new Dictionary<string, object> { ["vip"] = false, ["follow_limit"] = 10 });
        Game.Server.SetConfigForTest("merge-b", new Dictionary<string, object> { ["vip"] = true, ["follow_limit"] = 20, ["follower_limit"] = 30 });
        // A temporary data path gives this session empty local storage.
        var s = new Session(Game.Server.BaseAddress, Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N")));
        var store = Live<DataStore>();
        // The versions are replaced before DataStore finishes, so it merges the two test configs.
        typeof(DataStore).GetField("versions", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(store, new[] { "merge-a", "merge-b" });
        var done = false;
        store.FinishedAsObservable().Subscribe(_ => done = true);
        // Polls in 0.1 s steps for up to 600 steps, about 60 seconds, until Finished fires.
        for (var i = 0; i < 600 && !done; i++) Game.Run(s, "wait 0.1");
        Assert.True(done);
        Assert.False(store.vip);                           // both versions answer: the first wins
        Assert.Equal(10, store.followLimit);
        Assert.Equal(30, store.followerLimit);             // only the second answers
        // 60 × 72 = 4320 is the default kept when no config sets it.
        Assert.Equal(60 * 72, store.vipExipiredDialogWaitTime); // neither answers: the default stays
    }

    [Fact]
    public void AReturningUserGetsTheComebackBonusAfterTheOtherHomeDialogs()
    {
        Game.Home();
        // A last login eight days back is what makes the next login a comeback.
        Game.Server.SetLastLoginForTest(Core.I.App.user.id, DateTime.Now.AddDays(-8));
        var s = new Session(Game.Server.BaseAddress, Application.persistentDataPath); // the app started again
        // Each earlier Home dialog must be dismissed in turn before the comeback bonus opens.
        Game.Run(s, "wait 10", "call TitleController.OnButtonStartClick", "wait 10", "call UI_DialogInfoDetail.OnButtonOkClick", "wait 1",
            "call UI_DialogInfo.OnButtonOkClick", "wait 1", "call UI_DialogLoginBonus.OnButtonOkClick", "wait 1", "call UI_DialogStartDashBonus.OnButtonOkClick", "wait 1");
        Assert.NotNull(Live<UI_DialogComebackBonus>());
        Assert.Equal(0, Core.I.App.userTemporary.comeBackBonusId);
        // The comeback reward shows as a category 1 gift of 300 in master.gifts.
        Assert.Contains(Core.I.App.master.gifts, g => g.category == 1 && g.num == 300);
    }
}
