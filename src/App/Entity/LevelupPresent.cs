/*
 * Row type pairing an id with a presentId; initWithList parses both from columns 0 and 1 with
 * int.Parse, which throws on a non-numeric cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // プレゼントマスター
    [System.Serializable]
    public class LevelupPresent : EntityBase
    {
        public int presentId;

        public LevelupPresent()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.presentId = int.Parse(list[1].ToString());
        }
    }
}
