// Stand-in for Unity IAP (UnityEngine.Purchasing and .Security): the store answers unpaid unless a test's own call makes it pay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    /// <summary>Test switches for the store stand-in (not part of Unity IAP). The game and the player never call these.</summary>
    public static class StoreStandIn
    {
        private static bool _payNext;
        internal static readonly HashSet<string> IssuedTransactions = new HashSet<string>();
        private static int _transactions;

        /// <summary>Price every product reports.</summary>
        public static decimal Price = 1.99m;
        public static string Currency = "USD";
        /// <summary>Purchases asked for, by product id (paid or not).</summary>
        public static readonly List<string> Requests = new List<string>();

        /// <summary>The next purchase is paid: ProcessPurchase gets the product with a receipt the validator accepts.</summary>
        public static void PayNextPurchase() { _payNext = true; }

        /// <summary>Back to the default (unpaid), nothing recorded.</summary>
        public static void Reset() { _payNext = false; Requests.Clear(); }

        internal static bool TakePayment()
        {
            bool paid = _payNext;
            _payNext = false;
            return paid;
        }

        internal static string NewReceipt(string productId)
        {
            string tx = "STANDIN." + (++_transactions);
            IssuedTransactions.Add(tx);
            var payload = JsonSerializer.Serialize(new { productId, transactionId = tx, purchaseTime = DateTime.UtcNow.ToString("o"), packageName = Application.identifier });
            return JsonSerializer.Serialize(new { Store = "StandInStore", TransactionID = tx, Payload = payload });
        }
    }

    /// <summary>
    /// Each enum has only one value, where Unity IAP also has, for example, Consumable and
    /// Subscription products and a Pending processing result.
    /// </summary>
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => _instance;
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    /// <summary>Store-specific ids of a product: id per store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) _byStore[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
        public string id { get; }
        public string storeSpecificId { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// This is always true, whereas in Unity IAP it depends on the store's answer.
        /// </summary>
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] _products;
        internal ProductCollection(Product[] products) { _products = products; }
        public Product[] all => _products;
        public Product WithID(string id) => _products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    /// <summary>
    /// Unity IAP's controller also has ConfirmPendingPurchase and FetchAdditionalProducts; only
    /// these members exist here.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        private ConfigurationBuilder() { }
        /// <summary>
        /// The modules are ignored: every builder starts empty and is bound to no store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs = null)
        {
            string storeId = id;
            // Only the GooglePlay id is taken, whatever platform runs, whereas Unity IAP uses the
            // id for the store actually in use.
            if (storeIDs != null)
                foreach (var kv in storeIDs) if (kv.Key == GooglePlay.Name) storeId = kv.Value;
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeId));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Initialises at once: OnInitialized gets a controller with the configured products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // This fails only when no products were configured, and it calls back before
            // Initialize returns; Unity IAP asks the store and answers later.
            if (builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
            var controller = new StandInStoreController(listener, builder.products);
            Debug.Log("[Store] initialised with " + builder.products.Count + " products");
            listener.OnInitialized(controller, controller);
        }
    }

    internal class StandInStoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener _listener;
        public ProductCollection products { get; }

        public StandInStoreController(IStoreListener listener, List<ProductDefinition> definitions)
        {
            _listener = listener;
            string price = StoreStandIn.Currency == "USD" ? "$" + StoreStandIn.Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
                : StoreStandIn.Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + StoreStandIn.Currency;
            products = new ProductCollection(definitions.Select(d =>
                new Product(d, new ProductMetadata(price, StoreStandIn.Currency, StoreStandIn.Price))).ToArray());
        }

        public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));

        /// <summary>Unpaid by default: ends in OnPurchaseFailed(PaymentDeclined). Paid only after StoreStandIn.PayNextPurchase().</summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null) return;
            StoreStandIn.Requests.Add(product.definition.id);
            if (!StoreStandIn.TakePayment())
            {
                Debug.Log("[Store] purchase of " + product.definition.id + " not paid (PaymentDeclined)");
                // Every unpaid request gives PaymentDeclined, the only failure reason defined
                // here.
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = StoreStandIn.NewReceipt(product.definition.id);
            product.transactionID = JsonDocument.Parse(product.receipt).RootElement.GetProperty("TransactionID").GetString();
            Debug.Log("[Store] purchase of " + product.definition.id + " paid, transaction " + product.transactionID);
            // ProcessPurchase runs before InitiatePurchase returns, and its result is discarded.
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        /// <summary>
        /// Only the product id is kept, whereas the real receipt also carries transaction, package
        /// and purchase details.
        /// </summary>
        public GooglePlayReceipt(string productID) { this.productID = productID; }
        public string productID { get; }
    }

    /// <summary>Generated key data in the real project; here opaque bytes that nothing decodes.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[] { 0x53, 0x54, 0x41, 0x4e, 0x44, 0x2d, 0x49, 0x4e, 0x2d, 0x47, 0x50 };
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[] { 0x53, 0x54, 0x41, 0x4e, 0x44, 0x2d, 0x49, 0x4e, 0x2d, 0x41, 0x50 };
    }

    /// <summary>
    /// Accepts only receipts issued by the store stand-in for this app id; anything else throws
    /// IAPSecurityException, as the real validator does for a bad receipt.
    /// </summary>
    public class CrossPlatformValidator
    {
        private readonly string _appId;

        /// <summary>
        /// Both key arguments are ignored. The real validator checks receipt signatures with them,
        /// while this one checks only the transaction record and the app id.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { _appId = appBundleId; }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            try
            {
                using var receipt = JsonDocument.Parse(unityIAPReceipt);
                string tx = receipt.RootElement.GetProperty("TransactionID").GetString();
                using var payload = JsonDocument.Parse(receipt.RootElement.GetProperty("Payload").GetString());
                var p = payload.RootElement;
                if (!StoreStandIn.IssuedTransactions.Contains(tx) || p.GetProperty("transactionId").GetString() != tx)
                    throw new IAPSecurityException("Receipt not issued by the store");
                if (p.GetProperty("packageName").GetString() != _appId)
                    throw new IAPSecurityException("Receipt for another app");
                return new IPurchaseReceipt[] { new GooglePlayReceipt(p.GetProperty("productId").GetString()) };
            }
            catch (IAPSecurityException) { throw; }
            catch (Exception e) { throw new IAPSecurityException("Malformed receipt: " + e.Message); }
        }
    }
}
