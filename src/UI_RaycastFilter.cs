/*
 * Limits raycast hits to a circle: a screen point counts only if it lies closer than radius to
 * this transform's position.
 */
using UnityEngine;

public class UI_RaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
  [SerializeField]
  private float radius = 50.0f;

  public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
    return Vector2.Distance(sp, this.transform.position) < radius;
  }
}
