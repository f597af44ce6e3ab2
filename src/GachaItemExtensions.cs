/*
 * Lets a gacha item check its open/end window through CommonExpireCheck, returning true outside
 * it.
 */
using System;
using App.Entity;
using UnityEngine;

/// <summary>
/// ガチャアイテムの拡張
/// </summary>
public static class GachaItemExtensions
{
  public static bool IsExpired(this GachaItem self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }
}
