/*
 * Turns one positional master row into a comeback bonus record, keeping its open and end dates as
 * raw, unparsed strings.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// 復帰ボーナス
  /// </summary>
  [Serializable]
  public class ComebackBonus : EntityBase
  {
    public string name;
    public string openDate;
    public string endDate;
    public int receivableDate;

    public override void initWithList(IList list)
    {
      id = int.Parse(list[0].ToString());
      name = list[1].ToString();
      openDate = list[2].ToString();
      endDate = list[3].ToString();
      // Throws FormatException if this cell is not an integer string.
      receivableDate = int.Parse(list[4].ToString());
    }
  }
}
