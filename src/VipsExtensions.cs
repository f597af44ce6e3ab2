/*
 * Adds a window check and purchase-id matching for VIP rows, accepting an id equal to either
 * productId or auId.
 */
using System;
using App.Entity;

/// <summary>
/// VIPの拡張
/// </summary>
public static class VipsExtensions
{
  /// <summary>
  /// 期限切れチェック
  /// </summary>
  public static bool IsExpired(this Vip self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  /// <summary>
  /// 課金IDと一致するかを返す
  /// </summary>
  public static bool IsMatchProductId(this Vip self, string productId)
  {
    return self.productId == productId || self.auId == productId;
  }
}
