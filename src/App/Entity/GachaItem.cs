/*
 * Turns one six-column positional row into a gacha item entry carrying its gacha and item ids, an
 * integer rate and open/end date strings.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// ガチャアイテムマスタ
  /// </summary>
  [Serializable]
  public class GachaItem : EntityBase
  {
    public int gachaId;
    public int itemId;
    public int rate;
    public string openDate;
    public string endDate;

    public override void initWithList(IList list)
    {
      id = int.Parse(list[0].ToString());
      gachaId = int.Parse(list[1].ToString());
      itemId = int.Parse(list[2].ToString());
      rate = int.Parse(list[3].ToString());
      // GachaItemExtensions.IsExpired checks these two strings through CommonExpireCheck.
      openDate = list[4].ToString();
      endDate = list[5].ToString();
    }
  }
}
