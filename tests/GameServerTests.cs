using System;
using System.Collections;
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

    /// <summary>Rows of a master table read as the client reads them: MiniJSON, then the entity's initWithList.</summary>
    static List<T> Load<T>(string text) where T : EntityBase, new() =>
        ((IList)MiniJSON.Json.Deserialize(text)).Cast<IList>().Select(row => { var e = new T(); e.initWithList(row); return e; }).ToList();

    static string Bundled(string table) => System.IO.File.ReadAllText(Path.Combine(JsonDir(), table + ".json"));

    [Fact]
    public void BundledMasterTablesLoadThroughTheirEntities()
    {
        var gachas = Load<Gacha>(Bundled("Gacha"));
        var items = Load<GachaItem>(Bundled("GachaItem"));
        var floors = Load<Floor>(Bundled("Floor"));
        var missions = Load<DailyMission>(Bundled("DailyMission"));

        Assert.NotEmpty(gachas);
        Assert.All(items, i => Assert.Contains(gachas, g => g.id == i.gachaId));
        Assert.Equal(floors.Count, floors.Select(f => f.id).Distinct().Count());
        Assert.Contains(floors, f => f.price == 0);
        Assert.All(missions, m => Assert.False(string.IsNullOrEmpty(m.desc)));
        Assert.All(Load<GiftUrl>(Bundled("GiftUrl")), g => Assert.StartsWith("campaign_", g.key));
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
            var floors = Load<Floor>(data);
            Assert.Equal(Load<Floor>(Bundled("Floor")).Select(f => (f.id, f.name, f.price)), floors.Select(f => (f.id, f.name, f.price)));
        }
    }
}
