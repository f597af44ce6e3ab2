using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using App.Entity;
using App.UI;
using Cymemex.Framework;
using UnityEngine;
using Xunit;

public class GameServerTests
{
    /// <summary>
    /// Walks up from the test output folder through each parent and returns the first one holding
    /// src/Resources/Json, so the nearest ancestor wins; it throws once the root is passed without
    /// a match.
    /// </summary>
    internal static string JsonDir()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources", "Json"))) return Path.Combine(dir.FullName, "src", "Resources", "Json");
        throw new DirectoryNotFoundException("src/Resources/Json");
    }

    /// <summary>
    /// For example, "Toy" reads Toy.json from that folder; the file must exist or the read throws.
    /// </summary>
    static string Bundled(string table) => System.IO.File.ReadAllText(Path.Combine(JsonDir(), table + ".json"));

    [Fact]
    public void BundledMasterTablesLoadThroughTable()
    {
        var toys = Table<Toy>.InitWithJsonText<Toy>(Bundled("Toy"));
        var presents = Table<Present>.InitWithJsonText<Present>(Bundled("Present"));
        var gachas = Table<Gacha>.InitWithJsonText<Gacha>(Bundled("Gacha"));
        var items = Table<GachaItem>.InitWithJsonText<GachaItem>(Bundled("GachaItem"));

        // The tutorial's toy and every toy's presents, and every gacha item's gacha and toy, are there.
        Assert.True(toys.Exists(95));
        Assert.All(toys, t => Assert.True(presents.Exists(t.presentIdKuma) && presents.Exists(t.presentIdKokuma) && presents.Exists(t.presentIdTori)));
        Assert.All(items, i => Assert.True(gachas.Exists(i.gachaId) && toys.Exists(i.itemId)));
    }

    [Fact]
    public void MasterPhpDataDecodesAsGetMasterDataDoes()
    {
        using (var server = GameServer.Start(0))
        using (var http = new HttpClient())
        {
            // The name field picks the table, and id and session go empty because this test never
            // registers a user.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = "Floor", ["id"] = "", ["session"] = "" });
            var text = http.PostAsync(server.BaseAddress + "app/master.php", form).Result.Content.ReadAsStringAsync().Result;
            var result = (Dictionary<string, object>)MiniJSON.Json.Deserialize(text);

            // The code is compared as text, so the check holds whether the JSON number is parsed
            // as a long or as a string.
            Assert.Equal("0", result["code"].ToString());
            // The data field is reversed in order: base64 to bytes, Crypt decryption, then UTF-8
            // text that Table parses as JSON.
            var data = Encoding.UTF8.GetString(new Crypt().Decrypt(Convert.FromBase64String(result["data"] as string)));
            var floors = Table<Floor>.InitWithJsonText<Floor>(data);
            var bundled = Table<Floor>.InitWithJsonText<Floor>(Bundled("Floor"));
            // Comparing the ordered tuple sequences checks the row count and row order as well as
            // each row's id, name and price.
            Assert.Equal(bundled.Select(f => (f.id, f.name, f.price)), floors.Select(f => (f.id, f.name, f.price)));
        }
    }
}

// The client's own Api (AppMain.Api) talking to the game-server stand-in over HTTP, on the frame loop.
[Collection("Engine")]
public class GameServerApiTests
{
    /// <summary>Core as the Splash scene holds it, with its AppMain; web requests go to the server; saves in a new folder.</summary>
    static AppMain Boot(GameServer server)
    {
        EngineLoop.Reset();
        WWW.ServerBase = server.BaseAddress;
        // The parent of the Json folder becomes the resource root, so the client loads the bundled
        // master data.
        Resources.Root = Path.GetDirectoryName(GameServerTests.JsonDir()); // the bundled master data
        // A new folder is made for every boot, so no save from an earlier test is loaded.
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gs-" + Guid.NewGuid().ToString("N"))).FullName;
        var go = new GameObject("core");
        // The object stays inactive while Core is added and filled, so Core's Awake runs only on
        // activation, after Blank.Fill has set its fields.
        go.SetActive(false);
        Blank.Fill(go.AddComponent<Core>(), Blank.Depth);
        go.SetActive(true);
        Core.I.App.api.BaseUrl = server.BaseAddress;
        return Core.I.App;
    }

