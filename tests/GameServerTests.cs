using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using App.Entity;
using Cymemex.Framework;
using Xunit;

public class GameServerTests
{
    static string JsonDir()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources", "Json"))) return Path.Combine(dir.FullName, "src", "Resources", "Json");
        throw new DirectoryNotFoundException("src/Resources/Json");
    }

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
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = "Floor", ["id"] = "", ["session"] = "" });
            var text = http.PostAsync(server.BaseAddress + "app/master.php", form).Result.Content.ReadAsStringAsync().Result;
            var result = (Dictionary<string, object>)MiniJSON.Json.Deserialize(text);

            Assert.Equal("0", result["code"].ToString());
            var data = Encoding.UTF8.GetString(new Crypt().Decrypt(Convert.FromBase64String(result["data"] as string)));
            var floors = Table<Floor>.InitWithJsonText<Floor>(data);
            var bundled = Table<Floor>.InitWithJsonText<Floor>(Bundled("Floor"));
            Assert.Equal(bundled.Select(f => (f.id, f.name, f.price)), floors.Select(f => (f.id, f.name, f.price)));
        }
    }
}
