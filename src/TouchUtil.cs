using UnityEngine;

/// <summary>Reads the first touch, or the mouse where there is no touch screen.</summary>
public static class TouchUtil
{
    public enum TouchInfo
    {
        None,
        TouchBegan,
    }

    /// <summary>TouchBegan on the frame a finger (or the left button) goes down, else None.</summary>
    public static TouchInfo GetTouch()
    {
        if (Input.touchCount > 0) return Input.GetTouch(0).phase == TouchPhase.Began ? TouchInfo.TouchBegan : TouchInfo.None;
        return Input.GetMouseButtonDown(0) ? TouchInfo.TouchBegan : TouchInfo.None;
    }

    /// <summary>Where the touch is, in the camera's world.</summary>
    public static Vector3 GetTouchWorldPosition(Camera camera)
    {
        Vector3 screen = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
        return camera.ScreenToWorldPoint(screen);
    }
}
