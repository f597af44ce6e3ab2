// Replacement for UniRx's ObservableWWW: a WWW request watched on the frame loop, sent as one
// value when done, or as a WWWErrorException when it failed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public class WWWErrorException : Exception
    {
        public WWW WWW { get; }
        public string RawErrorMessage { get; }
        public bool HasResponse { get; }
        public string Text { get; }
        public System.Net.HttpStatusCode StatusCode { get; }
        public Dictionary<string, string> ResponseHeaders { get; }

        public WWWErrorException(WWW www, string text)
        {
            WWW = www;
            RawErrorMessage = www.error;
            Text = text;
            ResponseHeaders = www.responseHeaders ?? new Dictionary<string, string>();
            // The status line ("HTTP/1.1 404 Not Found") is in the STATUS header; else the error starts with the code.
            string status;
            if (!ResponseHeaders.TryGetValue("STATUS", out status)) status = "x " + www.error;
            var parts = (status ?? "").Split(' ');
            int code;
            if (parts.Length > 1 && int.TryParse(parts[1], out code)) { StatusCode = (System.Net.HttpStatusCode)code; HasResponse = true; }
        }

        public override string Message { get { return RawErrorMessage; } }
        public override string ToString() { return StatusCode + " " + RawErrorMessage + " " + Text; }
    }

    public static class ObservableWWW
    {
        /// <summary>Starts the request on subscription; sends the finished WWW, then completes.</summary>
        public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers = null)
        {
            return new AnonymousObservable<WWW>(o =>
            {
                var www = headers == null ? new WWW(url) : new WWW(url, null, headers);
                return FrameLoop.Add(() =>
                {
                    if (!www.isDone) return true;
                    if (!string.IsNullOrEmpty(www.error)) o.OnError(new WWWErrorException(www, www.text));
                    else { o.OnNext(www); o.OnCompleted(); }
                    return false;
                });
            });
        }
    }
}
