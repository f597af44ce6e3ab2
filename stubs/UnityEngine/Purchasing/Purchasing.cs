// Stand-in for the engine's in-app purchasing service (UnityEngine.Purchasing and its Security
// receipt validation). It answers unpaid: initialisation succeeds with the configured products,
// every purchase fails with PaymentDeclined, restore finds nothing, and no receipt validates.
// Only a test's own call to StandInStore.SetPaid makes the next purchase of a product go through,
// with a receipt that the validator then accepts. Store answers arrive at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown
    }

    /// <summary>The stand-in store's books. Test-only: nothing in the program calls SetPaid.</summary>
    public static class StandInStore
    {
        static readonly HashSet<string> paid = new HashSet<string>();
        internal static readonly Dictionary<string, IPurchaseReceipt> receipts = new Dictionary<string, IPurchaseReceipt>();
        static int transactions;
        /// <summary>Test-only: the next purchase of this product is paid.</summary>
        public static void SetPaid(string productId) { paid.Add(productId); }
        /// <summary>Test-only: forgets paid products and issued receipts.</summary>
        public static void Reset() { paid.Clear(); receipts.Clear(); }
        internal static bool TakePaid(Product p, out string receipt)
        {
            receipt = null;
            if (!paid.Remove(p.definition.id)) return false;
            var id = "standin." + ++transactions;
            receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + id + "\",\"Payload\":\"" + p.definition.id + "\"}";
            receipts[receipt] = new GooglePlayReceipt(p.definition.id, id, id, DateTime.Now);
            return true;
        }
        internal static void Later(Action a) { EngineLoop.EndOfFrame.Enqueue(a); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        /// <summary>
        /// In this stub, metadata is never filled in, so localizedPrice stays 0; in Unity the store
        /// supplies each product's price after initialisation.
        /// </summary>
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true in this stub; in Unity it is false for a product that the store did not make
        /// available.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly List<Product> list;
        internal ProductCollection(IEnumerable<Product> products) { list = products.ToList(); }
        public Product[] all { get { return list.ToArray(); } }
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RefreshAppReceipt(Action<string> successCallback, Action errorCallback);
    }
    public interface IGooglePlayStoreExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.definitions.Select(d => new Product(d)));
            StandInStore.Later(() =>
            {
                if (builder.definitions.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
    {
        readonly IStoreListener listener;
        readonly HashSet<Product> pending = new HashSet<Product>();
        public Store(IStoreListener listener, IEnumerable<Product> products) { this.listener = listener; this.products = new ProductCollection(products); }
        public ProductCollection products { get; }
        public void InitiatePurchase(string productId)
        {
            var p = products.WithID(productId);
            if (p == null) StandInStore.Later(() => listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable));
            else InitiatePurchase(p);
        }
        public void InitiatePurchase(Product product)
        {
            StandInStore.Later(() =>
            {
                if (pending.Contains(product)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending); return; }
                if (!StandInStore.TakePaid(product, out var receipt)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                product.receipt = receipt;
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) pending.Add(product);
            });
        }
        public void ConfirmPendingPurchase(Product product) { pending.Remove(product); }
        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
        public void RestoreTransactions(Action<bool> callback) { StandInStore.Later(() => callback(true)); }
        /// <summary>
        /// In this stub the error callback is always called at the end of the frame, whereas Unity
        /// calls successCallback with the refreshed receipt when the App Store refresh succeeds.
        /// </summary>
        public void RefreshAppReceipt(Action<string> successCallback, Action errorCallback) { StandInStore.Later(errorCallback); }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception { public IAPSecurityException(string message) : base(message) { } }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, string purchaseToken, DateTime purchaseTime)
        {
            this.productID = productID; this.transactionID = transactionID; this.purchaseToken = purchaseToken; purchaseDate = purchaseTime;
        }
        public string productID { get; }
        public string transactionID { get; }
        public string purchaseToken { get; }
        public DateTime purchaseDate { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public string transactionID { get; set; }
        public DateTime purchaseDate { get; set; }
        public DateTime subscriptionExpirationDate { get; set; }
    }

    /// <summary>Accepts only receipts that the stand-in store issued for a test-paid purchase.</summary>
    public class CrossPlatformValidator
    {
        /// <summary>
        /// This stub ignores the keys and bundle ids given to either constructor; Unity's validator
        /// uses them to check a receipt's signature and that its bundle id matches.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string googleBundleId, string appleBundleId) { }
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            IPurchaseReceipt r;
            if (unityIAPReceipt == null || !StandInStore.receipts.TryGetValue(unityIAPReceipt, out r)) throw new IAPSecurityException("Invalid receipt");
            return new[] { r };
        }
    }
}
