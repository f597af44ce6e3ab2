/*
 * Holds two row types, InteriorItem and InteriorShop, each filled by initWithList from one
 * positional list of column values. Every column is turned into text with ToString, and numeric
 * fields are then parsed with int.Parse, so a non-numeric cell throws FormatException. A missing
 * element or short list throws before later fields are set. In both classes id is inherited from
 * EntityBase and comes from column 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // インテリア内アイテムマスター
    [System.Serializable]
    public class InteriorItem : EntityBase
    {
        public string name;
        public int rare;
        public string desc;
        public int galleryId;
        public int appealBase;
        public int livelinessBase;
        public int orderlinessBase;
        public int openLevel;

        public InteriorItem()
            : base()
        {
        }

        /// <summary>
        /// Needs at least nine columns in the order id, name, rare, desc, galleryId, appealBase,
        /// livelinessBase, orderlinessBase, openLevel. Fields are assigned in that order, so a
        /// failure partway leaves the earlier fields already written.
        /// </summary>
        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.name = list[1].ToString();
            this.rare = int.Parse(list[2].ToString());
            this.desc = list[3].ToString();
            this.galleryId = int.Parse(list[4].ToString());
            this.appealBase = int.Parse(list[5].ToString());
            this.livelinessBase = int.Parse(list[6].ToString());
            this.orderlinessBase = int.Parse(list[7].ToString());
            this.openLevel = int.Parse(list[8].ToString());

        }
    }

    // インテリア内商品マスター
    [System.Serializable]
    public class InteriorShop : EntityBase
    {
        public int openLevel;
        public int category;
        public int itemId;
        public int kind;
        public int priceCoin;
        public int priceDia;
        public string openDate;
        public string endDate;

        public int interiorKind;

        public InteriorShop()
            : base()
        {
        }



        /// <summary>
        /// Needs at least ten columns; openDate and endDate are kept as raw strings and are not
        /// parsed here.
        /// </summary>
        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.openLevel = int.Parse(list[1].ToString());
            this.category = int.Parse(list[2].ToString());
            this.itemId = int.Parse(list[3].ToString());
            this.kind = int.Parse(list[4].ToString());
            this.priceCoin = int.Parse(list[5].ToString());
            this.priceDia = int.Parse(list[6].ToString());
            this.openDate = list[7].ToString();
            this.endDate = list[8].ToString();

            // interiorKind comes from the last column, index 9, after the two date strings.
            this.interiorKind = int.Parse(list[9].ToString());
        }
    }
}
