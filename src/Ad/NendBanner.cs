namespace Ad
{
    /// <summary>A nend banner (a strip or a rectangle, as its spot says).</summary>
    public class NendBanner : Banner { }
}
