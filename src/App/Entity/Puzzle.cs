/*
 * Row type holding three price/kind pairs plus a hint price and hint kind. initWithList parses
 * nine integer columns: id, then price1 to price3, then kind1 to kind3, then hintPrice and
 * hintKind. So priceN sits at column N and kindN at column N+3, e.g. kind2 at column 5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // パズルマスタークラス
    [System.Serializable]
    public class Puzzle : EntityBase
    {
        public int price1;
        public int price2;
        public int price3;
        public int kind1;
        public int kind2;
        public int kind3;
        public int hintPrice;
        public int hintKind;

        public Puzzle()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.price1 = int.Parse(list[1].ToString());
            this.price2 = int.Parse(list[2].ToString());
            this.price3 = int.Parse(list[3].ToString());
            this.kind1 = int.Parse(list[4].ToString());
            this.kind2 = int.Parse(list[5].ToString());
            this.kind3 = int.Parse(list[6].ToString());
            this.hintPrice = int.Parse(list[7].ToString());
            this.hintKind = int.Parse(list[8].ToString());
        }
    }
}
