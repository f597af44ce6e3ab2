/*
 * Turns one seven-column positional row into a gacha master record with display order, currency
 * kind, price and open/end date strings.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// ガチャマスタ
  /// </summary>
  [Serializable]
  public class Gacha : EntityBase
  {
    public string name;
    public int order;
    public int kind;
    public int price;
    public string openDate;
    public string endDate;

    public override void initWithList(IList list)
    {
      id = int.Parse(list[0].ToString());
      name = list[1].ToString();
      order = int.Parse(list[2].ToString());
      // GachaExtensions.IsDia reads this as a ShopController.CurrencyKind.
      kind = int.Parse(list[3].ToString());
      price = int.Parse(list[4].ToString());
      openDate = list[5].ToString();
      endDate = list[6].ToString();
    }
  }
}
