/*
 * Reports a row as expired unless both date strings are non-empty and currentDate lies within
 * open..end inclusive; e.g. an empty openDate always yields true.
 */
using System;
using UnityEngine;

/// <summary>
/// 期限チェック
/// </summary>
public static class CommonExpireCheck
{
  public static bool IsExpired(DateTime currentDate, string openDate, string endDate)
  {
    if (openDate.Length >= 1)
    {
      var open = openDate.ToDateTime();
      if (open.CompareTo(currentDate) <= 0 && endDate.Length >= 1)
      {
        if (endDate.ToDateTime().CompareTo(currentDate) >= 0) return false;
      }
    }
    // 値がない場合には立ち上げていない
    return true;
  }
}
