/*
 * Row type for a puzzle item with name, rarity, a reward amount and a reward kind for each of
 * easy, normal and hard, and an open/end date window kept as strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // パズルアイテムマスタークラス
    [System.Serializable]
    public class PuzzleItem : EntityBase
    {
        public string name;
        public int rarity;
        public int easyReward;
        public int normalReward;
        public int hardReward;
        public int easyRewardKind;
        public int normalRewardKind;
        public int hardRewardKind;
        public string openDate;
        public string endDate;

        public PuzzleItem()
            : base()
        {
        }

        /// <summary>
        /// Reads eleven columns. The three rewards at columns 3 to 5 come before the three kinds at
        /// 6 to 8, so easyRewardKind is read from column 6, three places after easyReward, not from
        /// the next column.
        /// </summary>
        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.name = list[1].ToString();
            this.rarity = int.Parse(list[2].ToString());
            this.easyReward = int.Parse(list[3].ToString());
            this.normalReward = int.Parse(list[4].ToString());
            this.hardReward = int.Parse(list[5].ToString());
            this.easyRewardKind = int.Parse(list[6].ToString());
            this.normalRewardKind = int.Parse(list[7].ToString());
            this.hardRewardKind = int.Parse(list[8].ToString());
            this.openDate = list[9].ToString();
            this.endDate = list[10].ToString();
        }
        }
}
