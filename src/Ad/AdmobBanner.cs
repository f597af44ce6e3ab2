namespace Ad
{
    /// <summary>An AdMob banner (a strip or a rectangle, as its ad unit says).</summary>
    public class AdmobBanner : Banner { }
}
