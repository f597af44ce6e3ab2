/*
 * Row type for one item a subscription grants, tied to its parent by subscriptionId, with no,
 * category, itemId and num. initWithList parses six integer columns in the same layout as
 * LoginBonusItem, with subscriptionId in place of loginBonusId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // 定期購入アイテムマスター
    [System.Serializable]
    public class SubscriptionItem : EntityBase
    {
        public int subscriptionId;
        public int no;
        public int category;
        public int itemId;
        public int num;

        public SubscriptionItem()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.subscriptionId = int.Parse(list[1].ToString());
            this.no = int.Parse(list[2].ToString());
            this.category = int.Parse(list[3].ToString());
            this.itemId = int.Parse(list[4].ToString());
            this.num = int.Parse(list[5].ToString());
        }
    }
}
