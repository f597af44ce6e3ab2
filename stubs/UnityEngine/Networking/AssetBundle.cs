// Stand-in for the engine's asset bundles. A bundle is the JSON text that the game-server stand-in
// sends: the manifest bundle is {"AssetBundleManifest": {"bundle name": "hash", ...}}; any other
// bundle may list its assets, {"assets": ["name", ...]}, or be blank (any other body), in which
// case it holds a blank asset (see Blank.Asset) under every name asked for; a blank manifest
// taken from a blank bundle lists every bundle name asked for (with a hash made from the name).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        AssetBundleManifest manifest;
        HashSet<string> assets;
        readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        internal static AssetBundle FromBytes(byte[] bytes, string url)
        {
            var b = new AssetBundle { name = Path.GetFileName(new Uri(url).AbsolutePath) };
            try
            {
                using (var doc = JsonDocument.Parse(Encoding.UTF8.GetString(bytes ?? new byte[0])))
                {
                    var root = doc.RootElement;
                    if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("AssetBundleManifest", out var m) && m.ValueKind == JsonValueKind.Object)
                        b.manifest = new AssetBundleManifest(m.EnumerateObject().ToDictionary(p => p.Name, p => Hash128.Parse(p.Value.GetString())));
                    else if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("assets", out var a) && a.ValueKind == JsonValueKind.Array)
                        b.assets = new HashSet<string>(a.EnumerateArray().Select(x => Key(x.GetString())));
                }
            }
            catch (JsonException) { }
            return b;
        }

        static string Key(string assetName) { return Path.GetFileNameWithoutExtension(assetName ?? "").ToLowerInvariant(); }

        public string[] GetAllAssetNames()
        {
            if (manifest != null) return new[] { "assetbundlemanifest" };
            return assets?.ToArray() ?? new[] { name };
        }

        Object LoadAsset(string name, Type type)
        {
            if (destroyed) return null;
            if (manifest != null) return type.IsAssignableFrom(typeof(AssetBundleManifest)) ? manifest : null;
            if (assets != null && !assets.Contains(Key(name))) return null;
            if (loaded.TryGetValue((Key(name), type), out var o) && o) return o;
            return loaded[(Key(name), type)] = Blank.Asset(type, Path.GetFileNameWithoutExtension(name));
        }
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            var a = LoadAsset(name, typeof(T)) as T;
            return a == null ? new T[0] : new[] { a };
        }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            // The request is completed before it is returned, so the asset is ready at once,
            // whereas Unity loads it in the background and completes the request on a later frame.
            var r = new AssetBundleRequest { asset = LoadAsset(name, typeof(T)) };
            r.Complete();
            return r;
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in loaded.Values) if (o) DestroyImmediate(o);
            loaded.Clear();
            destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, Hash128> hashes;
        AssetBundleManifest() { }
        internal AssetBundleManifest(Dictionary<string, Hash128> hashes) { this.hashes = hashes; name = "AssetBundleManifest"; }
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            if (hashes == null) return Hash128.Parse(assetBundleName);
            return hashes.TryGetValue(assetBundleName, out var h) ? h : default(Hash128);
        }
        public string[] GetAllAssetBundles() { return hashes?.Keys.ToArray() ?? new string[0]; }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong hi, lo;
        public Hash128(ulong hi, ulong lo) { this.hi = hi; this.lo = lo; }
        public bool isValid { get { return hi != 0 || lo != 0; } }
        /// <summary>Reads up to 32 hex digits; other text is hashed.</summary>
        public static Hash128 Parse(string text)
        {
            text = text ?? "";
            if (text.Length > 0 && text.Length <= 32 && text.All(Uri.IsHexDigit))
            {
                var s = text.PadLeft(32, '0');
                return new Hash128(ulong.Parse(s.Substring(0, 16), NumberStyles.HexNumber), ulong.Parse(s.Substring(16), NumberStyles.HexNumber));
            }
            var d = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text));
            return new Hash128(BitConverter.ToUInt64(d, 0), BitConverter.ToUInt64(d, 8));
        }
        public override string ToString() { return hi.ToString("x16") + lo.ToString("x16"); }
        public bool Equals(Hash128 o) { return hi == o.hi && lo == o.lo; }
        public override bool Equals(object o) { return o is Hash128 h && Equals(h); }
        public override int GetHashCode() { return (hi ^ lo).GetHashCode(); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }
}
