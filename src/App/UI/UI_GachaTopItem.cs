/*
 * One page of the gacha top list. Initialize names the object by index, rebuilds the page dots and
 * loads the banner. It enables the gacha button only when a coin gacha's discounted price is
 * affordable, and shows the price. The price is refreshed on every VIP state emission and, while a
 * discount is active, once more when a one-second poll sees it expire. ShowRate fetches drop rates
 * through Api and opens the rate dialog with them.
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
	/// ガチャTOPリストアイテム
	/// </summary>
    public class UI_GachaTopItem : CoreAccessBehaviour
    {
		[Header("Reference")]
		[SerializeField]
		private Image imageThumb;
		[SerializeField]
		private Text textName;
		[SerializeField]
		private UI_PagingItem pagingItemOriginal;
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
		[SerializeField]
		private Button buttonGacha;
		[SerializeField]
		private Sprite ticketGachaButton;
        [SerializeField]
        private UI_DialogGachaRate dialogGachaRate;

        public int gachaId { get; set; }
		private IDisposable timerDisposable;
		private bool runningShowRate;

		UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_GachaTopItem ");

		public void Initialize(Gacha gacha, int index, int totalNum)
        {
			var kind = (ShopController.CurrencyKind)gacha.kind;
			// The object is named after its index, so index 2 gives "Gacha2".
			gameObject.name = "Gacha" + index;
            this.gachaId = gacha.id;
			SetPage(index, totalNum);

			ABCtrl.LoadGachaImage(this.gachaId, sprite => { this.imageThumb.sprite = sprite;});
			// Only coin gachas are checked against the balance, using the discounted price. Dia
			// and ticket gachas always leave the button enabled.
			if (kind == ShopController.CurrencyKind.Coin && User.Coin < Master.vipDiscount.GetPrice(gacha))
            {
                this.buttonGacha.interactable = false;
            }
			else
			{
				this.buttonGacha.interactable = true;
			}

			// Each emission re-reads the discounted price, and AddTo ends the subscription with
			// this component.
			Core.I.App.iAPController.hasVip.Subscribe(value =>
			{
				logger.LogFormat("Initialize hasVip changed {0} {1}", value, gacha.id);

				this.SetPrice(kind, Master.vipDiscount.GetPrice(gacha));
			}).AddTo(this);
			
			// Without a discount entry, or with one that has already expired, no timer starts and
			// the price changes only through the VIP subscription.
			var discount = Master.vipDiscount.Find(gacha);
			if (discount == null)
			{
				logger.Log("discount master not found: id " + gacha.id);
				return;
			}
			if (discount.IsExpired())
			{
				logger.Log("Discount IsExpired");
				return;
			}

			// The subscription is stored in a field so the callback can dispose it. The poll
			// therefore stops after refreshing the price once.
			timerDisposable = Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
			{
				if (discount.IsExpired())
				{
					timerDisposable.Dispose();
					timerDisposable = null;
					this.SetPrice(kind, Master.vipDiscount.GetPrice(gacha));
				}
			});

			timerDisposable.AddTo(this);
		}

		public void ShowRate()
		{
			// The flag is cleared when the rate dialog's OK runs.
			if (runningShowRate) return;
            Api.GachaRates(this.gachaId, (result, dict) =>
            {
                // The dialog opens only when the rate request calls back, and the rates are
                // assigned after it opens. The result argument is not checked.
                var dialog = Core.I.App.dialogManager.OpenDialog<UI_DialogGachaRate>(dialogGachaRate);
                dialog.OnOk = () =>
                {
                    runningShowRate = false;
                };
                dialog.rates = dict;
            });
        }

        private void SetPage(int page, int total)
        {
            // Every sibling of the template under their shared parent is destroyed, so repeated
            // calls do not pile up dots.
            foreach (Transform trans in this.pagingItemOriginal.transform.parent.transform)
            {
                if (trans.gameObject != this.pagingItemOriginal.gameObject)
                {
                    Destroy(trans.gameObject);
                }
            }

			// The template is switched on while it is cloned and hidden afterwards, so only the
			// clones show. For page 1 and total 3, three clones are made and the second one has
			// isOn set to true.
			this.pagingItemOriginal.gameObject.SetActive(true);
			for (int cnt = 0; cnt < total; cnt++)
			{
				var obj = this.pagingItemOriginal.gameObject.Instantiate();
				var item = obj.GetComponent<UI_PagingItem>();
				item.transform.SetParent(this.pagingItemOriginal.transform.parent, false);

                item.isOn = (page == cnt);
            }
			this.pagingItemOriginal.gameObject.SetActive(false);
        }
		
		private void SetPrice(ShopController.CurrencyKind kind, int price)
		{
			logger.LogFormat("SetPrice kind={0} price={1}", kind, price);

			if (kind == ShopController.CurrencyKind.Coin)
			{
				this.objDiaIcon.SetActive(false);
				this.objCoinIcon.SetActive(true);
				this.objTicketIcon.SetActive(false);
				this.textPrice.text = string.Format(this.strFmtCoinUnit, price);
			}
			else if (kind == ShopController.CurrencyKind.Dia)
			{
				this.objDiaIcon.SetActive(true);
				this.objCoinIcon.SetActive(false);
				this.objTicketIcon.SetActive(false);
				this.textPrice.text = string.Format(this.strFmtDiaUnit, price);
			}
			else if (kind == ShopController.CurrencyKind.GachaTicket)
			{
				// In the ticket branch, the coin and dia icons go off, the button sprite changes
				// to the ticket sprite at its native size, and the price text is cleared. The
				// ticket icon is not toggled here.
				this.objDiaIcon.SetActive(false);
				this.objCoinIcon.SetActive(false);
				this.buttonGacha.image.sprite = this.ticketGachaButton;
				this.buttonGacha.image.SetNativeSize();
				this.textPrice.text = string.Empty;
			}
		}
    }
}
