/*
 * Turns one five-column positional row into a gift entry: integer category, item id and count,
 * then a message string.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  [Serializable]
  public class Gift : EntityBase
  {
    public int category;
    public int itemId;
    public int num;
    public string msg;

    public override void initWithList(IList list)
    {
      id = int.Parse(list[0].ToString());
      category = int.Parse(list[1].ToString());
      itemId = int.Parse(list[2].ToString());
      num = int.Parse(list[3].ToString());
      msg = list[4].ToString();
    }
  }
}
