/*
 * Adds hint affordability and hint currency helpers for puzzle rows, reading hintKind as
 * PuzzleKind and comparing with the user's coin or dia balance.
 */
using System;
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

/// <summary>
/// パズル玩具の拡張
/// </summary>
public static class PuzzleExtensions
{
  private static PuzzleKind EnumKind(int intKind)
  {
    return (PuzzleKind)Enum.ToObject(typeof(PuzzleKind), intKind);
  }

  public static bool CanBuyHint(this Puzzle self)
  {
    // Enum.ToObject does not reject undefined values; those match neither Coin nor Dia and return
    // false.
    var kind = (PuzzleKind)Enum.ToObject(typeof(PuzzleKind), self.hintKind);
    var price = self.hintPrice;
    if (kind == PuzzleKind.Coin)
    {
      if (Core.I.App.user.Coin >= price)
      {
        return true;
      }
    }
    else if (kind == PuzzleKind.Dia)
    {
      if (Core.I.App.user.Dia >= price)
      {
        return true;
      }
    }

    return false;
  }

	public static PuzzleKind GetHintKind(this Puzzle self)
	{
    return EnumKind(self.hintKind);
	}
}
