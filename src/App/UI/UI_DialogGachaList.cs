/*
 * Lists what a gacha can give in a scrolling view. InitList hooks the scroll's row callback,
 * stores the gacha id, and then assigns the map from gacha id to gacha item ids. The map's setter
 * sizes the scroll to that gacha's item count. For each row the scroll reports, OnGachaItemChanged
 * looks up the master gacha item and toy, then fills in names, character attributes and
 * thumbnails.
 */
namespace App.UI
{
	using global::System;
    using global::System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Cymemex.Framework;

    /// <summary>
    /// ダイアログ：ガチャ内容確認
    /// </summary>
    public class UI_DialogGachaList : UI_Dialog
    {
		[Header("Private Reference")]
		[SerializeField]
		private UI_ScrollExt scrExt;

        public int gachaId { get; set; }
		public Dictionary<int, List<int>> _gachaItemList { get; set; }
        public Dictionary<int, List<int>> GachaItemList
		{
			get { return this._gachaItemList; }
			set
			{
				this._gachaItemList = value;
				// An id missing from the map gives an empty list instead of an error.
				if (this._gachaItemList.ContainsKey(gachaId))
				{
					this.scrExt.Initialize(this._gachaItemList[gachaId].Count);
				}
				else
				{
					this.scrExt.Initialize(0);
				}
			}
		}

        private void Awake()
        {
            // The id stays -1 until InitList assigns a real one.
            this.gachaId = -1;
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

		public void InitList(int id, Dictionary<int, List<int>> list)
		{
			this.scrExt.OnChanged = this.OnGachaItemChanged;
			// gachaId must be set before GachaItemList, because the setter reads it to choose the
			// row count.
			gachaId = id;
			GachaItemList = list;
		}

		public void OnGachaItemChanged(int index, GameObject obj)
		{
			// index is the row position, and the map value is the list of gacha item ids for the
			// current gacha.
			var info = Core.I.App.master.gachaItems[GachaItemList[gachaId][index]];

			UI_GachaListItem item = obj.GetComponent<UI_GachaListItem>();

			var toy = Core.I.App.master.toys[info.itemId];
			item.Name = toy.name;
			item.NameToy = toy.name;
			// Each nonzero present id adds its flag, so a toy with Kuma and Tori ids gets
			// Kuma|Tori.
			AppMain.CharaAttr charaAttr = AppMain.CharaAttr.None;
			if (toy.presentIdKuma != 0)
				charaAttr |= AppMain.CharaAttr.Kuma;
			if (toy.presentIdKokuma != 0)
				charaAttr |= AppMain.CharaAttr.Kokuma;
			if (toy.presentIdTori != 0)
				charaAttr |= AppMain.CharaAttr.Tori;
			item.CharaAttr = charaAttr;
			Core.I.App.assetBundleController.LoadToyThumb(toy.id, s => 
			{
				item.ThumbToy.sprite = s;
			});

			// The first nonzero id, checked in Kuma, Kokuma, Tori order, picks the present to
			// show. If all three are zero, the lookup uses -1.
			var presentId = -1;
			if (toy.presentIdKuma != 0)
				presentId = toy.presentIdKuma;
			else if (toy.presentIdKokuma != 0)
				presentId = toy.presentIdKokuma;
			else if (toy.presentIdTori != 0)
				presentId = toy.presentIdTori;
			var present = Core.I.App.master.presents[presentId];
			item.NamePresent = present.name;
			Core.I.App.assetBundleController.LoadPresentThumb(present.id, s => 
			{
				item.ThumbPresent.sprite = s;
			});
		}
    }
}
