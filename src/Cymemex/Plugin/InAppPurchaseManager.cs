using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Cymemex.Plugin
{
    /// <summary>
    /// The app's side of the engine's purchasing service: registers the products, starts a
    /// purchase one at a time, hands each bought product to OnPurchased and keeps it pending
    /// until ConfirmPurchasing (after the server has checked the receipt), and reads the held
    /// store receipts for the subscription checks.
    /// </summary>
    public class InAppPurchaseManager : MonoBehaviour, IStoreListener
    {
        public Action OnInitializedSuccess;
        public Action<InitializationFailureReason> OnInitializedFailed;
        public Action<bool> OnRestoredPurchase;
        public Action<bool> OnRefreshPurchase;
        public Action<bool, Product, PurchaseFailureReason> OnPurchased;
        public event Action<GooglePlayReceipt> OnGoogleExpireCheck;
        public event Action<AppleInAppPurchaseReceipt> OnAppleExpireCheck;

        public bool isPurchaseInProgress { get; private set; }

        IStoreController controller;
        IExtensionProvider extensions;
        bool unavailable;

        public void SetUp(List<InAppPurchaseItem> items)
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var item in items) builder.AddProduct(item.productId, item.productType);
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>False once the store has said that this device cannot pay.</summary>
        public bool CheckPaymentRestrictions() { return !unavailable; }

        /// <summary>Starts buying; false when the store is not ready, a purchase runs, or the id is unknown.</summary>
        public bool BuyItem(string productId)
        {
            if (controller == null || isPurchaseInProgress) return false;
            var product = controller.products.WithID(productId);
            if (product == null || !product.availableToPurchase) return false;
            isPurchaseInProgress = true;
            controller.InitiatePurchase(product);
            return true;
        }

        public void ConfirmPurchasing(Product product) { controller.ConfirmPendingPurchase(product); }

        /// <summary>Confirms every purchase still held; true when there was none.</summary>
        public bool ClearPurchase()
        {
            if (controller == null) return true;
            var none = true;
            foreach (var product in controller.products.all)
                if (product.hasReceipt) { controller.ConfirmPendingPurchase(product); none = false; }
            isPurchaseInProgress = false;
            return none;
        }

        public void RestorePurchase()
        {
            if (extensions == null) { Report(OnRestoredPurchase, false); return; }
            Action<bool> done = ok => Report(OnRestoredPurchase, ok);
            if (Application.platform == RuntimePlatform.IPhonePlayer) extensions.GetExtension<IAppleExtensions>().RestoreTransactions(done);
            else extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(done);
        }

        /// <summary>Asks the App Store for a fresh receipt, then checks it.</summary>
        public void RefreshAppReceipt()
        {
            if (extensions == null) { Report(OnRefreshPurchase, false); return; }
            extensions.GetExtension<IAppleExtensions>().RefreshAppReceipt(
                receipt => { Report(OnRefreshPurchase, true); CheckAppReceipt(); },
                () => Report(OnRefreshPurchase, false));
        }

        public void GoogleReceiptCheck() { CheckReceipts(); }
        public void CheckAppReceipt() { CheckReceipts(); }

        /// <summary>Raises the expiry check of its store for each valid receipt the store holds.</summary>
        void CheckReceipts()
        {
            if (controller == null) return;
            var validator = new CrossPlatformValidator(null, null, Application.identifier);
            foreach (var product in controller.products.all)
            {
                if (!product.hasReceipt) continue;
                IPurchaseReceipt[] receipts;
                try { receipts = validator.Validate(product.receipt); }
                catch (IAPSecurityException) { Debug.Log("InAppPurchaseManager: invalid receipt " + product.definition.id); continue; }
                foreach (var receipt in receipts)
                {
                    if (receipt is GooglePlayReceipt && OnGoogleExpireCheck != null) OnGoogleExpireCheck((GooglePlayReceipt)receipt);
                    if (receipt is AppleInAppPurchaseReceipt && OnAppleExpireCheck != null) OnAppleExpireCheck((AppleInAppPurchaseReceipt)receipt);
                }
            }
        }

        static void Report(Action<bool> callback, bool ok) { if (callback != null) callback(ok); }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;
            if (OnInitializedSuccess != null) OnInitializedSuccess();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            unavailable = error == InitializationFailureReason.PurchasingUnavailable;
            if (OnInitializedFailed != null) OnInitializedFailed(error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            isPurchaseInProgress = false;
            if (OnPurchased != null) OnPurchased(true, e.purchasedProduct, PurchaseFailureReason.Unknown);
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            isPurchaseInProgress = false;
            if (OnPurchased != null) OnPurchased(false, product, reason);
        }
    }
}
