// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initialises the products the configuration
// names (store ids from IDs for GooglePlay), and every purchase is declined (OnPurchaseFailed with
// PaymentDeclined) unless test code sets UnityPurchasing.TestOnlyPaid. Answers arrive on the main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialize turns each product the builder holds into an available Product and answers the
    /// listener through the BestHTTP.HTTPManager queue. InitiatePurchase refuses while any purchase
    /// is in flight or a product with the same id is pending; otherwise it queues a Google Play
    /// style receipt followed by ProcessPurchase. Metadata holds the product id as title and empty
    /// price strings, unlike Unity, which fills it from the store.
    /// </summary>
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        internal Product(ProductDefinition d, bool available)
        {
            definition = d; availableToPurchase = available;
            metadata = new ProductMetadata { localizedPriceString = "", localizedTitle = d.id, localizedDescription = "", isoCurrencyCode = "" };
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) byStore[s] = id; }
        internal string For(string store) { string id; return byStore.TryGetValue(store, out id) ? id : null; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed in are ignored here, unlike Unity, which configures its stores from
        /// them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, (storeIDs == null ? null : storeIDs.For(GooglePlay.Name)) ?? id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// Test code only: makes every purchase pay. Off by default, so every purchase is declined.
        public static bool TestOnlyPaid;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products.Select(d => new Product(d, true)).ToArray());
            Debug.Log("[Purchasing] initialising " + store.products.all.Length + " products");
            BestHTTP.HTTPManager.Enqueue(() =>
            {
                if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, new Store.Extensions());
            });
        }

        class Store : IStoreController
        {
            internal class Extensions : IExtensionProvider { }
            readonly IStoreListener listener;
            readonly List<Product> pending = new List<Product>();
            Product buying;
            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection { all = all }; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("[Purchasing] purchase of " + product.definition.id + " started");
                if (buying != null || pending.Any(p => p.definition.id == product.definition.id)) { Fail(product, PurchaseFailureReason.ExistingPurchasePending); return; }
                if (!product.availableToPurchase) { Fail(product, PurchaseFailureReason.ProductUnavailable); return; }
                if (!TestOnlyPaid) { Fail(product, PurchaseFailureReason.PaymentDeclined); return; }
                buying = product;
                BestHTTP.HTTPManager.Enqueue(() =>
                {
                    buying = null;
                    product.transactionID = "GPA." + Guid.NewGuid().ToString("N");
                    string json = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "orderId", product.transactionID }, { "productId", product.definition.storeSpecificId }, { "purchaseToken", Guid.NewGuid().ToString("N") } });
                    // The signature is always empty here, unlike Google Play receipts, which carry
                    // a signature of the json.
                    string payload = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "json", json }, { "signature", "" } });
                    product.receipt = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "Store", GooglePlay.Name }, { "TransactionID", product.transactionID }, { "Payload", payload } });
                    Debug.Log("[Purchasing] " + product.definition.id + " paid (test), transaction " + product.transactionID);
                    // A Pending result keeps the product in the pending list, and later purchases
                    // of its id then fail with ExistingPurchasePending; Unity's controller
                    // releases such purchases through ConfirmPendingPurchase, which this
                    // controller lacks.
                    if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) pending.Add(product);
                });
            }

            void Fail(Product product, PurchaseFailureReason reason)
            {
                Debug.Log("[Purchasing] purchase of " + product.definition.id + " failed: " + reason);
                BestHTTP.HTTPManager.Enqueue(() => listener.OnPurchaseFailed(product, reason));
            }
        }
    }
}
