/*
 * Row type for a pack with name, kind, price, limit and an open/end date window, plus optional
 * image names, productId and auId. initWithList always reads the first seven columns and reads the
 * remaining five only when the list has more than seven.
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
    public class PackProduct : EntityBase
    {
        public string name;
        public int kind;
        public int price;
        public int limit;
        public string openDate;
        public string endDate;

        public string bannerImage;
        public string buttonImage;
        public string confirmImage;

        public string productId;
        public string auId;

        public PackProduct()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());

            this.name = list[1].ToString();
            this.kind = int.Parse(list[2].ToString());
            this.price = int.Parse(list[3].ToString());
            this.limit = int.Parse(list[4].ToString());
            this.openDate = list[5].ToString();
            this.endDate = list[6].ToString();

            // With exactly seven columns, the image and identifier fields stay null. With eight to
            // eleven columns this block indexes past the end and throws, so a row must carry
            // either 7 or at least 12 values.
            if (list.Count > 7)
            {
                this.bannerImage = list[7].ToString();
                this.buttonImage = list[8].ToString();
                this.confirmImage = list[9].ToString();
                this.productId = list[10].ToString();
                this.auId = list[11].ToString();
            }

        }
    }
}
