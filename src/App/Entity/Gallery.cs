/*
 * Turns one eight-column positional row into a gallery record with two date ranges: one for the
 * gallery itself and one for its event theme.
 */
using System;
using System.Collections;
using UnityEngine;

namespace App.Entity
{
  /// <summary>
  /// ギャラリーマスタ
  /// </summary>
  [Serializable]
  public class Gallery : EntityBase
  {
    public string name;
    public string image;
    // ギャラリーの開催期間
    public string openDate;
    public string endDate;
    // イベントテーマの開催期間
    public string openEventDate;
    public string endEventDate;
    public int themeGroupId;

    public override void initWithList(IList list)
    {
      id = int.Parse(list[0].ToString());
      name = list[1].ToString();
      image = list[2].ToString();
      openDate = list[3].ToString();
      endDate = list[4].ToString();
      // GalleryExtensions checks these with IsExpiredEvent and orders galleries on openEventDate
      // with CompareOpenEvent.
      openEventDate = list[5].ToString();
      endEventDate = list[6].ToString();
      themeGroupId = int.Parse(list[7].ToString());
    }
  }
}
