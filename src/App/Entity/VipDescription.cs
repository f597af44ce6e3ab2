/*
 * Row type giving a name and a url string for each page id, read by initWithList from three
 * columns. The url is stored as given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Util;

namespace App.Entity
{
    // vip説明画面ページ
    [Serializable]
    public class VipDescription : EntityBase
    {
        public string name;
        public string url;

        public VipDescription()
            : base()
        {
        }

        public override void initWithList(IList list)
        {
            id = int.Parse(list[0].ToString());
            name = list[1].ToString();
            url = list[2].ToString();
        }
	}
}
