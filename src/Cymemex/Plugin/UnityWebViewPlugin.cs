using System;
using System.Collections;
using UnityEngine;

namespace Cymemex.Plugin
{
    /// <summary>
    /// The app's web view: one view placed by margins (in screen pixels, from the screen's
    /// edges), opened on a page and closed again. The page's script talks back through
    /// CallFromJS, which the native view sends to this object; the message goes to the callback
    /// given to Initialize.
    /// </summary>
    public class UnityWebViewPlugin : MonoBehaviour
    {
        Action<string> callback;

        bool visible;
        int left, top, right, bottom;

        public void Initialize(Action<string> callback) { this.callback = callback; }

        /// <summary>Shows the view and loads the page.</summary>
        public void Open(string url)
        {
            visible = true;
            Debug.LogFormat("UnityWebViewPlugin open {0} margins {1},{2},{3},{4}", url, left, top, right, bottom);
            StopAllCoroutines();
            StartCoroutine(Load(url));
        }

        IEnumerator Load(string url)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error)) Debug.LogWarning("UnityWebViewPlugin " + url + " / " + www.error);
            }
        }

        public void Close()
        {
            StopAllCoroutines();
            visible = false;
        }

        /// <summary>Drops the view and the callback; the object stays.</summary>
        public void Release()
        {
            Close();
            callback = null;
        }

        public void SetMargins(int left, int top, int right, int bottom)
        {
            this.left = left; this.top = top; this.right = right; this.bottom = bottom;
        }

        /// <summary>Fits the view to a rect of an overlay canvas (world units are screen pixels).</summary>
        public void SetMarginsInCanvas(RectTransform t) { SetMarginsInCanvasCamera(t, null); }

        /// <summary>Fits the view to a rect of a canvas drawn by its camera.</summary>
        public void SetMarginsInCanvasCamera(RectTransform t, Canvas canvas)
        {
            var corners = new Vector3[4];
            t.GetWorldCorners(corners);
            var cam = canvas == null ? null : canvas.worldCamera;
            Vector2 min = RectTransformUtility.WorldToScreenPoint(cam, corners[0]);
            Vector2 max = RectTransformUtility.WorldToScreenPoint(cam, corners[2]);
            SetMargins((int)min.x, (int)(Screen.height - max.y), (int)(Screen.width - max.x), (int)min.y);
        }

        /// <summary>A message from the page's script.</summary>
        public void CallFromJS(string message)
        {
            if (visible && callback != null) callback(message);
        }
    }
}
