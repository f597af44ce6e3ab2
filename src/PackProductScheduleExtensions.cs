/*
 * Lets a pack schedule row check its open/end window through CommonExpireCheck, which treats empty
 * dates as expired.
 */
using System;
using App.Entity;

/// <summary>
/// パックスケジュール
/// </summary>
public static class PackProductScheduleExtensions
{
  /// <summary>
  /// 期限切れチェック
  /// </summary>
  public static bool IsExpired(this PackProductSchedule self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }
}
