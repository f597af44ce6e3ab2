/*
 * Adds a window check and purchase-id matching for subscription rows; a product id matches when it
 * equals either productId or auId.
 */
using System;
using App.Entity;

/// <summary>
/// サブスク課金の拡張
/// </summary>
public static class SubscriptionsExtensions
{
	/// <summary>
	/// 期限切れチェック
	/// </summary>
	public static bool IsExpired(this Subscription self, DateTime currentDate)
	{
		return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
	}

  /// <summary>
  /// 課金IDと一致するかを返す
  /// </summary>
  public static bool IsMatchProductId(this Subscription self, string productId)
  {
    // String == is an ordinal, case-sensitive comparison.
    return self.productId == productId || self.auId == productId;
  }
}
