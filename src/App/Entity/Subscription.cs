/*
 * Row type for a subscription offer with name, open/end dates, price, productId, auId and two
 * image names. initWithList reads nine columns and parses only id and price as integers. Here auId
 * is read from column 6, whereas Purchase derives it from productId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    [System.Serializable]
    public class Subscription : EntityBase
    {
        public string name;
        public string openDate;
        public string endDate;

        public int price;
        public string productId;
        public string auId;
        public string thumb;
        public string detailedImage;

        public Subscription()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());

            this.name = list[1].ToString();
            this.openDate = list[2].ToString();
            this.endDate = list[3].ToString();
            this.price = int.Parse(list[4].ToString());
            this.productId = list[5].ToString();
            this.auId = list[6].ToString();
            this.thumb = list[7].ToString();
            this.detailedImage = list[8].ToString();

        }
    }
}
