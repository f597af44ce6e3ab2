// Stands in for the game's server: the master tables it serves and reads, taken from the same
// files the client ships in src/Resources/Json (JSON arrays of row arrays).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Cymemex.Framework;

public sealed partial class GameServer
{
    readonly Dictionary<string, string> masterText = new Dictionary<string, string>();
    readonly Dictionary<string, List<Row>> masterRows = new Dictionary<string, List<Row>>();

    /// <summary>One master row; cells read by column index as the entity's initWithList reads them.</summary>
    sealed class Row
    {
        readonly List<object> cells;
        public Row(List<object> cells) { this.cells = cells; }
        public int Count => cells.Count;
        public string S(int i) => i < cells.Count ? Convert.ToString(cells[i], CultureInfo.InvariantCulture) ?? "" : "";
        public int I(int i) => int.TryParse(S(i), out var v) ? v : 0;
        public int Id => I(0);
        /// <summary>Open at t when both dates parse and bracket t (the client's CommonExpireCheck rule).</summary>
        public bool Open(int openCol, int endCol, DateTime t) => Within(S(openCol), S(endCol), t);
    }

    static bool Within(string open, string end, DateTime t) =>
        DateTime.TryParse(open, out var o) && o <= t && DateTime.TryParse(end, out var e) && t <= e;

    void LoadMaster()
    {
        foreach (var file in Directory.GetFiles(JsonDirectory, "*.json"))
        {
            var name = Path.GetFileNameWithoutExtension(file);
            var text = System.IO.File.ReadAllText(file, Encoding.UTF8);
            masterText[name] = text;
            if (Parse(text) is List<object> rows)
                masterRows[name] = rows.OfType<List<object>>().Select(r => new Row(r)).ToList();
        }
    }

    /// <summary>The asset bundle manifest: the bundles AssetBundleController asks for, one per floor and toy theme.</summary>
    Dictionary<string, object> Manifest()
    {
        var names = new[] { "common", "floors/menu", "gacha", "gallery", "interior", "minigame", "puzzle", "sound" }
            .Concat(Rows("Floor").Select(r => "floors/" + r.Id)).Concat(Rows("Toy").Select(r => "theme/" + r.I(1))).Distinct();
        return new Dictionary<string, object> { ["AssetBundleManifest"] = names.ToDictionary(n => n, n => (object)"00000000000000000000000000000001") };
    }

    List<Row> Rows(string table) => masterRows.TryGetValue(table, out var rows) ? rows : new List<Row>();

    Row Find(string table, int id) => Rows(table).FirstOrDefault(r => r.Id == id);

    /// <summary>master.php's data: the table's text encrypted and base64-encoded, as Api.GetMasterData decodes it.</summary>
    string EncryptedTable(string name)
    {
        if (name == "review" || !masterText.TryGetValue(name ?? "", out var text)) return null;
        return Convert.ToBase64String(new Crypt().Encrypt(Encoding.UTF8.GetBytes(text)));
    }
}
