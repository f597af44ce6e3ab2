/*
 * Row type with attr, name, openLevel and sellPrice, read by initWithList from five columns. name
 * sits at column 2, after attr, whereas in most rows here it comes right after id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // 飲み物マスター
    [System.Serializable]
    public class Snack : EntityBase
    {
        public int attr;
        public string name;
        public int openLevel;
        public int sellPrice;

        public Snack()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.attr = int.Parse(list[1].ToString());
            this.name = list[2].ToString();
            this.openLevel = int.Parse(list[3].ToString());
            this.sellPrice = int.Parse(list[4].ToString());
        }
        }
}
