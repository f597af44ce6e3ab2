// Stand-in for the runtime-permissions plugin (AndroidRuntimePermissions). Its callers build only
// for the device (UNITY_ANDROID). The stand-in device has granted every permission it is asked.
public static class AndroidRuntimePermissions
{
    public enum Permission { Denied, Granted, ShouldAsk }

    public static Permission[] CheckPermissions(string[] permissions) { return Answer(permissions); }
    public static Permission[] RequestPermissions(string[] permissions) { return Answer(permissions); }
    public static void OpenSettings() { }

    static Permission[] Answer(string[] permissions)
    {
        var result = new Permission[permissions.Length];
        for (var i = 0; i < result.Length; i++) result[i] = Permission.Granted;
        return result;
    }
}
