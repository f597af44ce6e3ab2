/// <summary>
/// Classifies a shop currency kind: each check is true for its own kind or for Both, so Both counts
/// as both Dia and Coin.
/// </summary>
public static class ShopControllerCurrencyKindExtensions {
    public static bool IsDiaOrBoth(this ShopController.CurrencyKind self) {
        return self == ShopController.CurrencyKind.Both || self == ShopController.CurrencyKind.Dia;
    }

    public static bool IsCoinOrBoth(this ShopController.CurrencyKind self) {
        return self == ShopController.CurrencyKind.Both || self == ShopController.CurrencyKind.Coin;
    }
}
