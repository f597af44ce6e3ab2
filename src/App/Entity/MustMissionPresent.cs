/*
 * Row type linking a missionId to a presentId under its own id. initWithList parses three integer
 * columns in the order id, missionId, presentId and throws on a non-numeric cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // ミッションプレゼント
    [System.Serializable]
    public class MustMissionPresent : EntityBase
    {
        public int missionId;
        public int presentId;

        public MustMissionPresent()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.missionId = int.Parse(list[1].ToString());
            this.presentId = int.Parse(list[2].ToString());
        }
        }
}
