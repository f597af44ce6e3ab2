using static AppMain;

/// <summary>
/// キャラ属性拡張メソッド
/// </summary>
public static class CharAttrExtensions
{
    /// <summary>
    /// True when any bit of compare is set in self, not all of them. For example, self = Kuma and
    /// compare = Kuma|Tori gives true.
    /// </summary>
    public static bool IsContain(this CharaAttr self, CharaAttr compare)
    {
        return (self & compare) != 0;
    }

    /// <summary>
    /// クマかどうか
    /// </summary>
    /// <param name="self"></param>
    /// <returns></returns>
    public static bool HasKuma(this CharaAttr self)
    {
        // Because CharaAttr is used as bit flags, a value holding several characters can return
        // true from more than one Has method.
        return self.IsContain(CharaAttr.Kuma);
    }

    /// <summary>
    /// コクマかどうか
    /// </summary>
    /// <param name="self"></param>
    /// <returns></returns>
    public static bool HasKokuma(this CharaAttr self)
    {
        return self.IsContain(CharaAttr.Kokuma);
    }

    /// <summary>
    /// とりかどうか
    /// </summary>
    /// <param name="self"></param>
    /// <returns></returns>
    public static bool HasTori(this CharaAttr self)
    {
        return self.IsContain(CharaAttr.Tori);
    }

    /// <summary>
    /// スペシャルかどうか
    /// </summary>
    public static bool HasSpecial(this CharaAttr self)
    {
        return self.IsContain(CharaAttr.Special);
    }

}
