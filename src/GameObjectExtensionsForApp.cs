/*
 * Sets a GameObject active or inactive, and does nothing when the reference is null or destroyed.
 */
using UnityEngine;

public static class GameObjectExtensionsForApp {
    public static void SafeSetActive(this GameObject self, bool flag) {
        if (self != null) self.SetActive(flag);
    }
}
