/*
 * Diamond shop dialog. On start it clones a template row for each offer on sale, in this order:
 * one VIP entry, unexpired subscriptions, then all one-off purchases. Purchases are driven by
 * messages: a UI_DiaShopItem published on the UniRx MessageBroker starts a store purchase. When
 * the store's buy dialog confirms, the matching subscription is looked up and its data requested
 * from the API. Both subscriptions live only as long as this component.
 */
using System;
using UniRx;
using Cymemex.Framework;
using UnityEngine;
using App.Entity;

namespace App.UI
{
    public class UI_DialogDiaShop : UI_Dialog
    {
        [Header("Private Reference")]
        [SerializeField] private UI_DiaShopItem itemOriginal;
        [SerializeField] private UI_DialogDiaShopComplete DialogDiaShopComplete;
        [SerializeField] private UI_DialogWebView DialogWebView;

        public Action OnOk {get; set;}
        static Action<UI_DiaShopItem> atk = null;

        // Use this for initialization
        void Start()
        {
            // page is a running index across all three offer kinds. With one VIP, two
            // subscriptions and three purchases, the rows get pages 0 through 5.
            int page = 0;
            // The time is captured once, so every expiry check here, including later purchase
            // confirmations, uses the moment the dialog started.
            DateTime currentDate = DateTime.Now;

            // 初期化
            itemOriginal.gameObject.SetActive(true);
            // The template is switched on while it is cloned so the copies start active. It is
            // switched off again once the list is built.
            DataStore dataStore = GameObject.FindObjectOfType<DataStore>();

            // The VIP row is shown only when a DataStore exists and its vip flag is set.
            if (dataStore != null && dataStore.vip) {
                foreach (Vip data in SingletonMonoBehaviour<Core>.I.App.master.vip) {
                    if (data.IsExpired(currentDate)) {
                        continue;
                    }

                    UI_DiaShopItem item = GameObjectExtensions.Instantiate(itemOriginal.gameObject).GetComponent<UI_DiaShopItem>();
                    item.transform.SetParent(itemOriginal.transform.parent, false);
                    item.Initialize(page, data);
                    page++;
                    // The break limits the list to the first unexpired VIP entry.
                    break;
                }
            }

            foreach (Subscription data in SingletonMonoBehaviour<Core>.I.App.master.subscriptions) {
                if (data.IsExpired(currentDate)) {
                    continue;
                }

                UI_DiaShopItem item = GameObjectExtensions.Instantiate(itemOriginal.gameObject).GetComponent<UI_DiaShopItem>();
                item.transform.SetParent(itemOriginal.transform.parent, false);
                item.Initialize(page, data);
                page++;
            }

            // Purchases have no expiry check; every entry in the master data gets a row.
            foreach (Purchase data in SingletonMonoBehaviour<Core>.I.App.master.purchases) {
                UI_DiaShopItem item = GameObjectExtensions.Instantiate(itemOriginal.gameObject).GetComponent<UI_DiaShopItem>();
                item.transform.SetParent(itemOriginal.transform.parent, false);
                item.Initialize(page, data);
                page++;
            }

            // Hiding the template keeps it out of the visible list while still letting it serve as
            // the clone source.
            itemOriginal.gameObject.SetActive(false);

            MessageBroker.Default.Receive<UI_DiaShopItem>().Subscribe( item => {
                // A new purchase is ignored while another is in progress, so tapping rows
                // repeatedly starts at most one at a time.
                if (!SingletonMonoBehaviour<Core>.I.App.iAPManager.isPurchaseInProgress) {
                    SingletonMonoBehaviour<Core>.I.App.iAPController.BuyItem(item.ProductId);
                }
            }).AddTo(this);

            // OKで受け取り実行
            SingletonMonoBehaviour<Core>.I.App.iAPController.BuyDialogOkAsObservable().Subscribe(productId => {
                // Only the first unexpired subscription whose product id matches the confirmed
                // product is handled; the break after the API call stops the search.
                foreach (Subscription data in SingletonMonoBehaviour<Core>.I.App.master.subscriptions) {
                    if (data.IsExpired(currentDate)) {
                        continue;
                    }

                    // 合致する商品を判定
                    if (data.IsMatchProductId(productId) == false) {
                        continue;
                    }

                    // Tokenを取得
                    SingletonMonoBehaviour<Core>.I.App.api.GetSubscription(data.id, result => {

                    });

                    break;
                }
            }).AddTo(this);
        }

        public void OnButtonNotationClick()
        {
			UI_DialogWebView dlg = OpenDialog(DialogWebView);
			string os = "android";

			// The legal-notice page URL is built from the API base URL, the user id and the fixed
			// os string.
			dlg.url = SingletonMonoBehaviour<Core>.I.App.api.BaseUrl + "page/law.html?" +
                SingletonMonoBehaviour<Core>.I.App.user.id + "?" + os;
        }

        public void OnButtonCloseClick()
        {
            // This dialog closes first, then OnOk runs.
            Close();
            if (OnOk != null) {
                OnOk();
            }
        }
    }
}
