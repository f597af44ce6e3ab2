/*
 * Shows one pack product in the shop. Initialize keeps the product, shows its remaining time and
 * downloads the banner and the price image. It also sets up live updates. The price image is
 * fetched again whenever the vip state emits, and once when a running discount expires. The buy
 * button state is recalculated when a PackProduct with the same id is published on the message
 * broker. Buy taps go out as the kept product through BuyAsObservable, whose subject is created on
 * first use; taps before that are dropped.
 */
using System;
using Cymemex.Framework;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace App.UI
{
	public class UI_PackShopItem : MonoBehaviour
	{
		[Header("Private Reference")]
		[SerializeField]
		Text textDate;

		[SerializeField]
		Text textRemaining;

		[SerializeField]
		Button buttonBuy;

		[SerializeField]
		RawImage thumb;

		[SerializeField]
		Image buttonPaid;

		public void Initialize(Entity.PackProduct json)
		{
			// 商品情報を保持しておく
			this.json = json;

			// 残り時間
			textDate.text = json.GetRemainText();

			// デフォルト画像を先に表示する
			thumb.color = new Color(1, 1, 1, 0);
			// The banner stays transparent until its download succeeds; on a WWW error it stays
			// hidden and the error is only logged.
			logger.Log(HostSettings.Current.PackUrl + " " + json.bannerImage);

			// WWW は Dispose() したくないので、UI_PackShopItem から外す
			ObservableWWW.GetWWW(HostSettings.Current.PackUrl + json.bannerImage)
				.CatchIgnore((WWWErrorException ex) =>
				{
					logger.Log(ex.CreateLog());
				})
				.Subscribe(www =>
				{
					thumb.texture = www.texture;
					thumb.color = new Color(1, 1, 1, 1);
				})
				.AddTo(this);

			var buttonBuyRawImage = buttonBuy.GetComponent<RawImage>();
			buttonBuyRawImage.color = new Color(1, 1, 1, 0);

			Action DownloadImage = () =>
			{
				// The image name is looked up each time the action runs rather than once, so each
				// new download uses the current lookup result.
				var imageName = Master.vipDiscount.GetPriceImage(json);
				logger.Log(HostSettings.Current.PackUrl + " " + imageName);
				// Assigning to the SerialDisposable disposes the previous price request, so only
				// the newest download can set the texture.
				wwwDisposable.Disposable = ObservableWWW.GetWWW(HostSettings.Current.PackUrl + imageName, null)
					.CatchIgnore((WWWErrorException ex) =>
					{
						logger.Log(ex.CreateLog());
					})
					.Subscribe(www =>
					{
						logger.Log("Loaded " + imageName);
						buttonBuyRawImage.texture = www.texture;
						buttonBuyRawImage.color = new Color(1, 1, 1, 1);
					})
					.AddTo(this);
			};

			DownloadImage();

			// vip 状態が切り替わったら、再度ダウンロードする
			Core.I.App.iAPController.hasVip
				.Subscribe(_ =>
				{
					DownloadImage();
				})
				.AddTo(this);

			// 割引機能の監視
			var discount = Master.vipDiscount.Find(json);
			// No timer starts when the product has no discount entry or the discount has already
			// expired; only the vip subscription can trigger a new download then.
			if (discount == null)
			{
				logger.Log("discount master not found: id " + json.id);
			}
			else if (discount.IsExpired())
			{
				logger.Log("Discount IsExpired");
			}
			else
			{
				// 割引機能の終了時間の監視
				timerDisposable = Observable.Interval(TimeSpan.FromSeconds(1))
					.Subscribe(_ =>
					{
						// Checked once a second; on the first expired tick the timer disposes
						// itself and downloads once more.
						if (discount.IsExpired())
						{
							// 割引画像を再ダウンロード
							timerDisposable.Dispose();
							timerDisposable = null;
							DownloadImage();
						}
					});
				timerDisposable.AddTo(this);
			}

			Action UpdateBuyButton = () =>
			{
				var packBuyList = Core.I.App.userTemporary.packBuyList;
				// Unknown ids are given zero purchases in the shared packBuyList, so this action
				// also writes to user temporary data.
				if (!packBuyList.ContainsKey(json.id))
				{
					packBuyList[json.id] = 0;
				}
				// Only an exact zero swaps buy for paid: limit 3 with 3 bought hides the buy
				// button. Nothing in this action turns it back on.
				if (json.limit - packBuyList[json.id] == 0)
				{
					buttonBuy.gameObject.SetActive(false);
					buttonPaid.gameObject.SetActive(true);
				}

				if (textRemaining != null)
				{
					// textRemaining is optional; with limit 3 and 1 bought it shows 2.
					int remaining = json.limit - packBuyList[json.id];
					textRemaining.text = string.Format("あと{0}回", remaining);
				}
			};

			UpdateBuyButton();

			buttonBuy.OnClickAsObservable()
				.Subscribe(_ =>
				{
					OnBuy();
				})
				.AddTo(this);
			MessageBroker.Default.Receive<Entity.PackProduct>()
				.Subscribe(receive =>
				{
					// Broadcasts for other products are ignored, so each row refreshes only its
					// own counts.
					if (receive.id == json.id)
					{
						UpdateBuyButton();
					}
				})
				.AddTo(this);
		}

		void OnDestroy()
		{
			// WWW 取得の処理は、UI_PackShopItem から外して、転送中に nullref が発生する問題に対処する
			if (!wwwDisposable.IsDisposed)
			{
				// Disposing the SerialDisposable also disposes the price request it currently
				// holds.
				wwwDisposable.Dispose();
			}
		}

		Entity.PackProduct json;

		Subject<Entity.PackProduct> buy;

		/// <summary>
		/// Shorthand for the app's master data, used for the discount lookups.
		/// </summary>
		private App.System.Master Master
		{
			get
			{
				return Core.I.App.master;
			}
		}

		void OnBuy()
		{
			if (buy != null)
			{
				buy.OnNext(json);
			}
		}

		public IObservable<Entity.PackProduct> BuyAsObservable()
		{
			// The subject is created on the first call and reused, so every subscriber shares one
			// stream.
			return buy ?? (buy = new Subject<Entity.PackProduct>());
		}


		UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("UI_PackShopItem");

		/// <summary>
		/// Holds the discount expiry timer while a discount is still running; it is set to null
		/// once that timer has fired.
		/// </summary>
		IDisposable timerDisposable;

		SerialDisposable wwwDisposable = new SerialDisposable();
	}
}
