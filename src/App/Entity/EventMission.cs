/*
 * Turns one eleven-column positional row into an event mission record; the description and the
 * trailing open/end dates are kept as strings, and everything else is parsed as int.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// イベントミッション
  /// </summary>
  [Serializable]
  public class EventMission : EntityBase
  {
    public int eventId;
    public int type;
    public int level;
    public int num;
    public string desc;
    public int rewardCategory;
    public int rewardId;
    public int rewardNum;
    public string openDate;
    public string endDate;

    public override void initWithList(IList list)
    {
      // Order here must match the column order of the source rows; a swapped pair of integer
      // columns loads without error into the wrong fields.
      id = int.Parse(list[0].ToString());
      eventId = int.Parse(list[1].ToString());
      type = int.Parse(list[2].ToString());
      level = int.Parse(list[3].ToString());
      num = int.Parse(list[4].ToString());
      desc = list[5].ToString();
      rewardCategory = int.Parse(list[6].ToString());
      rewardId = int.Parse(list[7].ToString());
      rewardNum = int.Parse(list[8].ToString());
      openDate = list[9].ToString();
		endDate = list[10].ToString();
    }
  }
}
