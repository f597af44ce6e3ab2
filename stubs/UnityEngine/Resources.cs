// Stand-in for the engine's Resources: text assets read from the folder src/Resources/ (a setting),
// and for art and prefabs that are not there, a blank object of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static string root;
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static readonly string[] textExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };

        /// <summary>The Resources folder; by default src/Resources found by walking up from the app's folder.</summary>
        public static string Root
        {
            get { return root ?? (root = FindRoot()); }
            set { root = value; loaded.Clear(); }
        }

        static string FindRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var src = Path.Combine(dir.FullName, "src");
                if (Directory.Exists(Path.Combine(src, "Resources")) || File.Exists(Path.Combine(src, "Assembly-CSharp.csproj")))
                    return Path.Combine(src, "Resources");
            }
            return Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = (path, systemTypeInstance);
            if (loaded.TryGetValue(key, out var cached) && cached) return cached;
            var file = textExtensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            Object asset;
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            else if (file != null || systemTypeInstance == typeof(TextAsset)) return null;
            else asset = Blank.Asset(systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance, Path.GetFileName(path));
            if (asset != null) loaded[key] = asset;
            return asset;
        }
    }

    /// <summary>
    /// Blank objects for what the scenes, prefabs and art held: a blank asset of a type, a prefab
    /// (a GameObject kept out of the scene), and the filling of a component's null serialized references.
    /// </summary>
    public static class Blank
    {
        /// <summary>How deep Fill goes into the components it creates.</summary>
        public static int Depth = 3;

        /// <summary>Base types whose serialized references are prefabs, not scene objects: the project's
        /// DialogManager.OpenDialog takes every UI_Dialog as a prefab and instantiates it.</summary>
        public static readonly HashSet<string> PrefabBases = new HashSet<string> { "UI_Dialog" };

        static bool IsPrefabReference(FieldInfo f)
        {
            var type = f.FieldType;
            if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type))) return false;
            if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            for (var t = type; t != null; t = t.BaseType) if (PrefabBases.Contains(t.Name)) return true;
            return false;
        }

        /// <summary>A blank asset: for GameObject or a component type, a prefab named after the asset whose root
        /// carries that component (or, for a GameObject, the project's component named like the asset, if any).</summary>
        public static Object Asset(Type type, string name)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var component = type == typeof(GameObject) ? ProjectTypes.Find(name) : type;
                if (component != null && (!typeof(Component).IsAssignableFrom(component) || component.IsAbstract)) component = null;
                var prefab = Prefab(name, component);
                return type == typeof(GameObject) ? prefab : component == null ? null : (Object)prefab.GetComponent(component);
            }
            if (type.IsAbstract) return null;
            try
            {
                var o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
                o.name = name;
                return o;
            }
            catch (MissingMethodException) { return null; }
        }

        /// <summary>A prefab: a GameObject (with the component, filled) that is not in the scene.</summary>
        public static GameObject Prefab(string name, Type component)
        {
            var go = new GameObject(name);
            go.SetActiveQuiet(false);
            if (component != null) Fill(go.AddComponent(component), Depth);
            MarkAsset(go);
            go.SetActiveQuiet(true);
            return go;
        }

        static void MarkAsset(GameObject go)
        {
            go.asset = true;
            GameObject.all.Remove(go);
            foreach (Transform child in go.transform) MarkAsset(child.gameObject);
        }

        /// <summary>Fills each null serialized reference of an engine-object type, as a scene or prefab would have:
        /// a component gets a new child GameObject carrying it (a field named "...Prefab" or of a PrefabBases type
        /// gets a prefab), a
        /// GameObject a new child, an asset a blank one. The created components are filled to depth - 1.</summary>
        public static void Fill(Component owner, int depth)
        {
            if (depth <= 0 || owner == null) return;
            foreach (var f in Cloner.SerializedFields(owner.GetType()))
            {
                var type = f.FieldType;
                if (f.GetValue(owner) != null || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract) continue;
                Object value;
                if (IsPrefabReference(f)) value = Asset(type, f.Name);
                else if (type == typeof(GameObject)) value = Child(owner, f.Name).gameObject;
                else if (typeof(Transform).IsAssignableFrom(type)) value = Child(owner, f.Name, type == typeof(RectTransform));
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    var c = Child(owner, f.Name).gameObject.AddComponent(type);
                    Fill(c, depth - 1);
                    value = c;
                }
                else value = Asset(type, f.Name);
                if (value != null) f.SetValue(owner, value);
            }
        }

        /// <summary>What the engine's serializer does to a new script: null serialized strings, lists, arrays
        /// and plain serializable objects become empty ones (references to engine objects stay null).</summary>
        internal static void InitPlain(object target, int depth = 0)
        {
            if (depth > 7) return;
            var fields = target is Component ? Cloner.SerializedFields(target.GetType()).Where(f => JsonUtility.FieldTypeOk(f.FieldType)) : JsonUtility.Fields(target.GetType());
            foreach (var f in fields)
            {
                var type = f.FieldType;
                if (type.IsValueType || typeof(Object).IsAssignableFrom(type)) continue;
                var value = f.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                    else value = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type) : JsonUtility.New(type);
                    f.SetValue(target, value);
                }
                if (!(value is string) && !(value is System.Collections.IList)) InitPlain(value, depth + 1);
            }
        }

        static Transform Child(Component owner, string name, bool rect = false)
        {
            var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParentQuiet(owner.transform);
            if (owner.gameObject.asset) MarkAsset(go);
            return go.transform;
        }
    }

    /// <summary>Finds the project's types by name, global or in any namespace.</summary>
    public static class ProjectTypes
    {
        static readonly Dictionary<string, Type> found = new Dictionary<string, Type>();
        static Type[] all;

        public static Type Find(string name)
        {
            if (found.TryGetValue(name, out var t)) return t;
            if (all == null)
            {
                try { System.Reflection.Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
                all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
                {
                    try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
                }).Where(x => !x.IsNested && !x.IsGenericTypeDefinition).ToArray();
            }
            t = all.Where(x => x.FullName == name || x.Name == name)
                   .OrderBy(x => x.FullName == name ? 0 : x.Assembly.GetName().Name == "Assembly-CSharp" ? 1 : 2).FirstOrDefault();
            return found[name] = t;
        }
    }
}
