/*
 * Row type for a message with a category and an open/end date window. initWithList reads five
 * columns, parsing id and category as integers and keeping message and both dates as text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // SNSメッセージマスター
    [System.Serializable]
    public class Sns : EntityBase
    {
        public int category;
        public string message;
        public string openDate;
        public string endDate;

        public Sns()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());

            this.category = int.Parse(list[1].ToString());
            this.message = list[2].ToString();
            this.openDate = list[3].ToString();
            this.endDate = list[4].ToString();
        }
        }
}
