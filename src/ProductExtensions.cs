/*
 * Adds window, category, currency and affordability checks to product rows by casting their
 * integer columns to ShopController enums and reading the user's coin and dia balances.
 */
using System;
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

/// <summary>
/// おみやげ商品（大人おもちゃ無課金＆）の拡張
/// </summary>
public static class ProductExtensions
{
  public static bool IsExpired(this Product self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  public static ShopController.ShopCategory GetCategory(this Product self)
  {
    // A plain cast, so an undefined integer gives an enum value that matches none of the category
    // checks below.
    return (ShopController.ShopCategory)self.category;
  }

  public static bool IsCategoryToy(this Product self)
  {
    return self.GetCategory() == ShopController.ShopCategory.Toy;
  }

  public static bool IsCategoryPresent(this Product self)
  {
    return self.GetCategory() == ShopController.ShopCategory.Present;
  }

  public static bool IsCategorySnack(this Product self)
  {
    return self.GetCategory() == ShopController.ShopCategory.Snack;
  }

  public static ShopController.CurrencyKind GetKind(this Product self)
  {
    return (ShopController.CurrencyKind)self.kind;
  }

  public static bool CanBuy(this Product self)
  {
    var kind = self.GetKind();
    // Coin and dia checks run independently, so a kind passing both tests succeeds if either
    // balance suffices; e.g. 50 coins against priceCoin 100 fails, but 10 dia against priceDia 5
    // returns true.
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
