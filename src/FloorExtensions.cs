/*
 * Adds window and affordability checks to floor rows, reading the current user's coin and dia
 * balances through Core.I.App.user.
 */
using System;
using App.Entity;
using Cymemex.Framework;

/// <summary>
/// フロアの拡張
/// </summary>
public static class FloorExtensions
{
  public static bool IsExpired(this Floor self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  public static bool CanBuy(this Floor self)
  {
    // Only the Coin and Dia kinds can pass; any other kind returns false regardless of balance.
    FloorKind kind = (FloorKind)self.kind;
    if (kind == FloorKind.Coin)
    {
      if (Core.I.App.user.Coin >= self.price)
      {
        return true;
      }
    }
    else if (kind == FloorKind.Dia)
    {
      if (Core.I.App.user.Dia >= self.price)
      {
        return true;
      }
    }

    return false;
  }
}
