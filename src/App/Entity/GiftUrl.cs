/*
 * Turns one eight-column positional row into a gift record with a string key, reward category,
 * item, count, open/end dates and a message.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  [Serializable]
  public class GiftUrl : EntityBase
  {
    public string key;
    public int category;
    public int itemId;
    public int num;
    public string openDate;
    public string endDate;
    public string giftMessage;

    public override void initWithList(IList list)
    {
      id = int.Parse(list[0].ToString());
      // Kept as the raw cell text, not parsed.
      key = list[1].ToString();
      category = int.Parse(list[2].ToString());
      itemId = int.Parse(list[3].ToString());
      num = int.Parse(list[4].ToString());
      openDate = list[5].ToString();
      endDate = list[6].ToString();
      giftMessage = list[7].ToString();
    }
  }
}
