/*
 * Row type for a shelf with floorId, shelfName and evaluateRatio. initWithList reads four columns
 * and parses every column except shelfName, at column 2, as an integer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // 棚マスターテーブル棚
    [System.Serializable]
    public class Shelf : EntityBase
    {
        public int floorId;
        public string shelfName;
        public int evaluateRatio;

        public Shelf()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.floorId = int.Parse(list[1].ToString());
            this.shelfName = list[2].ToString();
            this.evaluateRatio = int.Parse(list[3].ToString());
        }
        }
}
