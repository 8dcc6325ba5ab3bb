// Stand-in for the engine's in-app purchase module (UnityEngine.Purchasing) and the store behind
// it: the store initialises on the next frame, never takes a payment (every purchase fails) and
// finds nothing to restore.
using System;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled, PaymentDeclined, Unknown }

    public class ProductDefinition
    {
        public string id;
        public ProductDefinition(string id, ProductType type) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition;
        public Product(ProductDefinition definition) { this.definition = definition; }
        public override string ToString() => definition.id;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IStoreController { void InitiatePurchase(string productId); }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        /// <summary>
        /// AddProduct ignores the product here, where Unity's builder records each definition for
        /// the store; the store here learns of a product only when a purchase names it.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type) => this;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            Engine.Post(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;

            public void InitiatePurchase(string productId)
            {
                Debug.Log("[Store] purchase " + productId + ": not paid");
                // This stub declines every purchase with PaymentDeclined through Engine.Post and
                // never calls ProcessPurchase, where Unity's store would take the payment and
                // report it. The product's type is also dropped, because ProductDefinition here
                // keeps only the id.
                var product = new Product(new ProductDefinition(productId, default));
                Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[Store] restore: nothing to restore");
                Engine.Post(() => callback(true));
            }
        }
    }
}
