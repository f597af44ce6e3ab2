/*
 * Row type for a present with name, an isSpecial flag, rare, animeAssetBundleId, desc, galleryId,
 * sellPrice, failuePrice, two base values and hiddenInGallery. initWithList reads twelve columns
 * in fixed order.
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
    public class Present : EntityBase
    {
        public string name;

        public bool isSpecial;

        public int rare;
        public string animeAssetBundleId;
        public string desc;
        public int galleryId;
        public int sellPrice;
        public int failuePrice;
        public int appealBase;
        public int livelinessBase;
        /// <summary>
        /// Kept as the raw integer from column 11 and not turned into a bool the way isSpecial is.
        /// </summary>
        public int hiddenInGallery;

        public Present()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.name = list[1].ToString();
            // isSpecial is true only when column 2 parses to exactly 1. A value of 0, 2 or any
            // other integer gives false, and non-integer text still throws.
            this.isSpecial = int.Parse(list[2].ToString()) == 1;
            this.rare = int.Parse(list[3].ToString());
            this.animeAssetBundleId = list[4].ToString();
            this.desc = list[5].ToString();
            this.galleryId = int.Parse(list[6].ToString());
            this.sellPrice = int.Parse(list[7].ToString());
            this.failuePrice = int.Parse(list[8].ToString());
            this.appealBase = int.Parse(list[9].ToString());
            this.livelinessBase = int.Parse(list[10].ToString());
            this.hiddenInGallery = int.Parse(list[11].ToString());
        }
    }
}
