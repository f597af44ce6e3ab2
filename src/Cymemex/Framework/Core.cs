using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cymemex.Framework
{
    /// <summary>
    /// The framework's root object. SplashController switches it on; it then stays across scene
    /// loads, hands out the shared systems (the app, file, sound, transition, asset bundles) and
    /// runs every scene change: the app's end and pre-start hooks behind a closed transition,
    /// the load, the app's start hook, then the transition opens again.
    /// </summary>
    public class Core : SingletonMonoBehaviour<Core>
    {
        /// <summary>Set by AppMain in its Awake.</summary>
        public AppMain App { get; set; }
        /// <summary>Made at once: AppMain reads the saved user in its Awake, which may run first.</summary>
        public File file { get; private set; } = new File();
        public BgmManager Bgm { get; private set; }
        public SeManager Se { get; private set; }
        public TransitionBase Transition { get; private set; }
        public AssetBundleManagerEx assetBundleManager { get; private set; }

        /// <summary>The scene shown now; during a change it stays the old one until the new one is loaded.</summary>
        public string CurrentSceneName { get; private set; }

        /// <summary>False while a scene change runs; ChangeScene is ignored then.</summary>
        public bool CanChangeScene { get { return changing == null; } }

        /// <summary>The app object under this one, wired in the scene; made when missing.</summary>
        [SerializeField] private AppMain app;

        Coroutine changing;

        void Awake()
        {
            if (!checkInstance()) return;
            DontDestroyOnLoad(gameObject);
            CurrentSceneName = SceneManager.GetActiveScene().name;
            Transition = Part<TransitionBase>("Transition");
            assetBundleManager = Part<AssetBundleManagerEx>("AssetBundle");
            Bgm = Part<BgmManager>("Bgm", typeof(AudioSource));
            Se = Part<SeManager>("Se", typeof(AudioSource));
            // AppMain registers itself as App in its Awake, which runs here if it is not awake yet.
            if (app == null) app = Part<AppMain>("AppMain");
            app.gameObject.SetActive(true);
        }

        /// <summary>The system of type T under this object, or a new child with it.</summary>
        T Part<T>(string childName, params System.Type[] with) where T : Component
        {
            var found = GetComponentInChildren<T>(true);
            if (found != null) return found;
            var child = new GameObject(childName, with);
            child.transform.SetParent(transform, false);
            return child.AddComponent<T>();
        }

        public void ChangeScene(string sceneName)
        {
            if (!CanChangeScene)
            {
                Debug.LogWarning("Core.ChangeScene " + sceneName + " ignored: a scene change is running");
                return;
            }
            changing = StartCoroutine(Change(sceneName, true));
        }

        /// <summary>
        /// Drops a scene change that is running and goes to sceneName. With immediate, the scene
        /// is loaded at once without the app's hooks (no save, no loading screen).
        /// </summary>
        public void ResetScene(string sceneName, bool immediate)
        {
            if (changing != null) StopCoroutine(changing);
            changing = StartCoroutine(Change(sceneName, !immediate));
        }

        IEnumerator Change(string sceneName, bool hooks)
        {
            if (hooks)
            {
                yield return Transition.transitionClose(0.2f);
                if (App != null)
                {
                    App.OnBeforeSceneEnd(sceneName);
                    yield return App.OnPreSceneStart(sceneName);
                }
            }
            yield return SceneManager.LoadSceneAsync(sceneName);
            CurrentSceneName = sceneName;
            if (App != null) yield return App.OnSceneStart(sceneName);
            changing = null;
            yield return Transition.transitionOpen(0.2f);
        }
    }
}
