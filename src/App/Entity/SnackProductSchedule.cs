/*
 * Row type for a dated schedule holding up to four product ids between openDate and endDate.
 * initWithList reads six fixed columns, keeps the dates as text and parses the product ids as
 * integers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Util;

namespace App.Entity
{
    // 飲み物スケジュールマスター
    [Serializable]
    public class SnackProductSchedule : EntityBase
    {
        public string openDate;
        public string endDate;
        public int productId1;
        public int productId2;
        public int productId3;
        public int productId4;

        public SnackProductSchedule()
            : base()
        {
        }

        public override void initWithList(IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.openDate = list[1].ToString();
            this.endDate = list[2].ToString();
            this.productId1 = int.Parse(list[3].ToString());
            this.productId2 = int.Parse(list[4].ToString());
            this.productId3 = int.Parse(list[5].ToString());

            // Six-column rows are accepted; only the seventh column is optional, and when it is
            // present it must parse as an integer.
            if (list.Count > 6)
            {
                this.productId4 = int.Parse(list[6].ToString());
            }
            else
            {
                // When the column is absent the fallback is 0, meaning no fourth product.
                this.productId4 = 0;
            }
        }
    }


}
