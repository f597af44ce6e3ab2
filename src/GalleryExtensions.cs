/*
 * Adds checks for a gallery's own date window and its event theme window, plus a comparison for
 * ordering galleries by event start.
 */
using System;
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

/// <summary>
/// ギャラリーの拡張
/// </summary>
public static class GalleryExtensions
{
  public static bool IsExpired(this Gallery self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  /// <summary>
  /// イベントテーマの開催状態
  /// </summary>
  public static bool IsExpiredEvent(this Gallery self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openEventDate, self.endEventDate);
  }

  public static int CompareOpenEvent(this Gallery self, Gallery target)
  {
    // The reversed sign puts a later openEventDate first; e.g. self opening after target gives -1,
    // so self sorts ahead.
    var result = self.openEventDate.ToDateTime().CompareTo(target.openEventDate.ToDateTime());
    if (result > 0) return -1;
    if (result < 0) return 1;
    return 0;
  }
}
