/*
 * Row type for a shop product with openLevel, category, itemId, kind, coin and dia prices and an
 * open/end date window. Its nine-column layout matches the first nine columns of InteriorShop but
 * has no interiorKind column.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // 商品マスター
    [System.Serializable]
    public class Product : EntityBase
    {
        public int openLevel;
        public int category;
        public int itemId;
        public int kind;
        public int priceCoin;
        public int priceDia;
        public string openDate;
        public string endDate;

        public Product()
            : base()
        {
        }

        /// <summary>
        /// The dates at columns 7 and 8 stay as strings; the other seven columns must be integer
        /// text.
        /// </summary>
        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.openLevel = int.Parse(list[1].ToString());
            this.category = int.Parse(list[2].ToString());
            this.itemId = int.Parse(list[3].ToString());
            this.kind = int.Parse(list[4].ToString());
            this.priceCoin = int.Parse(list[5].ToString());
            this.priceDia = int.Parse(list[6].ToString());
            this.openDate = list[7].ToString();
            this.endDate = list[8].ToString();
        }
        }
}
