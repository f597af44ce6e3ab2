/*
 * Row type for one prize entry with category, itemId, num and a rate, parsed together with id from
 * five integer columns by initWithList. The rate is stored as given; nothing here checks rates
 * across rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // 景品テーブル景品
    [System.Serializable]
    public class RewardRelaxBear : EntityBase
    {
        public int category;
        public int itemId;
        public int num;
        public int rate;

        public RewardRelaxBear()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.category = int.Parse(list[1].ToString());
            this.itemId = int.Parse(list[2].ToString());
            this.num = int.Parse(list[3].ToString());
            this.rate = int.Parse(list[4].ToString());
        }
    }
}
