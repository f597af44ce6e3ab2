/*
 * Adds SafeSetActive, which sets a component's GameObject active or inactive and skips the call
 * when the component is null.
 */
using UnityEngine;

public static class ComponentExtensions
{
    public static void SafeSetActive(this Component self, bool flag)
    {
        // Unity's overloaded != also treats a destroyed component as null, so a destroyed
        // component is skipped as well.
        if (self != null)
        {
            self.gameObject.SetActive(flag);
        }
    }
}
