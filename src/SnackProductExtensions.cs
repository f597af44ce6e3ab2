/*
 * Adds currency and affordability checks to snack products, casting kind to
 * ShopController.CurrencyKind and comparing coin and dia prices with the user's balances.
 */
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

/// <summary>
/// おみやげ商品（おやつ）の拡張
/// </summary>
public static class SnackProductExtensions
{
  public static ShopController.CurrencyKind GetKind(this SnackProduct self)
  {
    return (ShopController.CurrencyKind)self.kind;
  }

  public static bool CanBuy(this SnackProduct self)
  {
    var kind = self.GetKind();
    // Either passing test returns true; failing both, or a kind matching neither, returns false.
    if (kind.IsCoinOrBoth())
    {
      if (Core.I.App.user.Coin >= self.priceCoin)
      {
        return true;
      }
    }
    if (kind.IsDiaOrBoth())
    {
      if (Core.I.App.user.Dia >= self.priceDia)
      {
        return true;
      }
    }

    return false;
  }
}
