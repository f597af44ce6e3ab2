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

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                    EngineLoop.DestroyNow(go);
            var scene = new Scene { name = sceneName };
            if (mode == LoadSceneMode.Single) { active = scene; Time.LevelLoaded(); }
            var before = new HashSet<GameObject>(GameObject.all);
            Builder(sceneName);
            roots[sceneName] = GameObject.all.Where(g => !before.Contains(g) && g.transform.parent == null).ToList();
            foreach (var c in GameObject.all.ToArray().SelectMany(g => g.components.ToArray()))
                if (c is Behaviour b && b.isActiveAndEnabled) EngineLoop.Send(b, "OnLevelWasLoaded", active.buildIndex);
            sceneLoaded?.Invoke(scene, mode);
        }

        static readonly Dictionary<string, List<GameObject>> roots = new Dictionary<string, List<GameObject>>();

        /// <summary>Destroys the root objects that loading the scene built.</summary>
        public static bool UnloadScene(string sceneName)
        {
            if (!roots.TryGetValue(sceneName, out var list)) return false;
            foreach (var go in list) if (go != null) EngineLoop.DestroyNow(go);
            return roots.Remove(sceneName);
        }
    }
}
