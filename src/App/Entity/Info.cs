/*
 * Turns one positional row into a notice record and decides which platforms a Platform value
 * covers. Rows may have seven or eight columns; with seven, the notice targets Platform.All.
 * PlatformExtensions maps each combined Platform value to per-platform yes/no answers, with All
 * answering true for every check.
 */
using System;
using System.Collections;

namespace App.Entity
{
  [Serializable]
  public class Info : EntityBase
  {
    public int category;
    public string title;
    public string desc;
    public int isTopic;
    public string openDate;
    public string endDate;
    public int platform;

    public override void initWithList(IList list)
    {
      id = int.Parse(list[0].ToString());
      category = int.Parse(list[1].ToString());
      title = list[2].ToString();
      desc = list[3].ToString();
      isTopic = int.Parse(list[4].ToString());
      openDate = list[5].ToString();
      endDate = list[6].ToString();
      // The platform column is optional so that seven-column rows still load; e.g. a row of length
      // 7 sets platform to (int)Platform.All, while an eighth cell of 2 is stored as 2.
      if (list.Count > 7)
      {
        platform = int.Parse(list[7].ToString());
      }
      else
      {
        platform = (int)Entity.Platform.All;
      }
    }
  }

  /// <summary>
  /// 通知先プラットフォーム
  /// </summary>
  public static class PlatformExtensions
  {
    public static bool IsIOS(this Entity.Platform self)
    {
      if (self == Entity.Platform.All
        || self == Entity.Platform.iOS
        || self == Entity.Platform.iOSAndroid
        || self == Entity.Platform.iOSAndroidAu)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public static bool IsAndroid(this Entity.Platform self)
    {
      if (self == Entity.Platform.All
        || self == Entity.Platform.Android
        || self == Entity.Platform.iOSAndroid
        || self == Entity.Platform.AndroidAndroidAu)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public static bool IsAndroidAu(this Entity.Platform self)
    {
      // Au matches here on its own, while the Android check above does not accept Au.
      if (self == Entity.Platform.All
        || self == Entity.Platform.Au
        || self == Entity.Platform.iOSAndroidAu
        || self == Entity.Platform.AndroidAndroidAu)
      {
        return true;
      }
      else
      {
        return false;
      }
    }
  }
}
