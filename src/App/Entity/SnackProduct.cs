/*
 * Row type giving an itemId, kind and coin and dia prices for one product, parsed from five
 * integer columns by initWithList. The row carries no dates of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Util;

namespace App.Entity
{
    // 飲み物各商品マスター
    [Serializable]
    public class SnackProduct : EntityBase
    {
        public int itemId;
        public int kind;
        public int priceCoin;
        public int priceDia;

        public SnackProduct()
            : base()
        {
        }

        public override void initWithList(IList list)
        {
            id = int.Parse(list[0].ToString());
            itemId = int.Parse(list[1].ToString());
            kind = int.Parse(list[2].ToString());
            priceCoin = int.Parse(list[3].ToString());
            priceDia = int.Parse(list[4].ToString());
        }
    }

}
