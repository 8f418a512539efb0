// Stand-in for Unity IAP (UnityEngine.Purchasing): a store with no payment behind it. Initialize answers
// the listener with a controller holding the configured products (no prices: the store has none);
// every purchase fails with PaymentDeclined on the next frame.
// TEST-ONLY: StoreStandIn.PayNext = true makes the next purchase go through to ProcessPurchase with a
// receipt that nothing can verify (CrossPlatformValidator rejects it). Nothing in the game or host sets it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public static class StoreStandIn
    {
        public static bool PayNext;
    }

    public enum ProductType { Consumable }

    /// <summary>
    /// This enum has no members and Initialize only ever calls OnInitialized, so OnInitializeFailed
    /// is never reached here; Unity IAP reports reasons such as PurchasingUnavailable.
    /// </summary>
    public enum InitializationFailureReason { }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public enum PurchaseProcessingResult { Complete, Pending }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    // Store-specific product ids: id -> store names.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) ids.Add(new KeyValuePair<string, string>(id, store));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The store-specific ids are ignored and each product keeps only its generic id, whereas
        /// Unity IAP uses the id listed for the current store.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; } = string.Empty;
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; } = string.Empty;
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public string receipt { get; internal set; }
        /// <summary>
        /// This is always true here; in Unity IAP it is false for a product the store could not
        /// offer.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId, string payload);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products.ConvertAll(d => new Product(d)).ToArray());
            StandInRunner.Later(() => listener.OnInitialized(store, store));
        }
    }

    internal sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;
        private int transactions;

        public ProductCollection products { get; }

        internal Store(IStoreListener listener, Product[] all)
        {
            this.listener = listener;
            products = new ProductCollection(all);
        }

        public void InitiatePurchase(string productId, string payload)
        {
            Product product = products.WithID(productId);
            // PayNext is cleared by every purchase attempt, including one for an unknown id, so it
            // covers exactly one call.
            bool pay = StoreStandIn.PayNext && product != null;
            StoreStandIn.PayNext = false;
            EngineHost.Record("purchase " + productId + (pay ? " paid (test)" : " declined"));
            StandInRunner.Later(() =>
            {
                if (product == null) { listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
                if (!pay) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"standin." + (++transactions) + "\",\"Payload\":\"unsigned\"}";
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }


        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        // Nothing was ever bought from this store, so there is nothing to restore.
        public void RestoreTransactions(Action<bool> callback) { StandInRunner.Later(() => callback(true)); }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    // Checks a receipt's signature against the store keys. No key is present and no signature can be
    // checked here, so every receipt is refused.
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("receipt cannot be verified: no store key");
        }
    }
}
