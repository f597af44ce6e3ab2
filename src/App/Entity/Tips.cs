/*
 * Row type holding a title and desc for each id. initWithList reads three columns and parses only
 * the id, so the text columns may hold any string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // ヒント
    [System.Serializable]
    public class Tips : EntityBase
    {
        public string title;
        public string desc;

        public Tips()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.title = list[1].ToString();
            this.desc = list[2].ToString();
        }
    }
}
