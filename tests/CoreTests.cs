using System;
using System.IO;
using System.Linq;
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class CoreTests
{
    static void Frames(int n) { for (var i = 0; i < n; i++) EngineLoop.Step(0.1f); }

    /// <summary>Steps frames until done (at most 60 s).</summary>
    static void Until(Func<bool> done) { for (var i = 0; i < 600 && !done(); i++) EngineLoop.Step(0.1f); }

    /// <summary>
    /// A static initializer, so the server is started once for the class and shared by its tests.
    /// </summary>
    static GameServer server = GameServer.Start(0);

    static void Start()
    {
        WWW.ServerBase = server.BaseAddress;
        EngineLoop.Reset();
        Resources.Root = null;
        // A new folder each time, so no save from an earlier test is loaded.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
        SceneManager.LoadScene("Splash");
        Frames(3);
    }

    [Fact]
    public void ChangeSceneStartsTheNewControllerAndKeepsCore()
    {
        Start();
        // The splash's tween ends by sending Core on to the title.
        Until(() => Core.I.CurrentSceneName == "Title" && Core.I.CanChangeScene);
        var core = Core.I;
        Assert.Equal("Title", core.CurrentSceneName);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<TitleController>());
        var app = core.App;
        Assert.NotNull(app);
        app.textMaintenance = "back soon";

        core.ChangeScene("Maintenance");
        // ChangeScene returns before the change is done, and CanChangeScene stays false until it
        // finishes, which Until then waits for.
        Assert.False(core.CanChangeScene);
        Until(() => core.CanChangeScene);

        Assert.Equal("Maintenance", core.CurrentSceneName);
        Assert.True(core.CanChangeScene);
        Assert.Same(core, Core.I);
        Assert.Same(app, Core.I.App);
        Assert.Null(UnityEngine.Object.FindObjectOfType<TitleController>());
        var maintenance = UnityEngine.Object.FindObjectOfType<MaintenanceController>();
        Assert.NotNull(maintenance);
        // The maintenance scene shows the text set on App while at the title, so the same App
        // instance carried it across.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>(), x => x.text == "back soon");
    }

    [Fact]
    public void SavedUserLoadsBackWithItsFieldsAndAnOldVersionKeepsOnlyItsIdentity()
    {
        Start();
        var user = new App.System.User("u-42");
        user.Nickname = "kuma";
        user.Coin = 1234;
        user.Dia = 56;
        user.Key = 2;
        user.Level = 7;
        user.LastGetKeyTime = new DateTime(2020, 5, 6, 7, 8, 9);
        user.PresentList.Add(new App.System.User.PresentItem { presentId = 11, num = 3 });
        user.Save();

        var back = App.System.User.Load();
        Assert.Equal(("u-42", user.guid, "kuma", 1234, 56, 2, 7), (back.id, back.guid, back.Nickname, back.Coin, back.Dia, back.Key, back.Level));
        Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), back.LastGetKeyTime);
        Assert.Equal((11, 3), (back.PresentList.Single().presentId, back.PresentList.Single().num));

        // An older saved Version makes Load keep only id and guid; every other field comes back as
        // a new User's default, and the present list comes back empty.
        user.Version = App.System.User.CurrentVersion - 1;
        user.Save();
        var reset = App.System.User.Load();
        Assert.Equal(("u-42", user.guid), (reset.id, reset.guid));
        var fresh = new App.System.User();
        Assert.Equal((fresh.Nickname, fresh.Coin, fresh.Dia, fresh.Key, fresh.Level), (reset.Nickname, reset.Coin, reset.Dia, reset.Key, reset.Level));
        Assert.Empty(reset.PresentList);
    }
}
