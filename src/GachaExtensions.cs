/*
 * Adds window, currency and VIP price helpers to gacha rows; GetVipPrice combines IsDia with VIP
 * flags from a scene DataStore and the purchase controller.
 */
using System;
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

/// <summary>
/// ガチャの拡張
/// </summary>
public static class GachaExtensions
{
  public static bool IsExpired(this Gacha self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  public static bool IsDia(this Gacha self)
  {
    var kind = (ShopController.CurrencyKind)self.kind;
    return kind == ShopController.CurrencyKind.Dia || kind == ShopController.CurrencyKind.Both; // コインのみかそのほかならばコイン
  }

  /// <summary>
  /// VIPの場合に特別な価格を返す
  /// </summary>
  public static int GetVipPrice(this Gacha self)
  {
    var dataStore = UnityEngine.Object.FindObjectOfType<DataStore>();
    // All five conditions must hold; e.g. a dia gacha priced 25 while every VIP flag is set yields
    // 20, while one priced 30 keeps 30.
    if (dataStore != null && dataStore.vip && Core.I.App.iAPController.hasVip.Value && self.IsDia() && self.price == 25)
    {
      return 20;
    }
    else
    {
      return self.price;
    }
  }
}
