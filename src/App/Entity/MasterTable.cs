/*
 * Row type holding a name and an updateAt string for each id, read by initWithList from columns 0
 * to 2. Only the id is parsed; updateAt is stored as unparsed text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using App.Util;

namespace App.Entity
{
    using System = global::System;

    // マスタテーブル更新テーブル用アイテムクラス
    [System.Serializable]
    public class MasterTable : EntityBase
    {
        public string name;
        public string updateAt;

        public MasterTable()
            : base()
        {
        }

        public override void initWithList(System.Collections.IList list)
        {
            this.id = int.Parse(list[0].ToString());
            this.name = list[1].ToString();
            this.updateAt = list[2].ToString();
        }
        }
}
