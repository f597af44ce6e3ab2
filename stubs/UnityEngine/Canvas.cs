// Stand-in for the engine's Canvas, CanvasGroup and RectTransformUtility: settings kept as plain
// values; screen-to-rectangle conversions go through the stand-in Camera's orthographic mapping.
namespace UnityEngine
{
    public sealed partial class Canvas : Behaviour
    {
        [field: SerializeField] public Camera worldCamera { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool ignoreParentGroups { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>Without a camera (an overlay canvas) screen points are world points.</summary>
        static Vector3 ToWorld(Vector2 screenPoint, Camera cam, float z)
        {
            return cam == null ? new Vector3(screenPoint.x, screenPoint.y, z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, z - cam.transform.position.z));
        }
        /// <summary>
        /// Both conversions always return true here, while Unity returns false when the screen ray
        /// misses the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ToWorld(screenPoint, cam, rect.position.z);
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(ToWorld(screenPoint, cam, rect.position.z));
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint); }
    }
}
