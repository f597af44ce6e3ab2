/*
 * Row type with a presentId, three goods ids and five stroke times. initWithList parses ten
 * integer columns in fixed order.
 */
using App.Util;
using System;
using System.Collections.Generic;

namespace App.Entity
{
    using System = global::System;
    using global::System.Collections.Generic;
    using MiniJSON;

    using App.Util;

    // スペシャル
    [Serializable]
    public class Special : EntityBase
    {
        public int presentId;
        public int goodsIdKuma;
        public int goodsIdKokuma;
        public int goodsIdTori;
        public int strokeTime1;
        public int strokeTime2;
        public int strokeTime3;
        public int strokeTime4;
        public int strokeTime5;

        public Special()
            : base()
        {

        }

        /// <summary>
        /// All ten columns must be integer text. strokeTimeK is read from column K+4, so
        /// strokeTime3 comes from column 7.
        /// </summary>
        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.presentId = int.Parse(list[1].ToString());
            this.goodsIdKuma = int.Parse(list[2].ToString());
            this.goodsIdKokuma = int.Parse(list[3].ToString());
            this.goodsIdTori = int.Parse(list[4].ToString());
            this.strokeTime1 = int.Parse(list[5].ToString());
            this.strokeTime2 = int.Parse(list[6].ToString());
            this.strokeTime3 = int.Parse(list[7].ToString());
            this.strokeTime4 = int.Parse(list[8].ToString());
            this.strokeTime5 = int.Parse(list[9].ToString());
        }
    }
}
