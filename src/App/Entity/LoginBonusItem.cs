/*
 * Row type tying one grant to a parent record through loginBonusId, along with no, category,
 * itemId and num. initWithList reads six columns in that order after id and parses each with
 * int.Parse, so every cell must be integer text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;


    // ログインボーナス
    [System.Serializable]
    public class LoginBonusItem : EntityBase
    {
        public int loginBonusId;
        public int no;
        public int category;
        public int itemId;
        public int num;

        public LoginBonusItem()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.loginBonusId = int.Parse(list[1].ToString());
            this.no = int.Parse(list[2].ToString());
            this.category = int.Parse(list[3].ToString());
            this.itemId = int.Parse(list[4].ToString());
            this.num = int.Parse(list[5].ToString());
        }
    }
}
