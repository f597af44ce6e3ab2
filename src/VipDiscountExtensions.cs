/*
 * Looks up VIP discount rows for gacha and pack purchases and picks the price or button image to
 * show. Rows are matched by a kind code (1 for gacha, 2 for pack here) and a product id, where 0
 * covers every product of that kind. Lookups fall back to the item's own value when the user has
 * no VIP, no row applies now, or the row is outside its window; otherwise vipType picks the weekly
 * or monthly column.
 */
using System;
using App.Entity;
using Cymemex.Framework;
using UniRx.Diagnostics;

public static class VipDiscountExtensions
{
  static readonly Logger logger = new Logger("VipDiscountExtensions");

  public static bool IsExpired(this VipDiscount self)
  {
    // Uses local time from DateTime.Now.
    return IsExpired(self, DateTime.Now);
  }

  public static bool IsExpired(this VipDiscount self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  /// <summary>
  /// 割引対象かどうかを返す
  /// </summary>
  private static bool IsDiscount(this VipDiscount self, int kind, int id, DateTime now)
  {
    if (self.kind != kind) return false;
    if (self.IsExpired(now)) return false;
    // Zero acts as a wildcard for every id of this kind.
    if (self.productId == 0) return true;
    if (self.productId == id) return true;
    return false;
  }

  /// <summary>
  /// 対象の割引データを探す
  /// </summary>
  private static VipDiscount Find(this Table<VipDiscount> self, int kind, int id)
  {
    // Unlike FindDiscount, dates are ignored here; the first row in table order wins, so a
    // wildcard row placed before a specific row hides it.
    foreach (var one in self)
    {
      if (one.kind == kind)
      {
        if (one.productId == 0 || one.productId == id)
        {
          return one;
        }
      }
    }

    return null;
  }

  /// <summary>
  /// Returns the first row in table order that is a discount for the item at the given time.
  /// </summary>
  private static VipDiscount FindDiscount(this Table<VipDiscount> self, int kind, int id, DateTime now)
  {
    foreach (var one in self)
    {
      if (one.IsDiscount(kind, id, now)) return one;
    }
    return null;
  }

  public static VipDiscount Find(this Table<VipDiscount> self, Gacha gacha)
  {
    return self.Find(1, gacha.id);
  }

  public static VipDiscount Find(this Table<VipDiscount> self, PackProduct pack)
  {
    return self.Find(2, pack.id);
  }

  public static int GetPrice(this Table<VipDiscount> self, Gacha gacha)
  {
    return self.GetPrice(gacha, DateTime.Now);
  }

  public static int GetPrice(this Table<VipDiscount> self, Gacha gacha, DateTime now)
  {
    // hasVip is read on each call, so a change in VIP status affects the very next price lookup.
    if (Core.I.App.iAPController.hasVip.Value == false) return gacha.price;
    var discount = self.FindDiscount(1, gacha.id, now);
    if (discount == null) return gacha.price;
    // Re-checks the found row; vipType 1 then gives priceWeek, and any other value, such as 0 or
    // 2, gives priceMonth.
    if (discount.IsDiscount(1, gacha.id, now))
    {
      // 種別に応じた金額を返す
      if (Core.I.App.userTemporary.vipType == 1) return discount.priceWeek;
      return discount.priceMonth;
    }
    return gacha.price;
  }

  public static string GetPriceImage(this Table<VipDiscount> self, PackProduct pack)
  {
    return self.GetPriceImage(pack, DateTime.Now);
  }

  public static string GetPriceImage(this Table<VipDiscount> self, PackProduct pack, DateTime now)
  {
    // Same selection as GetPrice, but returns image names, with buttonImage as the fallback.
    if (Core.I.App.iAPController.hasVip.Value == false) return pack.buttonImage;
    var discount = self.FindDiscount(2, pack.id, now);
    if (discount == null) return pack.buttonImage;
    if (discount.IsDiscount(2, pack.id, now))
    {
      // 種別に応じた金額を返す
      if (Core.I.App.userTemporary.vipType == 1) return discount.priceWeekImageName;
      return discount.priceMonthImageName;
    }
    return pack.buttonImage;
  }

  public static int GetPrice(this Table<VipDiscount> self, PackProduct pack)
  {
    return self.GetPrice(pack, DateTime.Now);
  }

  public static int GetPrice(this Table<VipDiscount> self, PackProduct pack, DateTime now)
  {
    if (Core.I.App.iAPController.hasVip.Value == false) return pack.price;
    var discount = self.FindDiscount(2, pack.id, now);
    if (discount == null) return pack.price;
    if (discount.IsDiscount(2, pack.id, now))
    {
      // 種別に応じた金額を返す
      if (Core.I.App.userTemporary.vipType == 1) return discount.priceWeek;
      return discount.priceMonth;
    }
    return pack.price;
  }
}
