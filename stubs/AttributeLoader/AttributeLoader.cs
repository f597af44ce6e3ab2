// Replacement for the attribute loader (namespace LSLibrary.AttributeLoader): fields marked with
// its attributes are filled by reflection, private ones too, from the children, the object itself,
// its parents, the scene (by type, path or tag) or Resources; T[], List<T> and
// Dictionary<string, T> (keyed by object name) fields get every match.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LSLibrary.AttributeLoader
{
    /// <summary>Base of the field attributes: each names the objects that its field is taken from.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class LoaderAttribute : Attribute
    {
        /// <summary>When set, a field left empty is reported as an error.</summary>
        internal bool must;
        /// <summary>The child path of ChildComponent(s), which a blank owner makes when missing (see Blank); "" for the owner's own.</summary>
        internal string childPath;
        internal abstract IEnumerable<Object> Find(MonoBehaviour owner, Type type, bool includeInactive, bool regex);
    }

    /// <summary>One child by path ("A/B", names relative to this object), or, with no path, the first descendant that has the type.</summary>
    public class ChildComponentAttribute : LoaderAttribute
    {
        readonly string path;
        public ChildComponentAttribute(string path = null, bool must = true) { this.path = path; childPath = path ?? ""; this.must = must; }
        public ChildComponentAttribute(bool must) : this(null, must) { }
        internal override IEnumerable<Object> Find(MonoBehaviour owner, Type type, bool includeInactive, bool regex)
        {
            return string.IsNullOrEmpty(path) ? AttributeLoader.Below(owner.transform, true, includeInactive) : AttributeLoader.Path(owner.transform, path, regex, false);
        }
    }

    /// <summary>The nearest below that have the type: each child that has it, else the nearest below that child (UI_PuzzleMove's
    /// pieces lie in the cells of its grid); with traverse, all descendants. Or those on a path whose first name may lie at
    /// any depth with traverse.</summary>
    public class ChildComponentsAttribute : LoaderAttribute
    {
        readonly string path;
        readonly bool traverse;
        public ChildComponentsAttribute(bool traverse = false) { this.traverse = traverse; }
        public ChildComponentsAttribute(string path, bool traverse = false) { this.path = childPath = path; this.traverse = traverse; }
        internal override IEnumerable<Object> Find(MonoBehaviour owner, Type type, bool includeInactive, bool regex)
        {
            if (!string.IsNullOrEmpty(path)) return AttributeLoader.Path(owner.transform, path, regex, traverse);
            return traverse ? AttributeLoader.Below(owner.transform, true, includeInactive) : AttributeLoader.Nearest(owner.transform, type, includeInactive);
        }
    }

    /// <summary>Makes the path of ChildComponent(s) a regular expression per name (each matched whole).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RegexFindAttribute : Attribute { }

    /// <summary>On the same GameObject.</summary>
    public class CurrentComponentAttribute : LoaderAttribute
    {
        public CurrentComponentAttribute() { childPath = ""; }
        internal override IEnumerable<Object> Find(MonoBehaviour owner, Type type, bool includeInactive, bool regex) { yield return owner.gameObject; }
    }

    public class CurrentComponentsAttribute : CurrentComponentAttribute { }

    /// <summary>The nearest parent (not the object itself) that has the type.</summary>
    public class ParentComponentAttribute : LoaderAttribute
    {
        public ParentComponentAttribute(bool must = true) { this.must = must; }
        internal override IEnumerable<Object> Find(MonoBehaviour owner, Type type, bool includeInactive, bool regex)
        {
            for (var t = owner.transform.parent; t != null; t = t.parent) yield return t.gameObject;
        }
    }

    /// <summary>In the scene: the object at a path from a root ("Root/Child"), or with no path any object of the type.</summary>
    public class TypeComponentAttribute : LoaderAttribute
    {
        readonly string path;
        public TypeComponentAttribute(string path = "") { this.path = path; }
        internal override IEnumerable<Object> Find(MonoBehaviour owner, Type type, bool includeInactive, bool regex)
        {
            var found = string.IsNullOrEmpty(path) ? Object.FindObjectOfType(type) : GameObject.Find(path);
            // A blank scene object (see Blank) holds the component asked of it.
            if (found is GameObject g && g.blank && typeof(Component).IsAssignableFrom(type)) found = g.GetComponent(type) ?? found;
            if (found != null) yield return found;
        }
    }

    /// <summary>In the scene: the objects with the tag.</summary>
    public class TagComponentAttribute : LoaderAttribute
    {
        readonly string tag;
        public TagComponentAttribute(string tag) { this.tag = tag; }
        internal override IEnumerable<Object> Find(MonoBehaviour owner, Type type, bool includeInactive, bool regex)
        {
            return GameObject.FindGameObjectsWithTag(tag);
        }
    }

    /// <summary>Loaded with Resources.Load from the path; a component field takes the component from the loaded prefab.</summary>
    public class ResourcesObjectAttribute : LoaderAttribute
    {
        readonly string path;
        public ResourcesObjectAttribute(string path) { this.path = path; must = true; }
        internal override IEnumerable<Object> Find(MonoBehaviour owner, Type type, bool includeInactive, bool regex)
        {
            var found = Resources.Load(path, type);
            if (found != null) yield return found;
        }
    }

    /// <summary>A MonoBehaviour whose marked fields are filled in its Awake.</summary>
    public class AttributeLoaderBaseBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { AttributeLoader.Load(this); }
    }

    public static class AttributeLoader
    {
        /// <summary>Fills every marked field of target; includeInactive false leaves inactive children out of searches by type (paths always find them).</summary>
        public static void Load(MonoBehaviour target, bool includeInactive = true)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = f.GetCustomAttribute<LoaderAttribute>(true);
                    if (a == null) continue;
                    var element = ElementType(f.FieldType);
                    var regex = f.IsDefined(typeof(RegexFindAttribute), true);
                    var found = a.Find(target, element ?? f.FieldType, includeInactive, regex).SelectMany(o => Take(o, element ?? f.FieldType));
                    if (element != null) { f.SetValue(target, Collection(f.FieldType, element, BlankItems(target, a, f, element, includeInactive, regex) ?? found.ToList())); continue; }
                    var value = found.FirstOrDefault();
                    if (value == null && target.gameObject.blank && !regex && a.childPath != null)
                    {
                        var child = a.childPath == "" ? target.transform : target.transform.Find(a.childPath);
                        value = f.FieldType == typeof(GameObject) ? child.gameObject : (object)child.GetComponent(f.FieldType);
                    }
                    if (value == null && a.must) Debug.LogError(target.GetType().Name + "." + f.Name + ": no " + f.FieldType.Name + " found for " + a.GetType().Name);
                    f.SetValue(target, value);
                }
        }

        /// <summary>What a blank owner (see Blank) holds for a ChildComponents collection that finds nothing: the
        /// children that its path names, each "[a-z]" class of a regular expression path spelled out ("rare[1-3]":
        /// rare1, rare2, rare3); with no path, one child named after the field. Otherwise null.</summary>
        static List<object> BlankItems(MonoBehaviour target, LoaderAttribute a, FieldInfo f, Type element, bool includeInactive, bool regex)
        {
            if (!target.gameObject.blank || !(a is ChildComponentsAttribute) || a.Find(target, element, includeInactive, regex).SelectMany(o => Take(o, element)).Any()) return null;
            var names = new List<string> { a.childPath ?? f.Name };
            for (Match m; regex && (m = Regex.Match(names[0], @"\[(.)-(.)\]")).Success;)
                names = names.SelectMany(n => Enumerable.Range(m.Groups[1].Value[0], m.Groups[2].Value[0] - m.Groups[1].Value[0] + 1)
                    .Select(c => n.Substring(0, m.Index) + (char)c + n.Substring(m.Index + m.Length))).ToList();
            return names.Select(n => target.transform.Find(n)).Select(c => element == typeof(GameObject) ? c.gameObject : (object)c.GetComponent(element)).Where(c => c != null).ToList();
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (!t.IsGenericType) return null;
            var d = t.GetGenericTypeDefinition();
            if (d == typeof(List<>)) return t.GetGenericArguments()[0];
            if (d == typeof(Dictionary<,>)) return t.GetGenericArguments()[1];
            return null;
        }

        static IEnumerable<object> Take(Object o, Type type)
        {
            if (o is GameObject go) return type == typeof(GameObject) ? new object[] { go } : go.GetComponents(type);
            if (o is Component c) return Take(c.gameObject, type);
            return type.IsInstanceOfType(o) ? new object[] { o } : new object[0];
        }

        static object Collection(Type type, Type element, List<object> items)
        {
            if (type.IsArray)
            {
                var array = Array.CreateInstance(element, items.Count);
                for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var collection = Activator.CreateInstance(type);
            foreach (var item in items)
                if (collection is IDictionary d) d[(item as Component)?.gameObject.name ?? ((Object)item).name] = item;
                else ((IList)collection).Add(item);
            return collection;
        }

        /// <summary>The children of t (all descendants when deep), in hierarchy order.</summary>
        internal static IEnumerable<Object> Below(Transform t, bool deep, bool includeInactive)
        {
            foreach (Transform c in t)
            {
                if (!includeInactive && !c.gameObject.activeInHierarchy) continue;
                yield return c.gameObject;
                if (deep) foreach (var d in Below(c, true, includeInactive)) yield return d;
            }
        }

        /// <summary>The nearest objects below t that have the type (a GameObject for each child).</summary>
        internal static IEnumerable<Object> Nearest(Transform t, Type type, bool includeInactive)
        {
            foreach (Transform c in t)
            {
                if (!includeInactive && !c.gameObject.activeInHierarchy) continue;
                if (type == typeof(GameObject) || c.gameObject.GetComponents(type).Length > 0) yield return c.gameObject;
                else foreach (var d in Nearest(c, type, includeInactive)) yield return d;
            }
        }

        /// <summary>The objects on a "/" path below root; with deep the first name may match at any depth.</summary>
        internal static IEnumerable<Object> Path(Transform root, string path, bool regex, bool deep)
        {
            IEnumerable<Transform> found = new[] { root };
            var first = deep;
            foreach (var name in path.Split('/'))
            {
                var anyDepth = first;
                first = false;
                found = found.SelectMany(t => Below(t, anyDepth, true).Cast<GameObject>().Select(g => g.transform))
                    .Where(c => regex ? Regex.IsMatch(c.gameObject.name, "^(?:" + name + ")$") : c.gameObject.name == name).ToList();
            }
            return found.Select(t => t.gameObject);
        }
    }
}
