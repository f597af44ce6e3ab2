using UnityEngine;

/// <summary>Copies of scene objects, as the list screens make their items from an original.</summary>
public static class GameObjectExtensions
{
    /// <summary>A copy of the object with no parent; the caller places it.</summary>
    public static GameObject Instantiate(this GameObject self)
    {
        return Object.Instantiate(self);
    }

    /// <summary>A copy of the prefab placed under this object, keeping its local layout.</summary>
    public static T InstantiateAsChild<T>(this GameObject self, T prefab) where T : Object
    {
        return Object.Instantiate(prefab, self.transform, false);
    }
}
