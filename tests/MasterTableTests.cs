/*
 * Loads the bundled Gift list from Resources into Table<Gift>. It checks that lookups go by id,
 * that a missing id is logged and throws, and that a JsonUtility round trip rebuilds the id
 * lookup.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Entity;
using UnityEngine;
using Xunit;

// A master table as the game reads it: the bundled JSON list from Resources into Table<T>, looked
// up by id, then saved with JsonUtility and read back through InitWithJsonObject.
[Collection("Engine")]
public class MasterTableTests
{
    /// <summary>
    /// Resets EngineLoop and points Resources.Root at Data/Resources under the test binaries so
    /// that Json/Gift resolves; the finally restores the old root even when parsing throws.
    /// </summary>
    static Table<Gift> LoadBundled()
    {
        EngineLoop.Reset();
        var bundled = Resources.Root;
        Resources.Root = Path.Combine(System.AppContext.BaseDirectory, "Data", "Resources");
        try { return Table<Gift>.InitWithJsonList<Gift>(Resources.Load("Json/Gift") as TextAsset); }
        finally { Resources.Root = bundled; }
    }

    [Fact]
    public void BundledListIsLookedUpByIdNotByPosition()
    {
        var gifts = LoadBundled();
        Assert.Equal(3, gifts.Count);
        Assert.Equal("Event \"bonus\"", gifts[8].msg);
        Assert.Equal(50, gifts[12].num);
        // The list holds ids 3, 8 and 12, so id 8 sits at position 1, while Exists(1) is false
        // because no gift has id 1.
        Assert.Same(gifts.GetByIndex(1), gifts[8]);
        Assert.False(gifts.Exists(1));
    }

    [Fact]
    public void MissingIdIsLoggedAndThrows()
    {
        var gifts = LoadBundled();
        var errors = new List<string>();
        var sink = Debug.Sink;
        Debug.Sink = (type, line) => { if (type == LogType.Error) errors.Add(line); };
        try { Assert.Throws<KeyNotFoundException>(() => gifts[99]); }
        finally { Debug.Sink = sink; }
        Assert.Contains(errors, e => e.Contains("99") && e.Contains("Key not found"));
    }

    [Fact]
    public void SavedCopyReadsBackWithItsIdIndex()
    {
        var json = JsonUtility.ToJson(LoadBundled(), true);
        // idIndex is not serialized, so InitWithJsonObject must rebuild it for copy[8] and copy[3]
        // to resolve.
        Assert.DoesNotContain("idIndex", json);
        var copy = Table<Gift>.InitWithJsonObject<Gift>(json);
        Assert.Equal(new[] { 3, 8, 12 }, copy.Select(g => g.id));
        Assert.Equal("Event \"bonus\"", copy[8].msg);
        Assert.Equal(10, copy[3].itemId);
        Assert.Null(Table<Gift>.InitWithJsonObject<Gift>(""));
    }
}
