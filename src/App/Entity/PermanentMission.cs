/*
 * Row type for a mission definition with type, level, num, desc text, and a reward given by
 * rewardCategory, rewardId, rewardNum and rewardOpenLevel, plus an openDate and endDate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // 常設ミッションマスタークラス
    [System.Serializable]
    public class PermanentMission : EntityBase
    {
        public int type;
        public int level;
        public int num;
        public string desc;
        public int rewardCategory;
        public int rewardId;
        public int rewardNum;
        public int rewardOpenLevel;
        public string openDate;
        public string endDate;

        /// <summary>
        /// コンストラクタ
        /// </summary> 
        public PermanentMission()
            : base()
        {
        }

        /// <summary>
        /// Reads eleven columns. Columns 0 to 3 and 5 to 8 are parsed as integers, while desc at
        /// column 4 and the dates at 9 and 10 are kept as strings, so text in a numeric slot throws
        /// FormatException.
        /// </summary>
        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.type = int.Parse(list[1].ToString());
            this.level = int.Parse(list[2].ToString());
            this.num = int.Parse(list[3].ToString());
            this.desc = list[4].ToString();
            this.rewardCategory = int.Parse(list[5].ToString());
            this.rewardId = int.Parse(list[6].ToString());
            this.rewardNum = int.Parse(list[7].ToString());
            this.rewardOpenLevel = int.Parse(list[8].ToString());
            this.openDate = list[9].ToString();
            this.endDate = list[10].ToString();
        }
    }
}
