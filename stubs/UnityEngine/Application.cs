// Stand-in for the engine's Application: data folders from a setting, the app's identity,
// reachability, and Quit/OpenURL recorded for the player to read.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath, cachePath;

        /// <summary>Folder of saved data (PlayerPrefs, the game's files); a fresh temp folder unless set.</summary>
        public static string persistentDataPath
        {
            get { return dataPath ?? (dataPath = Fresh("data")); }
            set { dataPath = value; if (value != null) Directory.CreateDirectory(value); }
        }
        /// <summary>Folder of cached files; a fresh temp folder unless set.</summary>
        public static string temporaryCachePath
        {
            get { return cachePath ?? (cachePath = Fresh("cache")); }
            set { cachePath = value; if (value != null) Directory.CreateDirectory(value); }
        }
        static string Fresh(string kind)
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-" + kind + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string identifier { get; set; } = "com.example.game";
        public static string version { get; set; } = "1.0";
        /// <summary>Settable so a run can play an offline device.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }

        /// <summary>Set by Quit; the player stops when it sees it.</summary>
        public static bool QuitRequested { get; set; }
        public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }

        /// <summary>The last address given to OpenURL (nothing is opened).</summary>
        public static string LastOpenedURL { get; private set; }
        public static void OpenURL(string url) { LastOpenedURL = url; Debug.Log("Application.OpenURL " + url); }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
}
