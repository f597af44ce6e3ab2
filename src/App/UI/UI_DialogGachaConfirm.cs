/*
 * Confirms a gacha exchange. SetGacha works out the VIP-discounted price and currency for a gacha
 * and shows them with the matching icon. The price is recomputed on every emission of the VIP
 * state observable. If a discount entry exists and has not expired, the price is also recomputed
 * once when a one-second poll sees that entry expire. Currency and Price hold the last values
 * SetPrice wrote, and OnButtonYesClick compares them with the user's balance before it accepts.
 */
namespace App.UI
{
	using global::System;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using Entity;
	using Cymemex.Framework;

	/// <summary>
	/// ダイアログ：ガチャ交換実行確認
	/// </summary>
	public class UI_DialogGachaConfirm : UI_Dialog
	{
		[Header("Private Reference")]
		[SerializeField]
		private UI_DialogDiaLack DialogDiaLack;
		[SerializeField]
		private UI_DialogGachaTicketLack DialogGachaTicketLack;
		[SerializeField]
		private Image imageThumb;
		[SerializeField]
		private Image imageThumbTicket;
		[SerializeField]
		private GameObject objDiaIcon;
		[SerializeField]
		private GameObject objCoinIcon;
		[SerializeField]
		private GameObject objTicketIcon;
		[SerializeField]
		private Text textPrice;
		[SerializeField]
		private string strFmtCoinUnit;
		[SerializeField]
		private string strFmtDiaUnit;
		[SerializeField]
		private string strFmtTicketUnit;
		/// <summary>
		/// These are the last currency and price written by SetPrice. They keep their defaults
		/// until the VIP subscription in SetGacha first calls SetPrice.
		/// </summary>
		private ShopController.CurrencyKind _kind;
		private int _price;

		public Action OnOk { get; set; }

		public Image Thumb
		{
			get { return this.imageThumb; }
			set { this.imageThumb = value; }
		}

		public ShopController.CurrencyKind Currency
		{
			get { return _kind; }
		}

		public int Price
		{
			get { return _price; }
		}

		UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_DialogGachaConfirm");

		private void Start()
		{
		}

		private void Update()
		{
		}

		public void SetGacha(Gacha gacha)
		{
			// Each emission re-reads the discounted price, so a VIP change while the dialog is
			// open updates the display. AddTo ties the subscription to this component's lifetime.
			Core.I.App.iAPController.hasVip.Subscribe(hasVip =>
			{
				this.logger.LogFormat("SetGacha hasVip chaged {0}", hasVip);
				var discountPrice = Core.I.App.master.vipDiscount.GetPrice(gacha);
				this.SetPrice((ShopController.CurrencyKind)gacha.kind, discountPrice);
			}).AddTo(this);

			var discount = Core.I.App.master.vipDiscount.Find(gacha);
			if (discount == null)
			{
				logger.Log("discount master not found: id " + gacha.id);
			}
			else if (discount.IsExpired())
			{
				logger.Log("Discount IsExpired");
			}
			else
			{
				// The variable is declared before the subscription so the callback can dispose its
				// own subscription. The poll therefore stops after its single price refresh.
				IDisposable timerDisposable = null;
				timerDisposable = Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
				{
					if (discount.IsExpired())
					{
						timerDisposable.Dispose();
						timerDisposable = null;

						var discountPrice = Core.I.App.master.vipDiscount.GetPrice(gacha);
						this.SetPrice((ShopController.CurrencyKind)gacha.kind, discountPrice);
					}
				});
				timerDisposable.AddTo(this);
			}
		}

		private void SetPrice(ShopController.CurrencyKind kind, int price)
		{
			this._kind = kind;
			this._price = price;
			// Coin and Dia are matched explicitly. Any other kind falls to the ticket branch,
			// which also swaps the main thumbnail for the ticket thumbnail.
			if (kind == ShopController.CurrencyKind.Coin)
			{
				objDiaIcon.SetActive(false);
				objCoinIcon.SetActive(true);
				objTicketIcon.SetActive(false);
				textPrice.text = string.Format(strFmtCoinUnit, price);
			}
			else if (kind == ShopController.CurrencyKind.Dia)
			{
				objDiaIcon.SetActive(true);
				objCoinIcon.SetActive(false);
				objTicketIcon.SetActive(false);
				textPrice.text = string.Format(strFmtDiaUnit, price);
			}
			else
			{
				imageThumb.gameObject.SetActive(false);
				imageThumbTicket.gameObject.SetActive(true);
				objDiaIcon.SetActive(false);
				objCoinIcon.SetActive(false);
				objTicketIcon.SetActive(true);
				textPrice.text = string.Format(strFmtTicketUnit, price);
			}
		}

		public void OnButtonYesClick()
		{
			Debug.Log("ダイヤ交換");
			// A Dia shortage opens the dia-lack dialog, whose No also closes this dialog. A Coin
			// shortage only logs and leaves this dialog open. No shortage branch runs OnOk.
			if (Currency == ShopController.CurrencyKind.Dia && Core.I.App.user.Dia < Price)
			{
				Debug.Log("ダイヤ不足");
				UI_DialogDiaLack dialog = this.OpenDialog<UI_DialogDiaLack>(DialogDiaLack);
				dialog.OnNo = () => { Close(); };
			}
			else if (Currency == ShopController.CurrencyKind.Coin && Core.I.App.user.Coin < Price)
			{
				Debug.Log("コイン不足");
			}
			else if (Currency == ShopController.CurrencyKind.GachaTicket && Core.I.App.user.GachaTicket < Price)
			{
				Debug.Log("ガチャチケット不足");
				// The ticket-lack dialog's OK closes this confirmation as well.
				UI_DialogGachaTicketLack dialog = this.OpenDialog<UI_DialogGachaTicketLack>(DialogGachaTicketLack);
				dialog.OnOk = () => { Close(); };
			}
			else
			{
				// This branch is reached when the balance covers the price, or for a currency kind
				// that none of the three checks matches.
				Debug.Log("ダイヤ足りてる" + Core.I.App.user.Dia + "/" + Price);
				Close();
				if (OnOk != null)
				{
					OnOk();
				}
			}
		}
	}
}
