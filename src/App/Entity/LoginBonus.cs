/*
 * Row type for a named entry with open and end dates, filled by initWithList from four positional
 * columns. Only the id in column 0 is parsed as an integer; name and both dates stay as the
 * strings given.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // ログインボーナス
    [System.Serializable]
    public class LoginBonus : EntityBase
    {
        public string name;
        public string openDate;
        public string endDate;

        public LoginBonus()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.name = list[1].ToString();
            this.openDate = list[2].ToString();
            this.endDate = list[3].ToString();
        }
    }
}