    /// <summary>What the scene and the prefabs hold for a dialog to open: the UI camera that dialogs and the
    /// connecting indicator look up by name, and the canvas on the ok dialog and connecting prefabs.</summary>
    static void DialogUi(AppMain app)
    {
        new GameObject("UICamera").AddComponent<Camera>();
        // The dialog manager's okDialog field and AppMain's uiConnectingPrefab field are private,
        // so they are reached by reflection.
        var fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        var ok = Blank.Prefab("UI_DialogOk", typeof(UI_DialogOk));
        ok.AddComponent<Canvas>();
        typeof(App.System.DialogManager).GetField("okDialog", fields).SetValue(app.dialogManager, ok.GetComponent<UI_DialogOk>());
        ((GameObject)typeof(AppMain).GetField("uiConnectingPrefab", fields).GetValue(app)).AddComponent<Canvas>();
    }

    static void Until(Func<bool> done)
    {
        // Virtual frames advance only inside this loop, and the 20-second limit is real wall time.
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "no answer");
            // Each pass steps one 1/60 s frame and sleeps 1 ms, which gives the HTTP answer time
            // to arrive between frames.
            EngineLoop.Step(1f / 60f);
            Thread.Sleep(1);
        }
    }

    static void RegisterAndLogIn(AppMain app)
    {
        // -1 marks that no answer has come yet; the callback replaces it.
        var code = -1;
        app.api.Login(c => code = c);
        Until(() => code != -1);
        // On a fresh install the first login must fail as an unknown user, and only then does
        // UserRegist create the id used by the second login.
        Assert.Equal(AppMain.Api.ErrorCode.UserNotFoundError, code);

        var registered = false;
        app.api.UserRegist(() => registered = true);
        Until(() => registered);
        Assert.NotEmpty(app.user.id);

        code = -1;
        app.api.Login(c => code = c);
        Until(() => code != -1);
        Assert.Equal(AppMain.Api.ErrorCode.Success, code);
        Assert.NotEmpty(app.user.session);
    }

    [Fact]
    public void NewPlayerRegistersLogsInAndReadsAMasterTable()
    {
        using (var server = GameServer.Start(0))
        {
            var app = Boot(server);
            RegisterAndLogIn(app);
            Assert.Equal(1, app.userTemporary.startDashBonusId);

            // The toys table is cleared so the assertions can only pass if GetMasterData filled it
            // again from the server.
            app.master.toys = null;
            string json = null;
            app.api.GetMasterData("Toy", (ok, j) => json = j);
            Until(() => json != null);
            Assert.Equal("はじめてのおもちゃ", app.master.toys[95].name);
            Assert.Equal(951, app.master.toys[95].presentIdKuma);
        }
    }

    [Fact]
    public void StaleSessionEndsInTheSessionErrorDialog()
    {
        using (var server = GameServer.Start(0))
        {
            var app = Boot(server);
            RegisterAndLogIn(app);

            DialogUi(app);
            // The server does not know this session value, so the next call is refused.
            app.user.session = "stale";
            var answered = false;
            app.api.GetCoin(ok => answered = true);
            Until(() => app.dialogManager.GetTopDialog() is UI_DialogOk);
            // After the dialog shows, 30 more frames (half a second) run to confirm the GetCoin
            // callback still never fires.
            for (var i = 0; i < 30; i++) EngineLoop.Step(1f / 60f);

            Assert.False(answered);
            Assert.Equal("セッションが切れました。再度ログインをお願いします。", ((UI_DialogOk)app.dialogManager.GetTopDialog()).text);
        }
    }
}
