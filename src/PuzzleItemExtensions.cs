/*
 * Adds window checks, reward-kind conversions and rarity-based pricing for puzzle items. Price and
 * currency kind come from the first row of the puzzle master table, chosen by the item's rarity,
 * and CanBuy compares that price with the matching balance.
 */
using System;
using App.Entity;
using Cymemex.Framework;
using UnityEngine;

/// <summary>
/// パズルアイテムの拡張
/// </summary>
public static class PuzzleItemExtensions
{
  public static bool IsExpired(this PuzzleItem self, DateTime currentDate)
  {
    return CommonExpireCheck.IsExpired(currentDate, self.openDate, self.endDate);
  }

  private static PuzzleKind EnumKind(int intKind)
  {
    return (PuzzleKind)Enum.ToObject(typeof(PuzzleKind), intKind);
  }

  public static PuzzleKind EasyKindToEnum(this PuzzleItem self)
  {
    return PuzzleItemExtensions.EnumKind(self.easyRewardKind);
  }

  public static PuzzleKind NormalKindToEnum(this PuzzleItem self)
  {
    return PuzzleItemExtensions.EnumKind(self.normalRewardKind);
  }
  public static PuzzleKind HardKindToEnum(this PuzzleItem self)
  {
    return PuzzleItemExtensions.EnumKind(self.hardRewardKind);
  }

  public static int GetPriceByRarity(this PuzzleItem self)
  {
    // Uses position 0, not an id, so an empty puzzle table throws here.
    var puzzle = Core.I.App.master.puzzle.GetByIndex(0);
    // Rarity 1 uses price1, 2 uses price2, and every other value, such as 0 or 4, falls to price3.
    if (self.rarity == 1)
    {
      return puzzle.price1;
    }
    else if (self.rarity == 2)
    {
      return puzzle.price2;
    }
    else
    {
      return puzzle.price3;
    }
  }

  public static PuzzleKind GetKindByRarity(this PuzzleItem self)
  {
    var puzzle = Core.I.App.master.puzzle.GetByIndex(0);
    if (self.rarity == 1)
    {
      return PuzzleItemExtensions.EnumKind(puzzle.kind1);
    }
    else if (self.rarity == 2)
    {
      return PuzzleItemExtensions.EnumKind(puzzle.kind2);
    }
    else
    {
      return PuzzleItemExtensions.EnumKind(puzzle.kind3);
    }
  }

  public static bool CanBuy(this PuzzleItem self)
  {
    var price = self.GetPriceByRarity();
    // Price and kind come from the same rarity branch, so they always describe the same tier.
    var kind = self.GetKindByRarity();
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
}
