/*
 * Row type holding an id with an openDate and endDate pair, read by initWithList from three
 * columns. The dates stay as text, and no order between them is checked.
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
    public class PackProductSchedule : EntityBase
    {
        public string openDate;
        public string endDate;

        public PackProductSchedule()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.openDate = list[1].ToString();
            this.endDate = list[2].ToString();
        }
        }
}
