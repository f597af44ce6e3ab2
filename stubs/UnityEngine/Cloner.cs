// The stand-in engine's Instantiate: copies an object, its components' serialized fields and its
// children; references into the copied hierarchy are pointed at the copies, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        /// <summary>What a copy takes over: the serialized fields; for the engine's own types (this assembly)
        /// every field below Behaviour, since their state is kept in properties here.</summary>
        static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly == typeof(Object).Assembly ? !f.IsInitOnly && !f.IsLiteral : IsSerialized(f) && JsonUtility.FieldTypeOk(f.FieldType))
                        yield return f;
        }

        public static Object Clone(Object original, Transform parent)
        {
            if (original is Component comp)
            {
                var goCopy = (GameObject)Clone(comp.gameObject, parent);
                var index = comp.gameObject.components.IndexOf(comp);
                return goCopy.components[index];
            }
            // A null original lands in this branch and fails with a NullReferenceException at
            // GetType, where Unity's Instantiate throws an ArgumentException.
            if (!(original is GameObject go))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                foreach (var f in CopiedFields(original.GetType())) f.SetValue(copy, Remap(f.GetValue(original), null, 0));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(go, map);
            root.name = go.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    foreach (var f in CopiedFields(from.GetType()))
                        f.SetValue(pair.Value, Remap(f.GetValue(from), map, 0));
            var wasActive = root.activeSelf;
            root.transform.SetParentQuiet(parent);
            if (wasActive && root.activeInHierarchy) EngineLoop.Activate(root);
            return root;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActiveQuiet(false);
            map[source] = copy;
            var st = source.transform; var ct = copy.transform;
            if (st is RectTransform && !(ct is RectTransform))
            {
                copy.components.Clear();
                copy.Attach(new RectTransform());
                ct = copy.transform;
            }
            CopyTransform(st, ct);
            map[st] = ct;
            copy.tag = source.tag; copy.layer = source.layer; copy.blank = source.blank;
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledQuiet(b.enabled);
                map[c] = cc;
            }
            foreach (Transform child in st)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParentQuiet(ct);
            }
            copy.SetActiveQuiet(source.activeSelf);
            return copy;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.sizeDelta = rf.sizeDelta; rt.anchorMin = rf.anchorMin; rt.anchorMax = rf.anchorMax; rt.pivot = rf.pivot;
                rt.offsetMin = rf.offsetMin; rt.offsetMax = rf.offsetMax;
            }
        }

        /// <summary>A field's value for the copy: references into the copied hierarchy point at the copies;
        /// serializable plain objects, lists and arrays are copied deeply (to the serializer's depth).</summary>
        static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value is Object o) return map != null && map.TryGetValue(o, out var m) ? m : value;
            if (value == null || value is string || depth > 10) return value;
            var type = value.GetType();
            if (value is Array arr)
            {
                var copy = (Array)arr.Clone();
                for (var i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Remap(item, map, depth + 1));
                return copy;
            }
            if (type.IsPrimitive || type.IsEnum || !JsonUtility.FieldTypeOk(type) || type.IsValueType && type.Assembly == typeof(Object).Assembly) return value;
            var plain = JsonUtility.New(type);
            foreach (var f in JsonUtility.Fields(type)) f.SetValue(plain, Remap(f.GetValue(value), map, depth + 1));
            return plain;
        }
    }

    public sealed partial class GameObject
    {
        internal void SetActiveQuiet(bool value) { self = value; }
    }

    public partial class Behaviour
    {
        internal void SetEnabledQuiet(bool value) { isEnabled = value; }
    }
}
