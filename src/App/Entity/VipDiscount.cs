/*
 * Row type for a discounted item with name, kind, productId, weekly and monthly prices with their
 * image names, and an open/end window kept as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Util;

namespace App.Entity
{

    // VIP割引商品
    [Serializable]
    public class VipDiscount : EntityBase
    {
        public string name;
        public int kind;
        public int productId;
        public int priceWeek;
        public int priceMonth;
        public string priceWeekImageName;
        public string priceMonthImageName;
        public string openDate;
        public string endDate;


        public VipDiscount()
            : base()
        {
        }

        /// <summary>
        /// Reads ten columns. productId is parsed here as an int, unlike Vip and Subscription where
        /// it is a string, so non-numeric text throws FormatException.
        /// </summary>
        public override void initWithList(IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.name = list[1].ToString();
            this.kind = int.Parse(list[2].ToString());
            this.productId = int.Parse(list[3].ToString());
            this.priceWeek = int.Parse(list[4].ToString());
            this.priceMonth = int.Parse(list[5].ToString());
            this.priceWeekImageName = list[6].ToString();
            this.priceMonthImageName = list[7].ToString();
            this.openDate = list[8].ToString();
            this.endDate = list[9].ToString();
        }
	}
}
