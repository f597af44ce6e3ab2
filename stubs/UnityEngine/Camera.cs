// Stand-in for the engine's Camera, Screen and Input: a camera maps screen points to the world by
// its orthographic size (nothing is drawn); the screen has a fixed portrait size; input is idle
// unless a test sets it (Input.SimulateKey, Input.mousePosition).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed partial class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();
        public Camera() { all.Add(this); }
        public static Camera main { get { return all.FirstOrDefault(c => c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras { get { return all.Where(c => c != null && c.isActiveAndEnabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }
        [field: SerializeField] public bool orthographic { get; set; } = true;
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public float depth { get; set; }
        [field: SerializeField] public int cullingMask { get; set; } = -1;
        [field: SerializeField] public Color backgroundColor { get; set; }
        [field: SerializeField] public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return pixelWidth / (float)pixelHeight; } }
        float UnitsPerPixel { get { return orthographicSize * 2f / pixelHeight; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var u = UnitsPerPixel;
            var local = new Vector3((p.x - pixelWidth / 2f) * u, (p.y - pixelHeight / 2f) * u, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var u = UnitsPerPixel;
            return new Vector3(local.x / u + pixelWidth / 2f, local.y / u + pixelHeight / 2f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z)); }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public void Render() { }
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 750;
        public static int height { get; private set; } = 1334;
        public static float dpi { get { return 326f; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();
        static int downFrame = -1;
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static string inputString { get { return ""; } }
        /// <summary>Test hook: the key counts as pressed down during the current frame.</summary>
        public static void SimulateKey(KeyCode key) { if (downFrame != Time.frameCount) down.Clear(); downFrame = Time.frameCount; down.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return downFrame == Time.frameCount && down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
