/*
 * Shop list entry built on UI_ShopItemBase. It adds an attribute icon and event, new and recommend
 * badges. It also stores galleryId and haveNum for callers to read.
 */
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_ShopItem : UI_ShopItemBase
	{
		[Header("Private Reference")]
		[SerializeField]
		private UI_AttrIcon objIcon;
		[SerializeField]
		protected GameObject objEvent;
		[SerializeField]
		protected GameObject objNew;
		[SerializeField]
		private GameObject objRecommend;
		[SerializeField]
		private GameObject objRecommend2;
		private int _recommend;
		public int galleryId
		{
			get;
			set;
		}
		public int haveNum
		{
			get;
			set;
		}
		/// <summary>
		/// Overrides the base auto-property and stores the attribute in the icon component instead.
		/// </summary>
		public override AppMain.CharaAttr CharaAttr
		{
			get
			{
				return this.objIcon.CharaAttr;
			}
			set
			{
				this.objIcon.CharaAttr = value;
			}
		}
		public bool Event
		{
			get
			{
				return this.objEvent.activeSelf;
			}
			set
			{
				this.objEvent.SetActive(value);
			}
		}
		public bool New
		{
			get
			{
				return this.objNew.activeSelf;
			}
			set
			{
				this.objNew.SetActive(value);
			}
		}
		public int Recommend
		{
			get
			{
				return this._recommend;
			}
			set
			{
				// Clears both badges first. A value of 1 shows objRecommend and 2 shows
				// objRecommend2; any other value is still stored but leaves both hidden.
				this._recommend = value;
				this.objRecommend.SetActive(false);
				this.objRecommend2.SetActive(false);
				if (value == 1)
				{
					this.objRecommend.SetActive(true);
					return;
				}
				if (value == 2)
				{
					this.objRecommend2.SetActive(true);
				}
			}
		}
	}
}
