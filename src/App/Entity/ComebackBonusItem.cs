/*
 * Turns one positional master row into a comeback bonus reward entry; all six columns are
 * integers, read in field order starting with the id at column 0.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// 復帰ボーナスアイテム
  /// </summary>
  [Serializable]
  public class ComebackBonusItem : EntityBase
  {
    public int comebackBonusId;
    public int day;
    public int category;
    public int itemId;
    public int num;

    public override void initWithList(IList list)
    {
      id = int.Parse(list[0].ToString());
      comebackBonusId = int.Parse(list[1].ToString());
      day = int.Parse(list[2].ToString());
      category = int.Parse(list[3].ToString());
      itemId = int.Parse(list[4].ToString());
      num = int.Parse(list[5].ToString());
    }
  }
}
