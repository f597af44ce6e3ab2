/*
 * Snack list entry built on UI_ShopItemBase. It adds a name, a stock line formatted with
 * strFmtStock and a snackId. Its CharaAttr setter reskins three decorative images to match the
 * character, and a button handler plays a tween.
 */
using Cymemex.Framework;
using Cymemex.Library;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_SnackItem : UI_ShopItemBase
	{
		[Header("Private Reference")]
		[SerializeField]
		private Text textName;
		[SerializeField]
		private Text textStock;
		[SerializeField]
		private Image imageUiBg;
		[SerializeField]
		private Image imageUiName;
		[SerializeField]
		private Image imageUiLabel;
		[SerializeField]
		private Sprite[] spritesUiBg;
		[SerializeField]
		private Sprite[] spritesUiName;
		[SerializeField]
		private Sprite[] spritesUiLabel;
		[SerializeField]
		private string strFmtStock;
		[SerializeField]
		private DoTweenController tweenDisableTabInfo;
		private AppMain.CharaAttr _charaAttr;
		public int snackId
		{
			get;
			set;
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
		public int Stock
		{
			set
			{
				this.textStock.text = string.Format(this.strFmtStock, value);
			}
		}
		public override AppMain.CharaAttr CharaAttr
		{
			get
			{
				return this._charaAttr;
			}
			set
			{
				this._charaAttr = value;
				// Flags are checked in the order Kuma, Kokuma, Tori, Special, and the first match
				// picks index 0 to 3. A value with none of these flags stays at -1 and leaves the
				// sprites unchanged.
				int num = -1;
				if ((value & AppMain.CharaAttr.Kuma) != (AppMain.CharaAttr)0)
				{
					num = 0;
				}
				else if ((value & AppMain.CharaAttr.Kokuma) != (AppMain.CharaAttr)0)
				{
					num = 1;
				}
				else if ((value & AppMain.CharaAttr.Tori) != (AppMain.CharaAttr)0)
				{
					num = 2;
				}
				else if ((value & AppMain.CharaAttr.Special) != (AppMain.CharaAttr)0)
				{
					num = 3;
				}
				// Only the length of spritesUiBg is checked, so spritesUiName and spritesUiLabel
				// need at least as many entries.
				if (num >= 0 && num < this.spritesUiBg.Length)
				{
					this.imageUiBg.sprite = this.spritesUiBg[num];
					this.imageUiName.sprite = this.spritesUiName[num];
					this.imageUiLabel.sprite = this.spritesUiLabel[num];
				}
			}
		}
		public void OnButtonDisableClick()
		{
			// Plays tweenDisableTabInfo each time the button is pressed.
			this.tweenDisableTabInfo.Play();
		}
	}
}
