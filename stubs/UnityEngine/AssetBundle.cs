// Stand-in for the engine's asset bundles, Caching and Hash128. A bundle's data here is UTF-8 text,
// one entry a line (what the game-server stand-in sends):
//   an ordinary bundle lists its asset names; an asset asked of it, named or not, is a blank object
//   of the asked type (nothing is drawn or played, so a blank sprite or clip does);
//   a manifest bundle starts with the line "AssetBundleManifest", then one line per bundle,
//   "name" or "name hash" (32 hex digits); the manifest lists those bundles and no others.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed partial class AssetBundle : Object
    {
        readonly string[] lines;
        AssetBundle(string[] lines) { this.lines = lines; }
        bool IsManifest { get { return lines.Length > 0 && lines[0] == "AssetBundleManifest"; } }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var text = binary == null ? "" : Encoding.UTF8.GetString(binary);
            return new AssetBundle(text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray());
        }

        public string[] GetAllAssetNames()
        {
            return IsManifest ? new[] { "assetbundlemanifest" } : lines.Select(l => l.Split(' ')[0].ToLowerInvariant()).ToArray();
        }

        public Object LoadAsset(string name, Type type)
        {
            if (type == typeof(AssetBundleManifest) || (IsManifest && type.IsAssignableFrom(typeof(AssetBundleManifest))))
                return IsManifest ? new AssetBundleManifest(lines.Skip(1)) { name = "AssetBundleManifest" } : null;
            var o = type == typeof(GameObject) ? new GameObject(name)
                : typeof(Component).IsAssignableFrom(type) ? new GameObject(name).AddComponent(type)
                : (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(TextAsset) : type, true);
            o.name = name;
            return o;
        }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { var a = LoadAsset<T>(name); return a == null ? new T[0] : new[] { a }; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var req = new AssetBundleRequest { asset = LoadAsset(name, type) };
            req.Complete();
            return req;
        }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public partial class AssetBundleManifest : Object
    {
        readonly Dictionary<string, Hash128> bundles = new Dictionary<string, Hash128>();
        internal AssetBundleManifest(IEnumerable<string> entries)
        {
            foreach (var e in entries)
            {
                var parts = e.Split(' ');
                bundles[parts[0]] = parts.Length > 1 ? Hash128.Parse(parts[1]) : Hash128.Compute(parts[0]);
            }
        }
        public string[] GetAllAssetBundles() { return bundles.Keys.ToArray(); }
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Hash128 h;
            return assetBundleName != null && bundles.TryGetValue(assetBundleName, out h) ? h : default(Hash128);
        }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong hi, lo;
        Hash128(ulong hi, ulong lo) { this.hi = hi; this.lo = lo; }
        public bool isValid { get { return hi != 0 || lo != 0; } }
        public static Hash128 Parse(string hashString)
        {
            var s = (hashString ?? "").PadRight(32, '0');
            try { return new Hash128(Convert.ToUInt64(s.Substring(0, 16), 16), Convert.ToUInt64(s.Substring(16, 16), 16)); }
            catch (FormatException) { return default(Hash128); }
        }
        public static Hash128 Compute(string data)
        {
            var d = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(data ?? ""));
            return new Hash128(BitConverter.ToUInt64(d, 0), BitConverter.ToUInt64(d, 8));
        }
        public override string ToString() { return hi.ToString("x16") + lo.ToString("x16"); }
        public bool Equals(Hash128 o) { return hi == o.hi && lo == o.lo; }
        public override bool Equals(object o) { return o is Hash128 h && Equals(h); }
        public override int GetHashCode() { return (hi ^ lo).GetHashCode(); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        /// <summary>Bundles are not kept between runs here, so there is nothing to clean.</summary>
        public static bool CleanCache() { return true; }
    }
}
