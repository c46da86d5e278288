// Stands in for UnityEngine.Purchasing (in-app purchases): the store answers unpaid; only a test's ApproveNextPurchaseForTest() lets one purchase through.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity's ProductType also has Subscription; this stub has only these two.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }

    /// <summary>
    /// Only Complete exists here; Unity's PurchaseProcessingResult also has Pending, for purchases
    /// the game confirms later.
    /// </summary>
    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction
    }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public class ProductDefinition
    {
        public string id { get; }

        public ProductDefinition(string id) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }

        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(new ProductDefinition(id)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static bool approveNext;

        // A new game starts without an approval that a test of the last one did not use.
        static UnityPurchasing() { EngineLoop.OnReset += () => approveNext = false; }

        /// <summary>For tests only: the next InitiatePurchase succeeds instead of being declined.</summary>
        public static void ApproveNextPurchaseForTest() => approveNext = true;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // The listener gets OnInitialized before Initialize returns, and never
            // OnInitializeFailed; Unity IAP initializes asynchronously and calls the listener back
            // later, on success or on failure.
            listener.OnInitialized(new StoreController(listener, builder.products), new ExtensionProvider());
        }

        private class ExtensionProvider : IExtensionProvider
        {
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;
            private readonly List<Product> products;

            public StoreController(IStoreListener listener, List<Product> products) { this.listener = listener; this.products = products; }

            // The store answers on the next frame, as a store answers after its own dialog.
            public void InitiatePurchase(string productId)
            {
                Product product = products.Find(p => p.definition.id == productId);
                bool approved = approveNext;
                approveNext = false;
                System.Action answer = null;
                answer = () =>
                {
                    EngineLoop.OnBeforeUpdate -= answer;
                    if (approved) { listener.ProcessPurchase(new PurchaseEventArgs(product)); }
                    else { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }
                };
                EngineLoop.OnBeforeUpdate += answer;
            }
        }
    }
}
