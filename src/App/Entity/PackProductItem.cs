/*
 * Row type for one line of a pack's contents, tied to its parent by packProductId and giving
 * category, itemId, num and addition. initWithList parses six integer columns in that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // 商品パックアイテムマスター
    [System.Serializable]
    public class PackProductItem : EntityBase
    {
        public int packProductId;
        public int category;
        public int itemId;
        public int num;
        public int addition;

        public PackProductItem()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.packProductId = int.Parse(list[1].ToString());
            this.category = int.Parse(list[2].ToString());
            this.itemId = int.Parse(list[3].ToString());
            this.num = int.Parse(list[4].ToString());

            // addition comes from column 5 and is stored apart from num, not added into it.
            this.addition = int.Parse(list[5].ToString());
        }
    }
}
