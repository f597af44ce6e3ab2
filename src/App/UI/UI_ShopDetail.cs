/*
 * Detail panel for the selected shop product. Write-only properties push the name, remaining time,
 * stock and prices into child Text components using format strings set in the inspector, and
 * prices of zero or less hide their rows. None switches the panel between an empty state and an
 * info state and plays the matching SpriteStudio animation. SetBuy sets whether the buy button can
 * be pressed and shows the insufficient-funds and sold-out markers, based on the currency kind,
 * the prices and the player's balances.
 */
using Cymemex.Framework;
using Cymemex.Library;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_ShopDetail : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		private Image imageTumb;
		[SerializeField]
		private Text textName;
		[SerializeField]
		private GameObject objTime;
		[SerializeField]
		private GameObject objStock;
		[SerializeField]
		private GameObject objDia;
		[SerializeField]
		private GameObject objCoin;
		[SerializeField]
		private GameObject objEvent;
		[SerializeField]
		private Button buttonBuy;
		[SerializeField]
		private Image imageNoCoin;
		[SerializeField]
		private Image imageNoDia;
		[SerializeField]
		private Image imageSoldout;
		[SerializeField]
		private GameObject objInfo;
		[SerializeField]
		private Script_SpriteStudio_Root shopAnime;
		[SerializeField]
		private string strTimeNothing;
		[SerializeField]
		private string strFmtTime;
		[SerializeField]
		private string strFmtStock;
		[SerializeField]
		private string strFmtDia;
		[SerializeField]
		private string strFmtCoin;
		/// <summary>
		/// Starts false, so a first None = false changes nothing and plays no animation, while a
		/// first None = true switches to the empty state.
		/// </summary>
		private bool _none;
		public Image Thumb
		{
			get
			{
				return this.imageTumb;
			}
			private set
			{
				this.imageTumb = value;
			}
		}
		public string Name
		{
			set
			{
				this.textName.text = value;
			}
		}
		/// <summary>
		/// A value of zero or less shows strTimeNothing. Otherwise the value fills the first
		/// placeholder of strFmtTime.
		/// </summary>
		public int Time
		{
			set
			{
				if (value <= 0)
				{
					// Each call looks up the first Text under objTime with GetComponentInChildren.
					this.objTime.GetComponentInChildren<Text>().text = this.strTimeNothing;
					return;
				}
				this.objTime.GetComponentInChildren<Text>().text = string.Format(this.strFmtTime, value);
			}
		}
		public int Stock
		{
			set
			{
				this.objStock.GetComponentInChildren<Text>().text = string.Format(this.strFmtStock, value);
			}
		}
		/// <summary>
		/// A price of zero or less hides objDia instead of showing 0; Coin follows the same rule
		/// with objCoin.
		/// </summary>
		public int Dia
		{
			set
			{
				if (value <= 0)
				{
					this.objDia.SetActive(false);
					return;
				}
				this.objDia.SetActive(true);
				this.objDia.GetComponentInChildren<Text>().text = string.Format(this.strFmtDia, value);
			}
		}
		public int Coin
		{
			set
			{
				if (value <= 0)
				{
					this.objCoin.SetActive(false);
					return;
				}
				this.objCoin.SetActive(true);
				this.objCoin.GetComponentInChildren<Text>().text = string.Format(this.strFmtCoin, value);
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
		public bool Buy
		{
			get
			{
				return this.buttonBuy.interactable;
			}
		}
		public bool None
		{
			get
			{
				return this._none;
			}
			set
			{
				// Only an actual change is applied, so setting the same value again does not
				// restart the animation.
				if (this._none != value)
				{
					this._none = value;
					this.objInfo.SetActive(!value);
					this.imageTumb.gameObject.SetActive(!value);
					if (value)
					{
						// Animation 0 plays for the empty state and animation 1 for the info
						// state.
						this.shopAnime.AnimationPlay(0, -1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
						return;
					}
					this.shopAnime.AnimationPlay(1, -1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);
				}
			}
		}
		/// <summary>
		/// Sold out forces the button off whatever isBuy is. For each currency the kind uses, the
		/// shortage marker shows when the price exceeds the balance: priceDia 100 with userDia 80
		/// shows imageNoDia, while equal amounts hide it. Markers for currencies the kind does not
		/// use are hidden.
		/// </summary>
		public void SetBuy(bool isSoldout, bool isBuy, ShopController.CurrencyKind currencyKind, int priceDia, int userDia, int priceCoin, int userCoin)
		{
			if (isSoldout)
			{
				this.buttonBuy.interactable = false;
			}
			else
			{
				this.buttonBuy.interactable = isBuy;
			}
			if (currencyKind.IsDiaOrBoth())
			{
				this.imageNoDia.gameObject.SetActive(priceDia > userDia);
			}
			else
			{
				this.imageNoDia.gameObject.SetActive(false);
			}
			if (currencyKind.IsCoinOrBoth())
			{
				this.imageNoCoin.gameObject.SetActive(priceCoin > userCoin);
			}
			else
			{
				this.imageNoCoin.gameObject.SetActive(false);
			}
			this.imageSoldout.gameObject.SetActive(isSoldout);
		}
	}
}
