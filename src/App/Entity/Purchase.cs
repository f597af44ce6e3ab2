/*
 * Row type for a paid-currency bundle with num, addition, price, desc, productId and two image
 * names, read from eight columns by initWithList. auId is not stored; it is computed from
 * productId each time it is read, through a fixed switch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // 課金ポイント購入金額アイテムマスターマスター
    [System.Serializable]
    public class Purchase : EntityBase
    {
        public int num;
        public int addition;
        public int price;
        public string desc;
        public string productId;
        public string image;
        public string thumb;

        /// <summary>
        /// Maps each of six known productId strings to a fixed code. The match is exact and
        /// case-sensitive.
        /// </summary>
        public string auId
        {
            get
            {
                switch (productId)
                {
                    case "jp.co.meltarix.rilakkuma.atsumete05": return "I222080000007";
                    case "jp.co.meltarix.rilakkuma.atsumete25": return "I222080000008";
                    case "jp.co.meltarix.rilakkuma.atsumete50": return "I222080000009";
                    case "jp.co.meltarix.rilakkuma.atsumete150": return "I222080000010";
                    case "jp.co.meltarix.rilakkuma.atsumete250": return "I222080000011";
                    case "jp.co.meltarix.rilakkuma.atsumete500": return "I222080000012";
                }

                // Any other productId, including null, falls through to an empty string instead of
                // throwing.
                return string.Empty;
            }
        }

        public Purchase()
            : base()
        {

        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.num = int.Parse(list[1].ToString());
            this.addition = int.Parse(list[2].ToString());
            this.price = int.Parse(list[3].ToString());
            this.desc = list[4].ToString();

            this.productId = list[5].ToString();
            this.image = list[6].ToString();
            this.thumb = list[7].ToString();
        }
    }
}
