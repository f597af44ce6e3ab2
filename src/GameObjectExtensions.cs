using UnityEngine;

/// <summary>Copies of scene objects, as the list screens make their items from an original.</summary>
public static class GameObjectExtensions
{
    /// <summary>A copy of the object with no parent; the caller places it.</summary>
    public static GameObject Instantiate(this GameObject self)
    {
        return Object.Instantiate(self);
    }

    /// <summary>A new empty object of that name under this one.</summary>
    public static GameObject AddNewGameObject(this GameObject self, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(self.transform, false);
        return child;
    }

    /// <summary>A copy of the prefab placed under this object, keeping its local layout.</summary>
    public static T InstantiateAsChild<T>(this GameObject self, T prefab) where T : Object
    {
        return Object.Instantiate(prefab, self.transform, false);
    }
}
