using System;
using UnityEngine;

/// <summary>
/// Hands a pointer event on to other objects' handlers, so that a drag over a character or a
/// fixed item still scrolls the view behind it.
/// </summary>
public static class EventSystemHandlerExtensions
{
    /// <summary>Runs the action on each handler of type T on target.</summary>
    public static void DoEventSystemHandler<T>(this Transform self, Transform target, Action<T> action)
    {
        if (target == null) return;
        foreach (var handler in target.GetComponents<T>()) action(handler);
    }

    /// <summary>Runs the action on the handlers of type T of the nearest parent that has any.</summary>
    public static void DoParentEventSystemHandler<T>(this Transform self, Action<T> action)
    {
        for (var parent = self.parent; parent != null; parent = parent.parent)
        {
            var handlers = parent.GetComponents<T>();
            if (handlers.Length == 0) continue;
            foreach (var handler in handlers) action(handler);
            return;
        }
    }
}
