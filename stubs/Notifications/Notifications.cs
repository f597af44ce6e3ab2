// Stand-in for the local and remote notification plugins (LocalNotification, RemoteNotification).
// Local notifications are neither scheduled nor recorded. Registering for remote notifications
// gets a device token, made up here, at the end of the frame.
using System;
using UnityEngine;

public static class LocalNotification
{
    public static void SendNotification(int id, TimeSpan delay, string title, string message) { }
    public static void CancelNotification(int id) { }
    public static void ClearBadge() { }
    public static void Enable() { }
    [Obsolete] public static void Disable() { }
}

public static class RemoteNotification
{
    public static Action<string> onGetToken;

    public static void RegisterForNotifications(bool alert, bool badge, bool sound)
    {
        var token = Guid.NewGuid().ToString("N");
        EngineLoop.EndOfFrame.Enqueue(() => onGetToken?.Invoke(token));
    }
}
