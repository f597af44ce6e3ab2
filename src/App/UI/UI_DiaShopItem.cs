/*
 * One row of the dia shop, set up for one of three product kinds by calling exactly one of the
 * Initialize overloads: a one-off Purchase, a Subscription or a Vip. Each overload stores its
 * entity, loads the thumbnail through a callback and fills the count, price and description texts.
 * For purchases and subscriptions, a buy click publishes the item itself on MessageBroker.Default,
 * and whoever listens for UI_DiaShopItem messages takes it from there. A subscription also gets a
 * detail dialog and a buy button that locks once its id is in userTemporary.subscription.has. A
 * VIP row swaps the buy button for a status check against the server. Every click stream is tied
 * to this component's lifetime with AddTo(this).
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cymemex.Framework;
using App.Entity;

namespace App.UI
{
    /// <summary>
    /// ダイアショップアイテム
    /// </summary>
    public class UI_DiaShopItem : MonoBehaviour
	{
        [Header("Private Reference")]
        [SerializeField]
        private Image imageThumb;
        [SerializeField]
        private Text textDia;
        [SerializeField]
        private Text textPrice;
        [SerializeField]
        private Text textDescription;
        [SerializeField]
        private Button buy;
        [SerializeField]
        private Button detail;
        [SerializeField]
        private Button detailVip;
        [SerializeField]
        private Sprite buySprite;
        [SerializeField]
        private Sprite boughtSprite;
        [SerializeField]
        private string strFmtPrice;
        [SerializeField]
        private string strFmtDia;
        [SerializeField]
        private string strFmtDiaWithBonus;
        [SerializeField]
        private UI_DialogSubscriptionDetail dialogPrefab;
        [SerializeField]
        private UI_DialogVipBuyCheck vipBuyCheckPrefab;
        [SerializeField]
        private UI_DialogVipStatus vipStatusPrefab;

        // 商品リソース
        public Purchase Purchase { get; private set; }

        public Subscription Subscription { get; private set; }

        /// <summary>
        /// Set only by the VIP overload. ProductId checks Purchase, then Subscription, then this,
        /// so reading it before any Initialize call dereferences a null Vip.
        /// </summary>
        public Vip Vip { get; private set; }

        // 商品ID
        public string ProductId { get { return Purchase != null ? Purchase.productId : Subscription != null ? Subscription.productId : Vip.productId; } }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(int index, Purchase purchase)
        {
            // Only this overload sets Purchase, and Purchase wins in ProductId.
            Purchase = purchase;

            // The GameObject is renamed after the list position, for example index 3 gives
            // "DiaShopItem3".
            this.name = "DiaShopItem" + index;
            // 画像ロード
            Core.I.App.assetBundleController.LoadDiaThumb(purchase.id, (Sprite s) =>
            {
                // The sprite is assigned inside the loader callback rather than directly, so the
                // thumbnail stays at its prefab image until the callback runs.
                imageThumb.sprite = s;
            });
            // The dia text stays blank when addition is 0 (see SetNum), even if num is nonzero.
            SetNum(this.Purchase.num, this.Purchase.addition);
            // strFmtPrice receives the price as argument {0}.
            textPrice.text = string.Format(strFmtPrice, purchase.price);
            textDescription.text = purchase.desc;

            // Makes a buy click publish this item, the same message the subscription detail dialog
            // sends.
            SetupBuyButton();
        }

        /// <summary>
        /// 初期化（定期購読）
        /// </summary>
        public void Initialize(int index, Subscription subscription)
        {
            Subscription = subscription;

            this.name = "DiaShopItem" + index;
            // 画像ロード
            Core.I.App.assetBundleController.LoadSubscriptionThumb(subscription.id, (Sprite s) =>
            {
                imageThumb.sprite = s;
            });
            // Passing 0 for addition blanks the dia text for subscriptions.
            SetNum(0, 0);
            textPrice.text = string.Format(strFmtPrice, subscription.price);
            textDescription.text = subscription.name;

            SetupBuyButton();


            // Keeps x, moves the button to y = 22 and resets z to 0, for the subscription layout
            // only.
            var pos = buy.transform.localPosition;
            //y軸の位置を微調整しています
            buy.transform.localPosition = new Vector3(pos.x, 22, 0);
            buy.image.sprite = buySprite;
            // Resizes the button to the pixel size of buySprite.
            buy.image.SetNativeSize();
            // The detail button is shown only for subscriptions.
            detail.gameObject.SetActive(true);

            detail.OnClickAsObservable().Subscribe(_ =>
            {
                var dialog = Core.I.App.OpenDialog<UI_DialogSubscriptionDetail>(dialogPrefab);
                dialog.Initialize(subscription);
                // Confirming in the detail dialog publishes this item, so it goes down the same
                // purchase path as the buy button.
                dialog.OnYes = () => MessageBroker.Default.Publish(this);
            }).AddTo(this);

            // Only moves the button into the bought state (boughtSprite, no transition, not
            // interactable). It never restores the buy state, and nothing here watches for
            // removals from the owned list.
            Action BuyButtonSprite = () =>
            {
                var buyInteractable = !Core.I.App.userTemporary.subscription.has.Contains(subscription.id);
                if (!buyInteractable)
                {
                    buy.image.sprite = boughtSprite;
                    buy.transition = Selectable.Transition.None;
                }

                buy.interactable = buyInteractable;
            };
            // Applied once now, so an already-owned subscription shows as bought straight away.
            BuyButtonSprite();

            // Runs the check again each time an id is added to the owned collection, for example
            // after a purchase finishes.
            Core.I.App.userTemporary.subscription.has.ObserveAdd().Subscribe(list => BuyButtonSprite()).AddTo(this);
        }

        /// <summary>
        /// 初期化(VIP)
        /// </summary>
        public void Initialize(int index, Vip vip)
        {
            Vip = vip;

            this.name = "DiaShopItem" + index;
            // 画像ロード
            Core.I.App.assetBundleController.LoadVipThumb(vip.id, (Sprite s) =>
            {
                imageThumb.sprite = s;
            });
            SetNum(0, 0);
            var market = Core.I.App.master.vip;
            // Shows the prices of the first two master VIP entries, for example 480 and 4800 give
            // "￥480/￥4800". The master list needs at least two entries.
            textPrice.text = string.Format("￥{0}/￥{1}", market.GetByIndex(0).price, market.GetByIndex(1).price);
            textDescription.text = vip.name;

            // SetupBuyButton is not called here, so a VIP row never publishes a purchase message
            // itself.
            buy.gameObject.SetActive(false);
            detailVip.gameObject.SetActive(true);

            detailVip.OnClickAsObservable().Subscribe(_ =>
            {
                Core.I.App.api.VipExpireDateCheckForMySQL((result, isExpire, code) =>
                {
                    // hasVip is refreshed from the server answer before choosing which dialog to
                    // open.
                    Core.I.App.iAPController.hasVip.Value = !isExpire;
                    if (Core.I.App.iAPController.hasVip.Value)
                    {
                        //（加入中）
                        Core.I.App.dialogManager.OpenDialog<UI_DialogVipStatus>(vipStatusPrefab);
                    }
                    else
                    {
                        //（未加入）
                    Core.I.App.dialogManager.OpenDialog<UI_DialogVipBuyCheck>(vipBuyCheckPrefab);
                    }
                });
            }).AddTo(this);
        }

        /// <summary>
        /// Each call adds another subscription, so initializing the same item twice would publish
        /// twice per click.
        /// </summary>
        private void SetupBuyButton()
        {
            buy.OnClickAsObservable().Subscribe(_ =>
            {
                MessageBroker.Default.Publish(this);
            }).AddTo(this);
        }

		/// <summary>
		/// ダイア個数表示
		/// </summary>
		/// <param name="num"></param>
		private void SetNum(int num, int addition)
		{
            // addition 0 means no bonus, and the text is cleared. Otherwise, num 100 with addition
            // 20 passes {0}=100 and {1}=20 to strFmtDiaWithBonus.
            if (addition == 0)
            {
                textDia.text = string.Empty;
            }
            else
            {
                textDia.text = string.Format(strFmtDiaWithBonus, num, addition);
            }
		}
	}
}
