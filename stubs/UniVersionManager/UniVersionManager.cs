// Stand-in for the version-reading plugin (UniVersionManager), which asks the device for the
// installed app's version name and build number: the name is the engine stand-in's
// Application.version, the build number is kept here (settable, as another build would have another).
using UnityEngine;

public static class UniVersionManager
{
    public static string BuildVersion = "1";

    public static string GetVersion() { return Application.version; }
    public static string GetBuildVersion() { return BuildVersion; }
}
