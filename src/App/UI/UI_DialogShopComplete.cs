/*
 * Purchase-complete dialog for a shop item. Callers fill the thumbnail, attribute icon and name
 * through properties that pass straight to the serialized UI references. OnButtonPlaceClick
 * forwards the place button press to the OnPlace callback.
 */
using Cymemex.Framework;
using Cymemex.Library;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_DialogShopComplete : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField]
		private Image imageThumb;
		[SerializeField]
		private UI_AttrIcon objIcon;
		[SerializeField]
		private Text textName;
		public Action OnPlace
		{
			get;
			set;
		}
		/// <summary>
		/// The setter replaces the referenced Image component itself, not its sprite.
		/// </summary>
		public Image Thumb
		{
			get
			{
				return this.imageThumb;
			}
			set
			{
				this.imageThumb = value;
			}
		}
		public AppMain.CharaAttr CharaAttr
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
		public string Name
		{
			get
			{
				return this.textName.text;
			}
			set
			{
				this.textName.text = value;
			}
		}
		private void Start()
		{
		}
		private void Update()
		{
		}
		public void OnButtonPlaceClick()
		{
			// Pressing the button does nothing when OnPlace is unassigned.
			if (null != this.OnPlace)
			{
				this.OnPlace();
			}
		}
	}
}
