/*
 * Row type giving a name and an integer eventPointRatio for each id, read by initWithList from
 * three columns. The ratio is stored as given, without scaling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // テーマグループ
    [System.Serializable]
    public class ThemeGroup : EntityBase
    {
        public string name;
        public int eventPointRatio;

        public ThemeGroup()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.name = list[1].ToString();
            this.eventPointRatio = int.Parse(list[2].ToString());
        }
    }
}
