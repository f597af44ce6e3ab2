/*
 * Turns one eight-column positional row into event info: a name plus three open/end pairs of date
 * strings, all left unparsed.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// イベント情報
  /// </summary>
  [Serializable]
  public class EventInfo : EntityBase
  {
    public string name;
    //イベント受付期間
    public string openDate;
    public string endDate;
    //ランキング掲示期間
    public string rankingOpenDate;
    public string rankingEndDate;
    //ランキング集計期間
    public string rankingcalcStartDate;
    public string rankingcalcEndDate;

    public override void initWithList(IList list)
    {
      // Column 0 is the id that Table also parses on its own for its id index.
      id = int.Parse(list[0].ToString());
      name = list[1].ToString();
      openDate = list[2].ToString();
      endDate = list[3].ToString();
      rankingOpenDate = list[4].ToString();
      rankingEndDate = list[5].ToString();
      rankingcalcStartDate = list[6].ToString();
		rankingcalcEndDate = list[7].ToString();
    }
  }
}
