// Stand-in for the JSONObject library that the au market plugin's callers use (JSONObject): parses
// a JSON text into fields (numbers in n, strings in str) and builds objects that Print writes back.
// Print writes string values as they are, without escaping: callers escape them first.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class JSONObject
{
    readonly Dictionary<string, JSONObject> fields = new Dictionary<string, JSONObject>();
    readonly object value;

    public JSONObject() { }

    public JSONObject(string text, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
        : this(MiniJSON.Json.Deserialize(text)) { }

    JSONObject(object parsed)
    {
        value = parsed;
        if (parsed is Dictionary<string, object> d) foreach (var kv in d) fields[kv.Key] = new JSONObject(kv.Value);
    }

    public double n { get { return value is string || value == null ? 0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture); } }
    public string str { get { return value as string; } }

    public JSONObject GetField(string name) { return fields.TryGetValue(name, out var f) ? f : null; }

    public void AddField(string name, string text) { fields[name] = new JSONObject((object)text); }
    public void AddField(string name, int number) { fields[name] = new JSONObject((object)number); }

    public string Print(bool pretty = false)
    {
        if (value == null || value is Dictionary<string, object>)
            return "{" + string.Join(",", fields.Select(kv => "\"" + kv.Key + "\":" + kv.Value.Print())) + "}";
        if (value is string s) return "\"" + s + "\"";
        if (value is bool b) return b ? "true" : "false";
        if (value is List<object>) return MiniJSON.Json.Serialize(value);
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
