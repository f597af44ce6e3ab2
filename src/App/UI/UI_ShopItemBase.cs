/*
 * Shared base for shop list entries. Dia and Coin store a price and show or hide its row, and
 * Selected toggles the highlight. Soldout, Preparation and Buy each rerun UpdateInactive, which
 * sets whether the entry's Button can be pressed and picks the state index of every UI_ImageState
 * and UI_TextState child. Soldout and Preparation are read back from the activeSelf of their
 * objects, so the visible objects hold those two flags.
 */
using Cymemex.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_ShopItemBase : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		protected UI_ImageState objBg;
		[SerializeField]
		protected UI_ImageState objThumbBg;
		[SerializeField]
		protected UI_ImageState objThumbBgSelected;
		[SerializeField]
		protected GameObject objCoin;
		[SerializeField]
		protected GameObject objDia;
		[SerializeField]
		protected UI_ImageState imageCoin;
		[SerializeField]
		protected UI_ImageState imageDia;
		[SerializeField]
		protected UI_TextState textCoin;
		[SerializeField]
		protected UI_TextState textDia;
		[SerializeField]
		protected Image imageTumb;
		[SerializeField]
		protected GameObject objSelected;
		[SerializeField]
		protected GameObject objSoldout;
		[SerializeField]
		protected GameObject objPreparation;
		[SerializeField]
		private string strFmtDia;
		[SerializeField]
		private string strFmtCoin;
		/// <summary>
		/// Kept so the getters return the last price that was set, even while its row is hidden.
		/// </summary>
		protected int _dia;
		protected int _coin;
		private bool _buy;
		public int productId
		{
			get;
			set;
		}
		public Image Thumb
		{
			get
			{
				return this.imageTumb;
			}
			protected set
			{
				this.imageTumb = value;
			}
		}
		public virtual AppMain.CharaAttr CharaAttr
		{
			get;
			set;
		}
		public int Dia
		{
			get
			{
				return this._dia;
			}
			set
			{
				this._dia = value;
				// Zero or less hides objDia and skips the text update, so the hidden text keeps
				// its previous value.
				if (value <= 0)
				{
					this.objDia.SetActive(false);
					return;
				}
				this.objDia.SetActive(true);
				this.textDia.text = string.Format(this.strFmtDia, value);
			}
		}
		public int Coin
		{
			get
			{
				return this._coin;
			}
			set
			{
				this._coin = value;
				if (value <= 0)
				{
					this.objCoin.SetActive(false);
					return;
				}
				this.objCoin.SetActive(true);
				this.textCoin.text = string.Format(this.strFmtCoin, value);
			}
		}
		public virtual bool Selected
		{
			get
			{
				return this.objSelected.activeSelf;
			}
			set
			{
				// Toggles the highlight object and the selected thumbnail background together.
				this.objSelected.SetActive(value);
				this.objThumbBgSelected.gameObject.SetActive(value);
			}
		}
		public bool Soldout
		{
			get
			{
				return this.objSoldout.activeSelf;
			}
			set
			{
				this.objSoldout.SetActive(value);
				this.UpdateInactive();
			}
		}
		public bool Preparation
		{
			get
			{
				return this.objPreparation.activeSelf;
			}
			set
			{
				this.objPreparation.SetActive(value);
				this.UpdateInactive();
			}
		}
		public bool Buy
		{
			get
			{
				return this._buy;
			}
			set
			{
				this._buy = value;
				this.UpdateInactive();
			}
		}
		/// <summary>
		/// Three outcomes. Sold out or in preparation puts every child in state 1. Otherwise the
		/// button is enabled and state 0 is used, except that the price texts take state 2 when Buy
		/// is false. For example, Soldout true with Preparation false keeps the button clickable,
		/// with everything in state 1.
		/// </summary>
		protected virtual void UpdateInactive()
		{
			// Looks up the Button on this GameObject on every call, so one must be present.
			if (this.Soldout || this.Preparation)
			{
				// Preparation takes priority over sold out when both are set, and only preparation
				// disables the button.
				if (this.Preparation)
				{
					base.gameObject.GetComponent<Button>().interactable = false;
				}
				else
				{
					base.gameObject.GetComponent<Button>().interactable = true;
				}
				this.objBg.State = 1;
				this.objThumbBg.State = 1;
				this.objThumbBgSelected.State = 1;
				this.imageCoin.State = 1;
				this.imageDia.State = 1;
				this.textDia.State = 1;
				this.textCoin.State = 1;
				return;
			}
			base.gameObject.GetComponent<Button>().interactable = true;
			if (!this.Buy)
			{
				this.objBg.State = 0;
				this.objThumbBg.State = 0;
				this.objThumbBgSelected.State = 0;
				this.imageCoin.State = 0;
				this.imageDia.State = 0;
				this.textDia.State = 2;
				this.textCoin.State = 2;
				return;
			}
			this.objBg.State = 0;
			this.objThumbBg.State = 0;
			this.objThumbBgSelected.State = 0;
			this.imageCoin.State = 0;
			this.imageDia.State = 0;
			this.textDia.State = 0;
			this.textCoin.State = 0;
		}
	}
}
