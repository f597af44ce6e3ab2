/*
 * Changes one coordinate of a transform's world or local position, or the Z of its rotation, by
 * copying the whole vector, editing that one component and assigning it back. Unity's position and
 * rotation properties return copies, so an edit made in place would not reach the transform. The
 * Add methods read the current value of the axis and write back the sum.
 */
using UnityEngine;

/// <summary>Sets or moves one axis of a transform's position or rotation, keeping the others.</summary>
public static class TransformExtensions
{
    public static void SetPositionX(this Transform t, float x) { var p = t.position; p.x = x; t.position = p; }
    public static void SetPositionY(this Transform t, float y) { var p = t.position; p.y = y; t.position = p; }
    public static void SetPositionZ(this Transform t, float z) { var p = t.position; p.z = z; t.position = p; }
    public static void AddPositionX(this Transform t, float x) { t.SetPositionX(t.position.x + x); }
    public static void AddPositionY(this Transform t, float y) { t.SetPositionY(t.position.y + y); }
    public static void AddPositionZ(this Transform t, float z) { t.SetPositionZ(t.position.z + z); }
    public static void SetLocalPositionY(this Transform t, float y) { var p = t.localPosition; p.y = y; t.localPosition = p; }
    public static void SetLocalPositionZ(this Transform t, float z) { var p = t.localPosition; p.z = z; t.localPosition = p; }
    public static void AddLocalPositionX(this Transform t, float x) { var p = t.localPosition; p.x += x; t.localPosition = p; }
    /// <summary>
    /// Euler angles read back lie in 0 to 360, so a z of 350 plus 20 is stored as 370 and later
    /// reads as 10.
    /// </summary>
    public static void AddEulerAngleZ(this Transform t, float z) { var e = t.eulerAngles; e.z += z; t.eulerAngles = e; }
}
