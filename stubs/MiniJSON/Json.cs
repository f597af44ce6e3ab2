// Replacement for MiniJSON: Deserialize gives Dictionary<string, object>, List<object>, string,
// long, double, bool or null; Serialize writes them back. Parsing is handed to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            // Like MiniJSON, what follows the value is not read: text decrypted into a fixed buffer
            // (Crypt.Decrypt) ends in zero bytes.
            json = json.TrimEnd('\0');
            try
            {
                // Any text left after the value, other than the trimmed zero bytes, makes
                // JsonDocument.Parse throw, so this stub gives null, unlike MiniJSON, which reads
                // one value and ignores what follows.
                using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().Aggregate(new Dictionary<string, object>(), (d, p) => { d[p.Name] = Convert(p.Value); return d; });
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            switch (obj)
            {
                case null: return "null";
                case string s: return JsonSerializer.Serialize(s);
                case bool b: return b ? "true" : "false";
                case IDictionary d:
                    return "{" + string.Join(",", d.Keys.Cast<object>().Select(k => JsonSerializer.Serialize(k.ToString()) + ":" + Serialize(d[k]))) + "}";
                case IEnumerable list: return "[" + string.Join(",", list.Cast<object>().Select(Serialize)) + "]";
                case char c: return JsonSerializer.Serialize(c.ToString());
                case float f: return f.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                case double db: return db.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                case System.IConvertible n when n.GetTypeCode() >= System.TypeCode.SByte && n.GetTypeCode() <= System.TypeCode.Decimal:
                    return System.Convert.ToString(n, System.Globalization.CultureInfo.InvariantCulture);
                default: return JsonSerializer.Serialize(obj.ToString());
            }
        }
    }
}
