/*
 * Adds a window check and a Japanese remaining-time label for pack products, counting down to
 * endDate.
 */
using System;
using App.Entity;

/// <summary>
/// パック
/// </summary>
public static class PackProductExtensions
{
  public static bool IsExpired(this PackProduct self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  public static string GetRemainText(this PackProduct self)
  {
    return self.GetRemainText(DateTime.Now);
  }

  public static string GetRemainText(this PackProduct self, DateTime currentDate)
  {
    // Thresholds are strict: 30 hours gives "あと1日", exactly 24 hours "あと24時間", 90 seconds "あと1分",
    // and anything up to one minute, even past the end, "あと1分".
    var remain = DateTime.Parse(self.endDate) - currentDate;
    if (remain.TotalHours > 24)
    {
      return string.Format("あと{0}日", (int)remain.TotalDays);
    }
    else if (remain.TotalHours > 1)
    {
      return string.Format("あと{0}時間", (int)remain.TotalHours);
    }
    else if (remain.TotalMinutes > 1)
    {
      return string.Format("あと{0}分", (int)remain.TotalMinutes);
    }
    else
    {
      return $"あと1分";
    }
  }
}
