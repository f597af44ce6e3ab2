// Stand-in for the engine's PlayerPrefs: typed key/value pairs kept in a file in
// Application.persistentDataPath (written on Save and when the program ends), reread when that folder changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Store S
        {
            get
            {
                var path = FilePath;
                if (store != null && loadedFrom == path) return store;
                if (loadedFrom == null) AppDomain.CurrentDomain.ProcessExit += (o, e) => { try { if (store != null) Save(); } catch (IOException) { } };
                loadedFrom = path;
                store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                return store;
            }
        }

        static void Clear(string key) { S.Ints.Remove(key); S.Floats.Remove(key); S.Strings.Remove(key); }

        public static void SetInt(string key, int value) { Clear(key); S.Ints[key] = value; }
        public static void SetFloat(string key, float value) { Clear(key); S.Floats[key] = value; }
        public static void SetString(string key, string value) { Clear(key); S.Strings[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return S.Ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return S.Floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return S.Strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static bool HasKey(string key) { return S.Ints.ContainsKey(key) || S.Floats.ContainsKey(key) || S.Strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Clear(key); }
        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(S)); }
    }
}
