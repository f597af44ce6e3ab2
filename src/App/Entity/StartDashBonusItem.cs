/*
 * Row type for one grant keyed by day, with category, itemId and num; initWithList parses five
 * integer columns. Nothing here enforces one row per day.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // スタートダッシュボーナス登録日を0日とした、何日目のログインかを表すテーブル
    [System.Serializable]
    public class StartDashBonusItem : EntityBase
    {
        public int day;
        public int category;
        public int itemId;
        public int num;

        public StartDashBonusItem()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.day = int.Parse(list[1].ToString());
            this.category = int.Parse(list[2].ToString());
            this.itemId = int.Parse(list[3].ToString());
            this.num = int.Parse(list[4].ToString());
        }
    }
}
