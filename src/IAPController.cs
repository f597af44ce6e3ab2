/*
 * Runs in-app purchases between the shop UI, an InAppPurchaseManager and the game server, and
 * tracks whether the player holds an active VIP subscription. Start hooks this controller's
 * handlers into the manager. Setup must then be called to register the master products, subscribe
 * to the Google and Apple expiration checks and react to hasVip; it hands the product list to the
 * manager only once the first login session is flagged. A store purchase goes BuyItem, manager,
 * OnPurchased, ProcValidationReceipt, where the server validates the receipt before the purchase
 * is confirmed and reported. Results reach other code through three lazily created subjects
 * returned by the *AsObservable methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cymemex.Plugin;
using UnityEngine.Purchasing;
using App.Entity;
using App.System;
using App.UI;
using UnityEngine.Purchasing.Security;
using UniRx;
using System;
using Product = UnityEngine.Purchasing.Product;

public class IAPController : MonoBehaviour {

    #region Member variables
    /// <summary>
    /// Prefab that ShowIOSVipExpireCheckDialog opens through the dialog manager.
    /// </summary>
    [SerializeField]
    private UI_DialogiOSVipCheckExpire iOSVipExpireCheckDialogPrefab = null;
    UniRx.Diagnostics.Logger logger = new UniRx.Diagnostics.Logger("IAPController");
    /// <summary>
    /// The three subjects stay null until a caller asks for the matching *AsObservable stream.
    /// Until then OnSucceeded, OnFailed and OnBuyDialogOk drop their events, and a Subject does not
    /// replay past values to later subscribers.
    /// </summary>
    Subject<string> succeeded = null;
    Subject<string> failed = null;
    Subject<string> buyDialogOk = null;
    /// <summary>
    /// Thanks dialog opened by ProcValidationReceipt. It is kept so a later VIP purchase with the
    /// same message can reuse the open dialog; its OK handler sets it back to null.
    /// </summary>
    UI_DialogOk okDialog = null;

    /// <summary>
    /// Starts false, and every assignment in this class sets it to true. The subscription made in
    /// Setup applies the VIP side effects when it turns true.
    /// </summary>
    public BoolReactiveProperty hasVip = new BoolReactiveProperty(false);

    /// <summary>
    /// isIAPInitialized follows the manager's init callbacks; isIAPSupported stays false until
    /// WaitSetUserId stores the result of CheckPaymentRestrictions.
    /// </summary>
    public bool isIAPInitialized { get; private set; }
    public bool isIAPSupported { get; private set; }
    #endregion

    //----
    #region Property
    private Master Master
    {
        // Each accessor reads through the Core singleton on every use instead of caching, so the
        // Core instance must exist whenever one is read.
        get
        {
            return SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.master;
        }
    }

    private InAppPurchaseManager iAPManager
    {
        get
        {
            return SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.iAPManager;
        }
    }

    private User User
    {
        get
        {
            return SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user;
        }
    }
    #endregion

    //----
    #region MonoBehaviour methods
	void Awake() {
        isIAPSupported = false;
        isIAPInitialized = false;

    }

    /// <summary>
    /// Only hooks the callbacks; products are registered later, when Setup is called.
    /// </summary>
    void Start () {
        StartInitializeUnity();

	}
    #endregion
    //----
    #region Public methods
    private void StartInitializeUnity()
    {
        // These are plain assignments, so each one replaces whatever handler the manager held
        // before.
        iAPManager.OnInitializedSuccess = OnInitializedSuccess;
        iAPManager.OnInitializedFailed = OnInitializedFailed;
        iAPManager.OnRestoredPurchase = OnRestoredPurchase;
        iAPManager.OnRefreshPurchase = OnRefreshPurchase;
        iAPManager.OnPurchased = OnPurchased;
    }

    /// <summary>
    /// Setup this instance.
    /// </summary>
    public void Setup()
    {
        // Every product from the four master tables is registered as Consumable, whatever its
        // table, in the order purchases, packs, subscriptions, vip.
        List<InAppPurchaseItem> iapItemList = new List<InAppPurchaseItem>();

        Action<string> RegistProduct = (string productId) =>
        {
            // Null or empty ids are logged and left out instead of being passed to the store.
            if (!string.IsNullOrEmpty(productId))
            {
                iapItemList.Add(new InAppPurchaseItem { productId = productId, productType = ProductType.Consumable });
                logger.Log("Setup " + productId);
            }
            else
            {
                logger.Log("Setup productId is empty");
            }

        };

        logger.Log("Setup purchases Count " + Master.purchases.Count);
        foreach (var item in Master.purchases)
        {
            RegistProduct(item.productId);
        }

        logger.Log("Setup packProducts Count " + Master.packProducts.Count);
        foreach (var item in Master.packProducts)
        {
            RegistProduct(item.productId);
        }

        logger.Log("Setup subscription Count " + Master.subscriptions.Count);
        foreach (var item in Master.subscriptions)
        {
            RegistProduct(item.productId);
        }

        logger.Log("Setup vip Count " + Master.vip.Count);
        foreach (var item in Master.vip)
        {
            RegistProduct(item.productId);
        }

        /* Google Play Receipt Check */
        Observable.FromEvent<GooglePlayReceipt>(h => iAPManager.OnGoogleExpireCheck += h, h => iAPManager.OnGoogleExpireCheck -= h)
            .Subscribe(
                result =>
                {
                    // The server checks the Google purchase token, and the VIP master is looked up
                    // only if that check succeeds. First throws when no VIP master has this
                    // productID; the catch below logs that. When the returned expiry is later than
                    // DateTime.Now, hasVip becomes true and the server is sent the new expiry,
                    // with its reply ignored.
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.VipExpireDateCheckForPlatform(result.productID, result.purchaseToken, (platformResult, expire_date, platformCode) =>
                    {
                        if( platformResult )
                        {
                            try
                            {
                                Vip vip = Master.vip.Where(one => one.productId == result.productID).First();
                                logger.LogFormat("Date Compare (google) receipt={0} now={1}", expire_date, DateTime.Now);
                                if (expire_date > System.DateTime.Now)
                                {
                                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.iAPController.hasVip.Value = true;
                                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.VipExpireDateUpdate(vip.id, expire_date, result.transactionID, (updateResult, updateCode) =>
                                    {
                                    });
                                }
                            }
                            catch(Exception ex)
                            {
                                logger.Error("VipExpireDateUpdate error " + ex.Message);
                            }
                        }
                    });


                }
            );
        
        /* Apple In App Purchase */
        Observable.FromEvent<AppleInAppPurchaseReceipt>(h => iAPManager.OnAppleExpireCheck += h, h => iAPManager.OnAppleExpireCheck -= h)
            .Subscribe(
                result =>
                {
                    try
                    {
                        // The Apple path uses the receipt's own expiration date with no server
                        // check first. First throws for a productID that matches no VIP master,
                        // and the catch below logs it.
                        Vip vip = Master.vip.Where(one => one.productId == result.productID).First();
                        // Nine hours are added to the receipt's expiry before it is compared with
                        // local DateTime.Now.
                        DateTime expire_date = result.subscriptionExpirationDate.AddHours(9);
                        logger.LogFormat("Date Compare (Apple) receipt={0} now={1}", expire_date, DateTime.Now);
                        if (expire_date > System.DateTime.Now)
                        {
                            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.iAPController.hasVip.Value = true;
                            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.VipExpireDateUpdate(vip.id, expire_date, result.transactionID, (updateResult, code) =>
                            {
                            });
                        }
                    }
                    catch(Exception ex)
                    {
                        logger.Error("VipExpireDateUpdate error " + ex.Message);
                    }
                }
            );

        /* hasVip continue */
        SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.iAPController.hasVip.Subscribe(
            value => {
                // BoolReactiveProperty sends its current value on subscribe and after that only
                // changes, so this runs when hasVip becomes true, not again while it stays true.
                // It resets the last expire-dialog time to MinValue, moves both VIP pop-up times
                // seven days ahead and stores the VIP type fetched from the server.
                if(value)
                {
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.LastVipExpireShowTime = DateTime.MinValue;
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.NextGachaVipPopTime = System.DateTime.Now.AddDays(7);
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.NextClearningVipPopTime = System.DateTime.Now.AddDays(7);
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.VipGetStatus((result, type, date, code) =>
                    {
                        logger.Log("update vip type " + type);
                        SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.userTemporary.vipType = type;
                    });
                }
             }).AddTo(this);


        // Stopping by name first leaves at most one waiting coroutine, so a repeated Setup
        // replaces the pending product list instead of registering it twice. The receipt and
        // hasVip subscriptions above are still added again on each call.
        StopCoroutine("WaitSetUserId");
        StartCoroutine("WaitSetUserId", iapItemList);
    }

    IEnumerator WaitSetUserId(List<InAppPurchaseItem> iapItemList)
    {
        // Polls once per frame until the first login session flag is set. The manager receives no
        // products, and isIAPSupported is not updated, before then.
        while (!SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.userTemporary.firstLoginSession)
        {
            yield return null;
        }

        iAPManager.SetUp(iapItemList);

        isIAPSupported = iAPManager.CheckPaymentRestrictions();
    }

    /// <summary>
    /// Procs the validation receipt.
    /// </summary>
    /// <param name="product">Product.</param>
    private void ProcValidationReceipt(Product product)
    {
        // Shared completion handler for all four server buy calls; success means the server
        // accepted the receipt.
        var checkReceipt = new System.Action<bool, int>((success, code) =>
        {
            if (success)
            {
                // With code 2001 the purchase is only logged: it is not confirmed, reported to
                // KPI, shown or emitted as succeeded.
                if (code == 2001)
                {
                    logger.Log("ProcValidationReceipt 購入処理は成功だが有効期限切れ\u3000" + product.definition.id);
                }
                else
                {
                    //消耗品
                    iAPManager.ConfirmPurchasing(product);
                    // Reports the store's localized price, converted to double, with the full
                    // product id. This runs after ConfirmPurchasing.
                    App.System.KPIManager.SendPurchase(product.definition.id, (double)product.metadata.localizedPrice);

                    var message = "ご購入ありがとうございます。";

                    bool isVip = false;
                    // Only a product listed in the VIP master gets the extra status line and sets
                    // isVip.
                    foreach (var master in Master.vip)
                    {
                        if (master.productId == product.definition.id)
                        {
                            message += "\n\n";
                            message += "ステータス・解約方法はメニュー内の【らくちんカード】からご確認いただけます。";
                            isVip = true;
                            break;
                        }
                    }

                    // A new dialog opens unless one is still open with the same text and this is a
                    // VIP purchase. For example, two VIP validations that finish while the first
                    // thanks dialog is showing open a single dialog, and its OK emits only the
                    // first product id. Two pack purchases open two dialogs, and okDialog then
                    // refers to the second.
                    if (okDialog == null || okDialog == null || okDialog.text != message || !isVip)
                    {
                        okDialog = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog(message);
                        okDialog.OnOk = () => {
                            OnBuyDialogOk(product.definition.id);
                            okDialog = null;
                        };
                    }

                    // Emitted whether or not a new dialog was opened, before the player presses
                    // OK.
                    OnSucceeded(product.definition.id);
                }
            }
            else
            {
                // Retry reruns the whole routine and sends the same receipt again. Declining runs
                // no code from here, so the purchase stays unconfirmed.
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenYesNoDialog("購入処理に失敗しました(" + code + ")\nリトライしますか？\n", () =>
                {
                    ProcValidationReceipt(product);
                });
            }

        });

        logger.Log("ProcValidationReceipt: " + product.definition.id);
        // Tables are searched in the order subscriptions, packs, purchases, vip, and the first
        // match wins. A product found in none of them gets no server call, so checkReceipt is not
        // run for it.
        foreach (var master in Master.subscriptions)
        {
            if (master.productId == product.definition.id)
            {
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BuySubscription(master.id, product.definition.id, product.receipt, checkReceipt);
                return;
            }
        }
        foreach (var master in Master.packProducts)
        {
            if (master.productId == product.definition.id)
            {
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BuyPack(master.id, product.definition.id, product.receipt, checkReceipt);
                return;
            }
        }
        foreach (var master in Master.purchases)
        {
            if (master.productId == product.definition.id)
            {
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BuyDia(master.id, product.definition.id, product.receipt, checkReceipt);
                return;
            }
        }
        foreach (var master in Master.vip)
        {
            if (master.productId == product.definition.id)
            {
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BuyVip(master.id, product.definition.id, product.receipt, checkReceipt);
                return;
            }
        }

   }

    //----
    /// <summary>
    /// Raises the initialized success event.
    /// </summary>
    public void OnInitializedSuccess()
    {
        // Marks the store ready, then asks the server whether the stored VIP expiry has passed.
        isIAPInitialized = true;

        logger.LogFormat("OnInitializedSuccess {0}", SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.user.id);
        SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.VipExpireDateCheckForMySQL((result, isExpire, code) =>
        {
            if (result)
            {
                logger.Log("OnInitializedSuccess Vip isExpire=" + isExpire);
                // An expired record starts a Google receipt check on the manager. A record that
                // has not expired sets hasVip directly, without reading any store receipt.
                if (isExpire)
                {
                    /* Send google receipt*/
                    iAPManager.GoogleReceiptCheck();
                }
                else
                {
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.iAPController.hasVip.Value = true;
                }

            }
            else
            {
                logger.Error("OnInitializedSuccess VipExpireDateCheckForMySQL failed");
            }
        });
    }

    /// <summary>
    /// Polls FindObjectOfType each frame until a HomeDialogController exists. It then opens the iOS
    /// expiry dialog each time that controller reports its check dialogs finished; the subscription
    /// is tied to this component's lifetime.
    /// </summary>
    IEnumerator WaitWithShowIOSVipExpireCheckDialog()
    {
        HomeDialogController hdc = null;
        logger.Log("ShowIOSVipExpireCheckDialog Wait show HomeDialogController");
        while (hdc == null)
        {
            hdc = UnityEngine.Object.FindObjectOfType<HomeDialogController>();
            yield return null;
        }

        logger.Log("ShowIOSVipExpireCheckDialog Found HomeDialogController");
        hdc.CheckDialogFinishedAsObservable()
            .Subscribe(_ => {
                logger.Log("ShowIOSVipExpireCheckDialog CheckDialogFinishedAsObservable");
                ShowIOSVipExpireCheckDialog();
            }).AddTo(this);
    }

    public void ShowIOSVipExpireCheckDialog()
    {
        // The dialog loads a page built from the API base URL.
        UI_DialogiOSVipCheckExpire dialog = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenDialog<UI_DialogiOSVipCheckExpire>(iOSVipExpireCheckDialogPrefab, true);
        dialog.url = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BaseUrl + "page/vip_expire_check.html";
        dialog.OnYes = () =>
        {
            // Yes stores DateTime.MaxValue and asks the store to refresh the app receipt; No
            // stores the current time. If that refresh fails, OnRefreshPurchase then overwrites
            // MaxValue with the current time, the same as No.
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.LastVipExpireShowTime = DateTime.MaxValue;
            iAPManager.RefreshAppReceipt();
        };
        dialog.OnNo = () =>
        {
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.LastVipExpireShowTime = System.DateTime.Now;
        };
    }

    /// <summary>
    /// Raises the initialized failed event.
    /// </summary>
    /// <param name="result">Result.</param>
    public void OnInitializedFailed(InitializationFailureReason result)
    {
        isIAPInitialized = false;
    }

    /// <summary>
    /// Raises the refresh purchase event.
    /// </summary>
    /// <param name="isSuccess">If set to <c>true</c> is success.</param>
    public void OnRefreshPurchase(bool isSuccess)
    {
        logger.Log("** リフレッシュ:" + (isSuccess ? "成功" : "失敗"));
        if (!isSuccess)
        {
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.LastVipExpireShowTime = System.DateTime.Now;
        }
    }

    /// <summary>
    /// Raises the restored purchase event.
    /// </summary>
    /// <param name="isSuccess">If set to <c>true</c> is success.</param>
    public void OnRestoredPurchase(bool isSuccess)
    {
        // A failed restore records the current time in the same preference as a failed refresh.
        logger.Log("** リストア:" + (isSuccess ? "成功" : "失敗"));
        if (!isSuccess)
        {
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.pref.LastVipExpireShowTime = System.DateTime.Now;
        }
    }

    /// <summary>
    /// Raises the purchased event.
    /// </summary>
    /// <param name="isSuccess">If set to <c>true</c> is success.</param>
    public void OnPurchased(bool isSuccess, Product product, PurchaseFailureReason result)
    {
        // Success only starts server validation; ConfirmPurchasing happens later, inside
        // ProcValidationReceipt.
        if (isSuccess)
        {
            //アイテム付与処理
            logger.Log("** 課金成功:レシート検証開始");
            ProcValidationReceipt(product);
        }
        else
        {
            // 購入失敗時はメッセージ
            switch (result)
            {
                // ExistingPurchasePending is only logged, and any reason without a case here shows
                // no dialog. Every failure still emits on the failed stream below.
                case PurchaseFailureReason.ExistingPurchasePending:
                    logger.Log("** ExistingPurchasePending");
                    break;
                //商品コードが存在しない
                case PurchaseFailureReason.ProductUnavailable:
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("指定の商品は存在しません。");
                    break;
                //端末がApp内課金を無効にしている
                case PurchaseFailureReason.PurchasingUnavailable:
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("お使いの端末は課金機能が無効になっています。");
                    break;
                //ユーザーが購入をキャンセルした
                case PurchaseFailureReason.UserCancelled:
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("購入をキャンセルしました。");
                    break;
                case PurchaseFailureReason.PaymentDeclined:
                case PurchaseFailureReason.Unknown:
                    SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog("購入に失敗しました。\n時間を置いてから再度行ってください。");
                    break;
            }

            // A failure can arrive without a product or definition; the failed stream then
            // receives an empty string.
            if (product != null && product.definition != null)
            {
                OnFailed(product.definition.id);
            }
            else
            {
                OnFailed(string.Empty);
            }
        }

        // Runs in both branches, so after a success the loading indicator is hidden while server
        // validation is still pending.
        SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.ShowLoading(false);
    }

    // ダイヤ・コインの購入
    public void BuyPackForDiaOrCoin(PackProduct master)
    {
        // Buy is declared before Complete so the retry closure inside Complete can call it. It is
        // assigned before the first Invoke, so a retry always finds it set. This path calls the
        // server API with the master record without going through the store manager, and reports
        // master.price to KPI instead of a store price.
        System.Action Buy = null;
        var Complete = new System.Action<bool, int>((success, code) =>
        {
            if (success)
            {
                App.System.KPIManager.SendPurchase(master.productId, master.price);

                var message = "ご購入ありがとうございます。";
                var ok = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog(message);
                ok.OnOk = () => {
                    OnBuyDialogOk(master.productId);
                };

                OnSucceeded(master.productId);
            }
            else
            {
                SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenYesNoDialog("購入処理に失敗しました(" + code + ")\nリトライしますか？\n", () =>
                {
                    Buy.Invoke();
                });
            }

        });

        Buy = () =>
        {
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.api.BuyPackForDiaOrCoin(master, Complete);

        };
        Buy.Invoke();
    }

    // アイテム（Diaパック、Coinパック、サブスク、先取り、VIP）購入ボタンの処理関数
    public void BuyItem(string productId)
    {
        BuyItemWithUnityIAP(productId);
    }

    /// <summary>
    /// The loading indicator shown here is hidden by OnPurchased once the store answers, or right
    /// below if the manager refuses to start the purchase.
    /// </summary>
    void BuyItemWithUnityIAP(string productId)
    {
        SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.ShowLoading(true);

        // Unity内課金機能での購入処理
        if (iAPManager.BuyItem(productId))
        {
            logger.Log("** 購入開始");
        }
        else
        {
            // When the manager refuses, the message is picked in priority order: not initialized
            // first, then a purchase already in progress, otherwise a generic failure.
            string message = string.Empty;
            // 初期化出来ていない
            if (!isIAPInitialized)
            {
                message = "初期化が完了していません。\n暫くお待ちください。";
            }
            // 処理中
            else if (iAPManager.isPurchaseInProgress)
            {
                message = "現在課金処理中です。\n暫くお待ちください。";
            }
            else
            {
                message = "購入に失敗しました。\n時間を置いてから再度行ってください。";
            }
            var dialog = SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.dialogManager.OpenOkDialog(message);
            dialog.AutoClose = true;
            SingletonMonoBehaviour<Cymemex.Framework.Core>.I.App.ShowLoading(false);

            OnFailed(productId);
        }
    }

    /// <summary>
    /// Each of these emitters does nothing while no one has requested the matching stream.
    /// </summary>
    void OnSucceeded(string productId)
    {
        if (succeeded != null)
        {
            succeeded.OnNext(productId);          
        }
    }

    void OnFailed(string productId)
    {
        if (failed != null)
        {
            failed.OnNext(productId);
        }
    }

    void OnBuyDialogOk(string productId)
    {
        if(buyDialogOk != null)
        {
            buyDialogOk.OnNext(productId);
        }        
    }

    public IObservable<string> SucceededAsObservable()
    {
        // Created on the first request and reused afterwards, so every caller shares one subject.
        return succeeded ?? (succeeded = new Subject<string>());
    }

    public IObservable<string> FailedAsObservable()
    {
        return failed ?? (failed = new Subject<string>());
    }

    public IObservable<string> BuyDialogOkAsObservable()
    {
        return buyDialogOk ?? (buyDialogOk = new Subject<string>());
    }
    #endregion
    //----
    #region Coroutine
    #endregion
    #region Protected methods
    #endregion
    #region Private methods
    #endregion
}
