namespace App.Entity
{
    /// <summary>
    /// The platforms a notice (Info.platform) is shown on: one bit per store, the combined
    /// values are their unions, and All (also the value of rows without the column) is every one.
    /// </summary>
    public enum Platform
    {
        All = 0,
        iOS = 1,
        Android = 2,
        Au = 4,
        iOSAndroid = iOS | Android,
        iOSAndroidAu = iOS | Android | Au,
        AndroidAndroidAu = Android | Au,
    }
}
