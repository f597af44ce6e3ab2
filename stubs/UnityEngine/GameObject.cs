// Stand-in for the engine's GameObject: a node that holds components and a Transform,
// with activation that sends the components' OnEnable and OnDisable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        /// <summary>A prefab asset: kept out of the scene, gets no messages, found by no Find.</summary>
        internal bool asset;
        /// <summary>Made by Blank or SceneBuilder: stands for an unwritten scene or prefab object (see Blank).</summary>
        internal bool blank;
        /// <summary>The frame in which the object was made.</summary>
        internal readonly int frame = Time.frameCount;
        bool self = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            var t = (Transform)Activator.CreateInstance(components.Any(c => typeof(RectTransform).IsAssignableFrom(c)) ? typeof(RectTransform) : typeof(Transform));
            Attach(t);
            foreach (var c in components)
                if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return self; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get { return self && !destroyed && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public bool isStatic { get; set; }
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (self == value) return;
            var before = AllBehaviours().Where(b => b.isActiveAndEnabled).ToList();
            self = value;
            if (value) EngineLoop.Activate(this);
            else foreach (var b in before) EngineLoop.Disable(b);
        }

        internal IEnumerable<Behaviour> AllBehaviours()
        {
            foreach (var c in components) if (c is Behaviour b) yield return b;
            foreach (Transform child in transform) foreach (var b in child.gameObject.AllBehaviours()) yield return b;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) && !(transform is RectTransform) ? Blank.ToRect(this) : transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            if (type.Assembly != typeof(GameObject).Assembly) Blank.InitPlain(c);
            Attach(c);
            EngineLoop.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)) ?? Blank.Add(this, type);
        }
        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => !c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type));
        }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)(GetComponentsInChildren(typeof(T), includeInactive).FirstOrDefault() ?? (blank ? GetComponent(typeof(T)) : null)); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault() ?? (blank ? GetComponent(type) : null); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            Collect(this, type, includeInactive, found);
            return found.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents(type));
            foreach (Transform child in go.transform) Collect(child.gameObject, type, includeInactive, found);
        }

        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents(type));
            return found.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in components.ToArray()) EngineLoop.Send(c, methodName, value);
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in GetComponentsInChildren<Component>(true)) EngineLoop.Send(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                var root = all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.transform.parent == null && g.name == parts[0]);
                var t = root == null ? null : parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return all.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3;
        }
    }
}
