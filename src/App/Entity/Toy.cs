/*
 * Row type for a toy with themeId, name, isRecommend, openLevel, five stroke times for each of
 * Kuma, Kokuma and Tori, a sellPrice and one presentId per character. initWithList reads
 * twenty-four columns in fixed order and parses every column except name as an integer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // おもちゃマスター
    [System.Serializable]
    public class Toy : EntityBase
    {
        public int themeId;
        public string name;
        /// <summary>
        /// Kept as the raw integer from column 3, not turned into a bool.
        /// </summary>
        public int isRecommend;
        public int openLevel;
        public int strokeTime1Kuma;
        public int strokeTime2Kuma;
        public int strokeTime3Kuma;
        public int strokeTime4Kuma;
        public int strokeTime5Kuma;
        public int strokeTime1Kokuma;
        public int strokeTime2Kokuma;
        public int strokeTime3Kokuma;
        public int strokeTime4Kokuma;
        public int strokeTime5Kokuma;
        public int strokeTime1Tori;
        public int strokeTime2Tori;
        public int strokeTime3Tori;
        public int strokeTime4Tori;
        public int strokeTime5Tori;
        public int sellPrice;
        public int presentIdKuma;
        public int presentIdKokuma;
        public int presentIdTori;

        public Toy()
            : base()
        {
        }

        /// <summary>
        /// A row shorter than 24 columns throws partway through, after the earlier fields have
        /// already been written.
        /// </summary>
        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.themeId = int.Parse(list[1].ToString());
            this.name = list[2].ToString();
            this.isRecommend = int.Parse(list[3].ToString());
            this.openLevel = int.Parse(list[4].ToString());
            // Stroke times come in blocks of five per character: Kuma at columns 5 to 9, Kokuma at
            // 10 to 14 and Tori at 15 to 19. strokeTimeK of a block starting at column S is at
            // S+K-1, so strokeTime3Kokuma comes from column 12.
            this.strokeTime1Kuma = int.Parse(list[5].ToString());
            this.strokeTime2Kuma = int.Parse(list[6].ToString());
            this.strokeTime3Kuma = int.Parse(list[7].ToString());
            this.strokeTime4Kuma = int.Parse(list[8].ToString());
            this.strokeTime5Kuma = int.Parse(list[9].ToString());
            this.strokeTime1Kokuma = int.Parse(list[10].ToString());
            this.strokeTime2Kokuma = int.Parse(list[11].ToString());
            this.strokeTime3Kokuma = int.Parse(list[12].ToString());
            this.strokeTime4Kokuma = int.Parse(list[13].ToString());
            this.strokeTime5Kokuma = int.Parse(list[14].ToString());
            this.strokeTime1Tori = int.Parse(list[15].ToString());
            this.strokeTime2Tori = int.Parse(list[16].ToString());
            this.strokeTime3Tori = int.Parse(list[17].ToString());
            this.strokeTime4Tori = int.Parse(list[18].ToString());
            this.strokeTime5Tori = int.Parse(list[19].ToString());
            // sellPrice and the three presentIds follow the stroke-time blocks at columns 20 to
            // 23, in the same Kuma, Kokuma, Tori order.
            this.sellPrice = int.Parse(list[20].ToString());
            this.presentIdKuma = int.Parse(list[21].ToString());
            this.presentIdKokuma = int.Parse(list[22].ToString());
            this.presentIdTori = int.Parse(list[23].ToString());
        }
        }
}
