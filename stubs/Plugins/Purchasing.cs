// Stand-in for the store billing library (UnityEngine.Purchasing): products with prices from its own table; unpaid unless a test switches payments on.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> products = new List<Product>();

        internal void Add(Product product)
        {
            products.Add(product);
        }

        /// <summary>null when no product has that id.</summary>
        public Product WithID(string id)
        {
            foreach (Product p in products)
            {
                if (p.definition.id == id)
                    return p;
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
                instance = new StandardPurchasingModule();
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        /// <summary>
        /// Both modules are ignored and each call returns a new builder, whereas Unity IAP takes
        /// its store from the module.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // A second AddProduct with the same id is ignored, as the store keeps one per id.
            foreach (ProductDefinition d in Products)
            {
                if (d.id == id)
                    return this;
            }
            Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    /// <summary>
    /// Initialize answers the listener at once with the builder's products, each available with a
    /// price from PriceTable (DefaultPrice for an id not in it). A purchase is declined
    /// (PaymentDeclined) unless a test sets TestPaymentsAccepted.
    /// </summary>
    public static class UnityPurchasing
    {
        /// <summary>
        /// TEST ONLY. False: every purchase answers OnPurchaseFailed(PaymentDeclined). True: the
        /// purchase is paid and ProcessPurchase gets a receipt this stand-in issued.
        /// </summary>
        public static bool TestPaymentsAccepted = false;

        /// <summary>Price string and amount (USD) by product id.</summary>
        internal static readonly Dictionary<string, decimal> PriceTable = new Dictionary<string, decimal>
        {
            {"gold100", 0.99m},
            {"gold250", 1.99m},
            {"gold1000", 6.99m},
            {"gold2500", 14.99m},
            {"gold7500", 39.99m}
        };

        internal const decimal DefaultPrice = 0.99m;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStoreController controller = new StandInStoreController(listener);
            foreach (ProductDefinition definition in builder.Products)
            {
                decimal price;
                if (!PriceTable.TryGetValue(definition.id, out price))
                    price = DefaultPrice;
                // Every product gets a dollar string in invariant culture and the currency code
                // USD, whereas the store gives a price and currency localized for the user.
                string price_string = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                ProductMetadata metadata = new ProductMetadata(price_string, "USD", price);
                Product product = new Product(definition, metadata);
                product.availableToPurchase = true;
                controller.products.Add(product);
            }
            Debug.Log("UnityPurchasing: initialized with " + builder.Products.Count + " products");
            // The listener is answered before Initialize returns, whereas Unity IAP answers later,
            // after the store has replied.
            listener.OnInitialized(controller, new StandInExtensionProvider());
        }
    }

    internal class StandInExtensionProvider : IExtensionProvider
    {
    }

    /// <summary>Receipts this stand-in issued; the validator accepts only these.</summary>
    internal static class IssuedReceipts
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, Product> issued = new Dictionary<string, Product>();
        private static int next_transaction = 0;

        internal static void Issue(Product product)
        {
            lock (sync)
            {
                next_transaction++;
                string transaction_id = "STANDIN." + DateTime.UtcNow.Ticks + "." + next_transaction;
                string receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + transaction_id +
                    "\",\"ProductId\":\"" + product.definition.storeSpecificId + "\"}";
                product.transactionID = transaction_id;
                product.receipt = receipt;
                issued[receipt] = product;
            }
        }

        internal static bool TryGet(string receipt, out string product_id, out string transaction_id)
        {
            lock (sync)
            {
                Product p;
                if (receipt != null && issued.TryGetValue(receipt, out p))
                {
                    product_id = p.definition.id;
                    transaction_id = p.transactionID;
                    return true;
                }
            }
            product_id = null;
            transaction_id = null;
            return false;
        }
    }

    internal class StandInStoreController : IStoreController
    {
        private readonly IStoreListener listener;
        private readonly ProductCollection productCollection = new ProductCollection();
        private readonly List<Product> pending = new List<Product>();

        internal StandInStoreController(IStoreListener listener)
        {
            this.listener = listener;
        }

        public ProductCollection products
        {
            get { return productCollection; }
        }

        /// <summary>
        /// Every outcome reaches the listener before InitiatePurchase returns, with no purchase
        /// dialog, whereas Unity IAP returns at once and calls ProcessPurchase or OnPurchaseFailed
        /// later.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null || !product.availableToPurchase)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (pending.Contains(product))
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            if (!UnityPurchasing.TestPaymentsAccepted)
            {
                Debug.Log("UnityPurchasing: payment declined for " + product.definition.id);
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            IssuedReceipts.Issue(product);
            Debug.Log("UnityPurchasing: paid " + product.definition.id + " transaction " + product.transactionID);
            PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
            if (result == PurchaseProcessingResult.Pending)
                pending.Add(product);
            else
                Finish(product);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product == null)
                return;
            pending.Remove(product);
            Finish(product);
        }

        private void Finish(Product product)
        {
            // A finished consumable can be bought again; a non-consumable keeps its receipt.
            if (product.definition.type == ProductType.Consumable)
            {
                product.receipt = null;
                product.transactionID = null;
            }
        }
    }
}
