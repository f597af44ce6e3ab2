// Stands in for the game's server (not part of this project): an HttpListener on 127.0.0.1 that
// answers the client's app/*.php calls, DataStore's config request, master.php (encrypted with the
// client's own Crypt), the web view's page/*.html and the asset bundle files (blank).
// Written from the client's reading code only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

public sealed partial class GameServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly object gate = new object();

    /// <summary>"http://127.0.0.1:PORT/": the client's api BaseUrl and the config's prod_host.</summary>
    public string BaseAddress { get; }
    public int Port { get; }
    /// <summary>The folder the master tables are read from (src/Resources/Json by default).</summary>
    public string JsonDirectory { get; }

    /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port). jsonDirectory defaults to the
    /// src/Resources/Json found by walking up from the base directory.</summary>
    public static GameServer Start(int port = 0, string jsonDirectory = null) => new GameServer(port, jsonDirectory);

    GameServer(int port, string jsonDirectory)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        BaseAddress = "http://127.0.0.1:" + port + "/";
        JsonDirectory = jsonDirectory ?? FindJsonDirectory();
        LoadMaster();
        listener.Prefixes.Add(BaseAddress);
        listener.Start();
        Task.Run(Loop);
    }

    public void Dispose() { try { listener.Close(); } catch (ObjectDisposedException) { } }

    static string FindJsonDirectory()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            var path = Path.Combine(dir.FullName, "src", "Resources", "Json");
            if (Directory.Exists(path)) return path;
        }
        throw new DirectoryNotFoundException("src/Resources/Json not found above " + AppContext.BaseDirectory);
    }

    async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        int status = 200;
        string type = "application/json; charset=utf-8";
        byte[] body;
        try
        {
            var path = ctx.Request.Url.AbsolutePath;
            var form = ReadForm(ctx.Request);
            var name = Path.GetFileName(path);
            if (name == "master.php" && ctx.Request.HttpMethod == "GET")
            {   // A plain GET of master.php?name=X, at any path, answers the bare encrypted text (NetworkTestController).
                type = "text/plain"; body = Encoding.UTF8.GetBytes(EncryptedTable(form.Get("name")) ?? "");
            }
            else if (path.Contains("/app/") && name.EndsWith(".php"))
            {
                var endpoint = name.Substring(0, name.Length - 4);
                var forced = forcedAnswer;
                if (forced != null)
                {
                    if (forced == "") status = 503;
                    body = Encoding.UTF8.GetBytes(forced);
                }
                else if (Handlers.TryGetValue(endpoint, out var handler))
                {
                    Dictionary<string, object> answer;
                    lock (gate) answer = Dispatch(endpoint, handler, new Req(form));
                    body = Encoding.UTF8.GetBytes(Json(answer));
                }
                else { status = 404; body = Encoding.UTF8.GetBytes(Json(Code(ErrArgument))); }
            }
            else if (path.EndsWith(".html"))
            {
                type = "text/html; charset=utf-8";
                body = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + name +
                                              "</title></head><body><h1>" + name + "</h1></body></html>");
            }
            else if (path == "/data") lock (gate) body = Encoding.UTF8.GetBytes(Json(configs.TryGetValue(form.Get("ver"), out var c) ? c : Config()));
            else if (name.EndsWith("_asset_bundles_size.json")) body = Encoding.UTF8.GetBytes("{}");
            else if (name == "assetbundles") body = Encoding.UTF8.GetBytes(Json(Manifest()));
            else { type = "application/octet-stream"; body = Array.Empty<byte>(); } // blank bundles and images
        }
        catch (Exception e)
        {
            status = 500; body = Encoding.UTF8.GetBytes(e.ToString());
        }
        try
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
        catch (Exception) { }
    }

    /// <summary>The body that every app/*.php call answers while ForceAnswer is on ("" fails the request); null answers as usual.</summary>
    static volatile string forcedAnswer;

    /// <summary>Makes the following app/*.php calls answer only this code: a number (with the message, when one is
    /// given), "none" (an answer without a code) or "fail" (a failed request, HTTP 503); "off" answers as usual again.
    /// The player types it as <c>call GameServer.ForceAnswer 301 message</c>.</summary>
    public static void ForceAnswer(string code, string message)
    {
        if (code == "off" || code == "fail") { forcedAnswer = code == "off" ? null : ""; return; }
        var answer = code == "none" ? new Dictionary<string, object>() : Code(int.Parse(code, CultureInfo.InvariantCulture));
        if (message != null) answer["message"] = message;
        forcedAnswer = Json(answer);
    }

    public static void ForceAnswer(string code) => ForceAnswer(code, null);

    /// <summary>DataStore's config (the keys it reads); prod_host points the Prod api at this server.</summary>
    Dictionary<string, object> Config() => new Dictionary<string, object>
    {
        ["prod_host"] = BaseAddress, ["vip"] = true, ["staging"] = false, ["minigames"] = true, ["interior"] = true,
        ["follow_limit"] = FollowLimit, ["follower_limit"] = FollowLimit,
        ["admob_b"] = 50, ["admob_r"] = 50, ["nend_b"] = 50, ["nend_r"] = 50,  // the puzzle banners' shares in percent: AdMob below admob_*, nend the rest
    };

    // ---- request fields ----

    sealed class Form : Dictionary<string, string>
    {
        public string Get(string key) => TryGetValue(key, out var v) ? v : "";
    }

    static Form ReadForm(HttpListenerRequest request)
    {
        var form = new Form();
        AddQuery(form, request.Url.Query.TrimStart('?'));
        if (!request.HasEntityBody) return form;
        byte[] raw;
        using (var ms = new MemoryStream()) { request.InputStream.CopyTo(ms); raw = ms.ToArray(); }
        var contentType = request.ContentType ?? "";
        var boundaryAt = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) && boundaryAt >= 0)
        {
            var boundary = "--" + contentType.Substring(boundaryAt + 9).Trim('"');
            foreach (var part in Encoding.UTF8.GetString(raw).Split(boundary))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var nameAt = part.IndexOf("name=\"", StringComparison.Ordinal);
                if (split < 0 || nameAt < 0 || nameAt > split) continue;
                var key = part.Substring(nameAt + 6, part.IndexOf('"', nameAt + 6) - nameAt - 6);
                var value = part.Substring(split + 4);
                form[key] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            }
        }
        else AddQuery(form, Encoding.UTF8.GetString(raw));
        return form;
    }

    static void AddQuery(Form form, string text)
    {
        foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var eq = pair.IndexOf('=');
            var key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
    }

    // ---- answers: a JSON object with "code" (0 success); nested tables the client reads with
    // JsonUtility through HasKeyToString go as JSON text of {"data":[...]} ----

    const int Success = 0, ErrUserNotFound = 100, ErrName = 101, ErrNgWord = 102, ErrUserMove = 103, ErrUserMoved = 104,
              ErrSession = 200, ErrArgument = 1001, ErrInvalidReceipt = 1004, ErrBuy = 1006;

    static Dictionary<string, object> Code(int code) => new Dictionary<string, object> { ["code"] = code };

    static Dictionary<string, object> Ok(params (string key, object value)[] pairs)
    {
        var d = Code(Success);
        foreach (var (key, value) in pairs) d[key] = value;
        return d;
    }

    static string Time(DateTime t) => t.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);

    static string Table(IEnumerable<object> rows) => Json(new Dictionary<string, object> { ["data"] = rows.ToList() });

    /// <summary>Writes dictionaries, lists, strings, numbers and bools. Doubles always carry a decimal
    /// point, because the client casts them with (double) after MiniJSON.</summary>
    public static string Json(object value)
    {
        var sb = new StringBuilder();
        Write(sb, value);
        return sb.ToString();
    }

    static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static void Write(StringBuilder sb, object value)
    {
        switch (value)
        {
            case null: sb.Append("null"); break;
            case string s: sb.Append(JsonSerializer.Serialize(s, Relaxed)); break;
            case bool b: sb.Append(b ? "true" : "false"); break;
            case double d:
                var text = d.ToString("R", CultureInfo.InvariantCulture);
                sb.Append(text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + ".0" : text); break;
            case IDictionary dict:
                sb.Append('{');
                var first = true;
                foreach (DictionaryEntry e in dict)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    sb.Append(JsonSerializer.Serialize(e.Key.ToString(), Relaxed)).Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}'); break;
            case IEnumerable list:
                sb.Append('[');
                var firstItem = true;
                foreach (var item in list) { if (!firstItem) sb.Append(','); firstItem = false; Write(sb, item); }
                sb.Append(']'); break;
            default: sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
        }
    }

    /// <summary>Parses JSON into dictionaries, lists, strings, longs, doubles and bools.</summary>
    static object Parse(string json)
    {
        if (string.IsNullOrEmpty(json)) return null;
        try { using (var doc = JsonDocument.Parse(json)) return Plain(doc.RootElement); }
        catch (JsonException) { return null; }
    }

    static object Plain(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
            case JsonValueKind.Array: return e.EnumerateArray().Select(Plain).ToList();
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.TryGetInt64(out var l) ? l : e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}
