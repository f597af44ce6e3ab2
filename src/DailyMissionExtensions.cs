/*
 * Lets a daily mission check its open/end window through CommonExpireCheck, returning true outside
 * it.
 */
using System;
using App.Entity;
using UnityEngine;

/// <summary>
/// デイリーミッションの拡張
/// </summary>
public static class DailyMissionExtensions
{
  public static bool IsExpired(this DailyMission self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }
}
