/*
 * Adds window, category, currency and affordability checks to interior shop rows, casting integer
 * columns to ShopController enums and comparing prices with the user's balances.
 */
using System;
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

/// <summary>
/// おみやげ商品（内装）の拡張
/// </summary>
public static class ShopInteriorExtensions
{
  public static bool IsExpired(this InteriorShop self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  public static ShopController.InteriorCategory GetCategory(this InteriorShop self)
  {
    // Category comes from interiorKind, while the currency below comes from kind.
    return (ShopController.InteriorCategory)self.interiorKind;
  }

  public static bool IsCategoryNormal(this InteriorShop self)
  {
    return self.GetCategory() == ShopController.InteriorCategory.Normal;
  }

  public static bool IsCategoryLimited(this InteriorShop self)
  {
    return self.GetCategory() == ShopController.InteriorCategory.Limited;
  }

  public static bool IsCategorySpecial(this InteriorShop self)
  {
    return self.GetCategory() == ShopController.InteriorCategory.Special;
  }

  public static ShopController.CurrencyKind GetKind(this InteriorShop self)
  {
    return (ShopController.CurrencyKind)self.kind;
  }

  public static bool CanBuy(this InteriorShop self)
  {
    var kind = self.GetKind();
    // Coin and dia tests are separate; when both apply, one sufficient balance is enough, e.g. 0
    // coins but dia at least priceDia returns true.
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
