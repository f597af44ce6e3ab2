/*
 * Row type holding title, thumb, description, sceneName, tutorialImages and open and end dates for
 * each id. initWithList copies eight positional columns, and apart from id every field is stored
 * as the column's text without parsing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // ミニゲームマスタークラス
    [System.Serializable]
    public class Minigame : EntityBase
    {
        public string title;
        public string thumb;
        public string description;
        public string sceneName;
        public string tutorialImages;
        public string openDate;
        public string endDate;

        /// <summary>
        /// コンストラクタ
        /// </summary> 
        public Minigame()
            : base()
        {
        }

        /// <summary>
        /// Needs at least eight columns; a null cell throws on ToString before the remaining fields
        /// are assigned.
        /// </summary>
        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.title = list[1].ToString();
            this.thumb = list[2].ToString();
            this.description = list[3].ToString();
            this.sceneName = list[4].ToString();
            this.tutorialImages = list[5].ToString();
            this.openDate = list[6].ToString();
            this.endDate = list[7].ToString();
        }
    }
}
