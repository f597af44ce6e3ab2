/*
 * Row type holding a time value and three rate fields. initWithList reads id, time and two of the
 * rates from columns 0 to 3.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // 景品ポップアップマスタクラス
    [System.Serializable]
    public class PopUpRelaxBear : EntityBase
    {
        public int time;
        public int popRelaxBearRate;
        public int popSmallRelaxBearRate;
        public int popChirashiRate;

        public PopUpRelaxBear()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.time = int.Parse(list[1].ToString());
            this.popRelaxBearRate = int.Parse(list[2].ToString());
            this.popSmallRelaxBearRate = int.Parse(list[3].ToString());

            // popChirashiRate is not read from the row; it is set to 100 for every record,
            // whatever the list holds.
            this.popChirashiRate = 100;
        }
    }
}
