/*
 * Exposes the app's version strings, taken from UniVersionManager, and the device model and OS
 * name from Unity's SystemInfo, caching the latter two in static fields. The same file holds
 * TransitionBase, a full-screen colored overlay drawn in OnGUI whose alpha is driven by the open
 * and close coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cymemex.Framework
{
    public class SystemInfo
    {
        public SystemInfo()
        {
        }

        // アプリのバージョン名
        public static string VersionName
        {
            get
            {
                return UniVersionManager.GetVersion();
            }
        }

        // アプリの内部バージョン名
        public static string VersionCode
        {
            get
            {
                return UniVersionManager.GetBuildVersion();
            }
        }

        // デバイス名
        private static string _deviceName = "";
        public static string DeviceName
        {
            get
            {
                // Cached after the first non-empty read; an empty result is queried again on the
                // next access.
                if (string.IsNullOrEmpty(_deviceName))
                {
                    _deviceName = UnityEngine.SystemInfo.deviceModel;
                }
                return _deviceName;
            }
        }

        // OSのバージョン
        private static string _osVersion = "";
        public static string OSVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_osVersion))
                {
                    _osVersion = UnityEngine.SystemInfo.operatingSystem;
                }
                return _osVersion;
            }
        }
    }

    /// <summary>
    /// A fadeAlpha of 0 means nothing is drawn and IsOpen is true, while 1 means the screen is
    /// fully covered in the current color.
    /// </summary>
    public class TransitionBase : MonoBehaviour
    {
        /// <summary>
        /// Decremented once per fade frame; transitionOpen resets it to 0 when done, while
        /// transitionClose leaves it negative, for example -30 after 30 frames.
        /// </summary>
        public int count = 0;
        private Texture2D blackTexture;
        private float fadeAlpha;

        public bool IsOpen
        {
            get
            {
                return fadeAlpha <= 0f;
            }
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        private Color color;
        public void OnGUI()
        {
            // A low GUI.depth draws this overlay on top of other OnGUI content.
            GUI.depth = -1024;

            if (this.blackTexture == null)
            {
                // A 1x1 white texture takes its tint from GUI.color, so one texture serves every
                // overlay color.
                this.blackTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                this.blackTexture.SetPixel(0, 0, Color.white);
                this.blackTexture.Apply();
            }

            if (this.fadeAlpha <= 0)
            {
                return;
            }
            GUI.color = new Color(color.r, color.g, color.b, this.fadeAlpha);

            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTexture);


        }

        /// <summary>
        /// フェードインして消える
        /// </summary>
        /// <param name="interval">フェードインの時間</param>
        /// <returns></returns>
        public IEnumerator transitionOpen(float interval)
        {
            // Reuses the stored color; before any close it is the default all-zero Color, which
            // draws black because the alpha comes from fadeAlpha.
            yield return StartCoroutine(transitionOpen(interval, color));
        }
        public IEnumerator transitionOpen(float interval, Color c)
        {
            color = c;
            float time = 0;
            while (true)
            {
                // Alpha falls linearly, so with an interval of 0.5 it is 0.5 after 0.25 seconds.
                // Lerp clamps its input, so once the time passes the interval the alpha reaches
                // exactly 0 and the loop ends.
                fadeAlpha = Mathf.Lerp(1, 0, time / interval);
                time += Time.deltaTime;
                count--;
                if (fadeAlpha <= 0)
                {
                    break;
                }
                yield return 0;
            }
            count = 0;
        }

        /// <summary>
        /// フェードアウトして暗くなる
        /// </summary>
        /// <param name="interval">フェードアウトの時間</param>
        /// <returns></returns>
        public IEnumerator transitionClose(float interval)
        {
            yield return StartCoroutine(transitionClose(interval, Color.black));
        }
        public IEnumerator transitionClose(float interval, Color c)
        {
            color = c;
            float time = 0;
            while (true)
            {
                // Rises to exactly 1 and stays there, so the screen stays covered until
                // transitionOpen runs.
                fadeAlpha = Mathf.Lerp(0, 1, time / interval);
                time += Time.deltaTime;
                count--;
                if (fadeAlpha >= 1)
                {
                    break;
                }
                yield return 0;
            }
        }
    }
}
