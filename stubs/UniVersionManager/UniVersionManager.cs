// Stand-in for the version-reading plugin (UniVersionManager), which asks the device for the
// installed app's version name and build number. The stand-in's "installed app" has the values
// below (settable, as an install of another build would have others).
public static class UniVersionManager
{
    public static string Version = "1.0.0";
    public static string BuildVersion = "1";

    public static string GetVersion() { return Version; }
    public static string GetBuildVersion() { return BuildVersion; }
}
