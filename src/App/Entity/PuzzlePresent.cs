/*
 * Row type for a puzzle present with name, rare, galleryId and three base values. initWithList
 * reads seven columns in InteriorItem's order with desc and openLevel left out, parsing every
 * column except name as an integer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // パズルプレゼントマスタークラス
    [System.Serializable]
    public class PuzzlePresent : EntityBase
    {
        public string name;
        public int rare;
        public int galleryId;
        public int appealBase;
        public int livelinessBase;
        public int orderlinessBase;

        public PuzzlePresent()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.name = list[1].ToString();
            this.rare = int.Parse(list[2].ToString());
            this.galleryId = int.Parse(list[3].ToString());
            this.appealBase = int.Parse(list[4].ToString());
            this.livelinessBase = int.Parse(list[5].ToString());
            this.orderlinessBase = int.Parse(list[6].ToString());
        }
    }
}
