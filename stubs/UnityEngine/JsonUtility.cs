// Stand-in for the engine's JsonUtility, with the engine's field rules: public and [SerializeField]
// fields of [Serializable] types (and of the top-level object), nested types, lists and arrays,
// enums as numbers; no properties, dictionaries, [NonSerialized] or readonly fields; keys missing
// from the text leave fields as they are; ISerializationCallbackReceiver is called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            var obj = New(type);
            return ReadInto(Parse(json), obj, 0);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite.GetType().IsValueType) throw new ArgumentException("Cannot overwrite a value type.");
            ReadInto(Parse(json), objectToOverwrite, 0);
        }

        static JsonElement Parse(string json)
        {
            try
            {
                using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                    return doc.RootElement.Clone();
                }
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- which fields and types the engine serializes ----

        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour)
                     && t != typeof(ScriptableObject) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                var fields = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                                && FieldTypeOk(f.FieldType))
                    .ToArray();
                return fieldCache[type] = fields;
            }
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        internal static bool FieldTypeOk(Type t)
        {
            var e = ElementType(t);
            return e != null ? ElementType(e) == null && ValueTypeOk(e) : ValueTypeOk(t);
        }

        static bool IsPlain(Type t) { return t.IsPrimitive || t == typeof(string) || t.IsEnum; }
        static bool IsEngineStruct(Type t) { return t.IsValueType && t.Namespace == "UnityEngine" && t.Assembly == typeof(Object).Assembly; }
        static bool IsCustom(Type t)
        {
            return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                   && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && ElementType(t) == null;
        }
        static bool ValueTypeOk(Type t)
        {
            if (t == typeof(IntPtr) || t == typeof(UIntPtr)) return false;
            return IsPlain(t) || typeof(Object).IsAssignableFrom(t) || IsEngineStruct(t) || IsCustom(t);
        }

        // ---- writing ----

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            if (obj is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            sb.Append('{');
            var first = true;
            foreach (var f in Fields(obj.GetType()))
            {
                if (depth >= MaxDepth && !IsPlain(f.FieldType)) continue;
                if (!first) sb.Append(',');
                first = false;
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
            }
            if (!first) NewLine(sb, pretty, depth);
            sb.Append('}');
        }

        static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty) sb.Append('\n').Append(' ', depth * 4);
        }

        static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
        {
            var element = ElementType(type);
            if (element != null)
            {
                sb.Append('[');
                var i = 0;
                if (value is IList list)
                    foreach (var item in list)
                    {
                        if (i++ > 0) sb.Append(',');
                        NewLine(sb, pretty, depth + 1);
                        WriteValue(sb, item, element, pretty, depth + 1);
                    }
                if (i > 0) NewLine(sb, pretty, depth);
                sb.Append(']');
            }
            else if (type == typeof(string)) WriteString(sb, (string)value ?? "");
            else if (type == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (type == typeof(float)) sb.Append(Number(((float)value).ToString("R", CultureInfo.InvariantCulture)));
            else if (type == typeof(double)) sb.Append(Number(((double)value).ToString("R", CultureInfo.InvariantCulture)));
            else if (type == typeof(char)) sb.Append((int)(char)value);
            else if (type.IsEnum) sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (type.IsPrimitive) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(type)) sb.Append("{\"instanceID\":").Append(value is Object o && o ? o.GetInstanceID() : 0).Append('}');
            else WriteObject(sb, value ?? New(type), pretty, depth);
        }

        static string Number(string s)
        {
            if (s == "NaN" || s.Contains("Infinity")) return "0.0";
            return s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s;
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading ----

        static object ReadInto(JsonElement e, object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out var v)) continue;
                if (depth >= MaxDepth && !IsPlain(f.FieldType)) continue;
                f.SetValue(target, Read(v, f.FieldType, f.GetValue(target), depth + 1));
            }
            if (target is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
            return target;
        }

        static object Read(JsonElement e, Type type, object existing, int depth)
        {
            var element = ElementType(type);
            if (element != null)
            {
                if (e.ValueKind != JsonValueKind.Array) return existing;
                var items = e.EnumerateArray().Select(x => Read(x, element, null, depth + 1)).ToList();
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(element, items.Count);
                    for (var i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (type == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? "" : e.GetRawText();
            if (IsPlain(type)) return ReadPlain(e, type, existing);
            if (typeof(Object).IsAssignableFrom(type)) return existing;
            if (e.ValueKind != JsonValueKind.Object) return existing ?? New(type);
            return ReadInto(e, existing ?? New(type), depth);
        }

        static object ReadPlain(JsonElement e, Type type, object existing)
        {
            string text;
            switch (e.ValueKind)
            {
                case JsonValueKind.True: text = "1"; break;
                case JsonValueKind.False: text = "0"; break;
                case JsonValueKind.Number: text = e.GetRawText(); break;
                case JsonValueKind.String: text = e.GetString(); break;
                default: return existing ?? Activator.CreateInstance(type);
            }
            if (type == typeof(bool))
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var b) && b != 0);
            if (type.IsEnum)
                return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? Enum.ToObject(type, n) : Enum.Parse(type, text, true);
            if (type == typeof(char)) return (char)int.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(float) || type == typeof(double))
                return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            return Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
        }
    }
}
