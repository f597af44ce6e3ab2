// Stand-in for the engine's WWW and WWWForm: real HTTP with HttpClient, sent at once and finished
// on the frame loop. Every request goes to the game-server stand-in named by WWW.ServerBase (or the
// GAME_SERVER environment variable): its scheme, host and port replace the request's, so no run
// reaches an outside address. The original host goes along in the X-Original-Host header.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>Base address of the game-server stand-in, e.g. http://127.0.0.1:5123/. Without it requests fail.</summary>
        public static string ServerBase { get; set; } = Environment.GetEnvironmentVariable("GAME_SERVER");
        /// <summary>How long one frame waits for an unfinished answer (the server is local, so answers come on the next frame).</summary>
        public static TimeSpan FrameWait { get; set; } = TimeSpan.FromSeconds(10);

        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<WWW> pending = new List<WWW>();
        static bool hooked;

        readonly Task<HttpResponseMessage> task;
        byte[] body;
        AssetBundle bundle;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (!hooked) { hooked = true; EngineLoop.OnUpdate += Poll; }
            pending.Add(this);
            var target = Redirect(url, out var failure);
            if (target == null) { error = failure; return; }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
            request.Headers.TryAddWithoutValidation("X-Original-Host", new Uri(url).Authority);
            string contentType = "application/x-www-form-urlencoded";
            if (headers != null)
                foreach (var h in headers)
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            task = client.SendAsync(request);
        }

        static Uri Redirect(string url, out string failure)
        {
            failure = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) { failure = "Malformed URL: " + url; return null; }
            if (string.IsNullOrEmpty(ServerBase)) { failure = "Cannot connect to destination host (no game server: WWW.ServerBase / GAME_SERVER unset)"; return null; }
            var b = new Uri(ServerBase);
            return new UriBuilder(u) { Scheme = b.Scheme, Host = b.Host, Port = b.Port }.Uri;
        }

        /// <summary>Finishes the answered requests; run each frame by the frame loop.</summary>
        static void Poll()
        {
            foreach (var w in pending.ToArray())
            {
                if (w.task != null && !w.task.IsCompleted) { try { w.task.Wait(FrameWait); } catch (Exception) { } }
                if (w.task == null || w.task.IsCompleted) { pending.Remove(w); w.Finish(); }
            }
        }

        void Finish()
        {
            if (task != null)
            {
                if (task.IsCompletedSuccessfully)
                {
                    var r = task.Result;
                    body = r.Content.ReadAsByteArrayAsync().Result;
                    var h = new Dictionary<string, string> { ["STATUS"] = "HTTP/" + r.Version + " " + (int)r.StatusCode + " " + r.ReasonPhrase };
                    foreach (var pair in r.Headers.Concat(r.Content.Headers)) h[pair.Key.ToUpperInvariant()] = string.Join(", ", pair.Value);
                    responseHeaders = h;
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                else error = "Cannot connect to destination host: " + task.Exception?.GetBaseException().Message;
            }
            isDone = true;
        }

        public string url { get; }
        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>Null on success; a message on failure or a non-2xx answer.</summary>
        public string error { get; private set; }
        /// <summary>The answer's body as text; null when no answer came.</summary>
        public string text { get { return body == null ? null : Encoding.UTF8.GetString(body); } }
        public byte[] bytes { get { return body; } }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public AssetBundle assetBundle
        {
            get { return bundle ?? (bundle = isDone && error == null ? AssetBundle.FromBytes(body, url) : null); }
        }
        /// <summary>A new blank texture, sized from the answer when it is PNG data.</summary>
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(body); return t; } }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { pending.Remove(this); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
        }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" }; }
        }
    }

    /// <summary>The engine's cache of downloaded bundles: nothing is cached here.</summary>
    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static bool CleanCache() { return true; }
    }
}

namespace UnityEngine.Networking
{
    // The engine's newer web request API lives here; src/ only imports the namespace and calls none of it.
    static class Namespace { }
}
