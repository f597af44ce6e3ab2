// Stand-in for the engine's Camera, Screen and Input: a camera maps screen points to the world by
// its orthographic size (nothing is drawn); the screen has a fixed portrait size; input is idle
// unless a test sets it (Input.mousePosition, Input.SimulateKey).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();
        public Camera() { all.Add(this); }
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main { get { return all.FirstOrDefault(c => c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")); } }
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        float UnitsPerPixel { get { return orthographicSize * 2f / pixelHeight; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var u = UnitsPerPixel;
            return transform.position + transform.rotation * new Vector3((p.x - pixelWidth / 2f) * u, (p.y - pixelHeight / 2f) * u, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var u = UnitsPerPixel;
            return new Vector3(local.x / u + pixelWidth / 2f, local.y / u + pixelHeight / 2f, local.z);
        }
        public void Render() { }
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 750;
        public static int height { get; private set; } = 1334;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static int downFrame = -1;
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
        /// <summary>Test hook (a tap or the back key): the key (or mouse button) counts as pressed down during the next frame.</summary>
        public static void SimulateKey(KeyCode key) { if (downFrame != Time.frameCount + 1) down.Clear(); downFrame = Time.frameCount + 1; down.Add(key); }
        public static bool GetKeyDown(KeyCode key) { return downFrame == Time.frameCount && down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButton(int button) { return GetMouseButtonDown(button); }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1, Mouse2 }
}
