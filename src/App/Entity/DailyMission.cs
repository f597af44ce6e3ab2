/*
 * Turns one fifteen-column positional master row into a daily mission record; the open and end
 * date strings stay unparsed until DailyMissionExtensions.IsExpired hands them to
 * CommonExpireCheck.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// デイリーミッション
  /// </summary>
  [Serializable]
  public class DailyMission : EntityBase
  {
    public int groupId;
    public int type;
    public int num;
    public string desc;
    public int rate;
    public int rewardCategory;
    public int rewardId;
    public int rewardNum;
    public int rewardOpenLevel;
    public int clearLimit;
    public int roomLevel;
    public string openDate;
    public string endDate;
    public string image;

    public override void initWithList(IList list)
    {
      // Columns are read strictly by position, so a row shorter than fifteen entries makes the
      // list indexer throw, and a non-integer cell in a numeric column throws FormatException.
      id = int.Parse(list[0].ToString());
      groupId = int.Parse(list[1].ToString());
      type = int.Parse(list[2].ToString());
      num = int.Parse(list[3].ToString());
      desc = list[4].ToString();
      rate = int.Parse(list[5].ToString());
      rewardCategory = int.Parse(list[6].ToString());
      rewardId = int.Parse(list[7].ToString());
      rewardNum = int.Parse(list[8].ToString());
      rewardOpenLevel = int.Parse(list[9].ToString());
      clearLimit = int.Parse(list[10].ToString());
      roomLevel = int.Parse(list[11].ToString());
      openDate = list[12].ToString();
      endDate = list[13].ToString();
			image = list[14].ToString();
    }
  }
}
