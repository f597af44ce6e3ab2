// Stand-in for the engine's SceneManagement: scenes are not written; loading a scene destroys
// what is not kept with DontDestroyOnLoad and builds the scene's root from its controller.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return name != null; } }
        public bool IsValid() { return name != null; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static partial class SceneManager
    {
        static Scene active = new Scene { name = "Boot" };
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.EndOfFrame.Enqueue(() => Load(sceneName, mode));
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineLoop.EndOfFrame.Enqueue(() => { Load(sceneName, mode); op.Complete(); });
            return op;
        }

        /// <summary>Builds a scene's objects (SceneBuilder.Build unless replaced).</summary>
        public static Action<string> Builder = SceneBuilder.Build;

        internal static void Reset() { active = new Scene { name = "Boot" }; additive.Clear(); }

        /// <summary>The root objects of the scenes loaded additively, by scene name.</summary>
        static readonly Dictionary<string, List<GameObject>> additive = new Dictionary<string, List<GameObject>>();

        static void Load(string sceneName, LoadSceneMode mode)
        {
            // buildIndex is never set, so it is 0 for every scene here and each OnLevelWasLoaded
            // gets 0, unlike Unity, where it is the scene's index in the build settings.
            var scene = new Scene { name = sceneName };
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                    EngineLoop.DestroyNow(go);
                additive.Clear();
                active = scene;
                Time.LevelLoaded();
            }
            var before = new HashSet<GameObject>(GameObject.all);
            Builder(sceneName);
            if (mode == LoadSceneMode.Additive)
                additive[sceneName] = GameObject.all.Where(g => g.transform.parent == null && !before.Contains(g)).ToList();
            foreach (var c in GameObject.all.ToArray().SelectMany(g => g.components.ToArray()))
                if (c is Behaviour b && b.isActiveAndEnabled) EngineLoop.Send(b, "OnLevelWasLoaded", scene.buildIndex);
            sceneLoaded?.Invoke(scene, mode);
        }

        /// <summary>Destroys the root objects of a scene loaded additively (those not kept with DontDestroyOnLoad).</summary>
        public static bool UnloadScene(string sceneName)
        {
            if (!additive.TryGetValue(sceneName, out var roots)) return false;
            additive.Remove(sceneName);
            foreach (var go in roots) if (go != null && !go.dontDestroyOnLoad) EngineLoop.DestroyNow(go);
            return true;
        }
    }
}
