/*
 * Turns one fourteen-column positional row into a floor master record with price, theme ratios,
 * stat bonuses and an event point bonus.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// フロアマスタ
  /// </summary>
  [Serializable]
  public class Floor : EntityBase
  {
    public string name;
    /// <summary>
    /// フロアの購入単位
    /// </summary>
    public int kind;
    public int price;
    public string openDate;
    public string endDate;
    /// <summary>
    /// フロアのテーマグループ
    /// </summary>
    public int themeGroup;
    public int themeAppealRatio;
    public int themeLivelinessRatio;
    public int themeOrderlinessRatio;
    public int appealBonus;
    public int livelinessBonus;
    public int orderlinessBonus;
    /// <summary>
    /// フロアの玩具のうち1つでも片づけている場合に足されるイベントポイントボーナス
    /// </summary>
    public int eventPointBonus;

    public override void initWithList(IList list)
    {
      id = int.Parse(list[0].ToString());
      name = list[1].ToString();
      // FloorExtensions.CanBuy casts this to FloorKind and compares price against coins or dia
      // accordingly; any other value makes the floor unbuyable there.
      kind = int.Parse(list[2].ToString());
      price = int.Parse(list[3].ToString());
      // Kept as strings; FloorExtensions.IsExpired passes them to CommonExpireCheck, where an
      // empty openDate counts as expired.
      openDate = list[4].ToString();
      endDate = list[5].ToString();
      themeGroup = int.Parse(list[6].ToString());
      themeAppealRatio = int.Parse(list[7].ToString());
      themeLivelinessRatio = int.Parse(list[8].ToString());
      themeOrderlinessRatio = int.Parse(list[9].ToString());
      appealBonus = int.Parse(list[10].ToString());
      livelinessBonus = int.Parse(list[11].ToString());
		orderlinessBonus = int.Parse(list[12].ToString());
		eventPointBonus = int.Parse(list[13].ToString());
    }
  }
}
