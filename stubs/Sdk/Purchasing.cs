// Stand-in for the Unity IAP billing service (UnityEngine.Purchasing): it initialises the listener at once;
// every purchase answers unpaid (OnPurchaseFailed) unless a test's own call to Pay made the product paid,
// and restoring hands ProcessPurchase only the products so paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is ignored; Unity IAP keeps it in the product definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product { definition = new ProductDefinition { id = id } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static readonly HashSet<string> paid = new HashSet<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener, products = builder.products };
            listener.OnInitialized(store, store);
        }

        // Tests only: the store takes the payment for this product from now on; null takes every payment back.
        internal static void Pay(string productId)
        {
            if (productId == null)
            {
                paid.Clear();
                return;
            }
            paid.Add(productId);
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            internal List<Product> products;

            public void InitiatePurchase(string productId)
            {
                Product product = products.Find(p => p.definition.id == productId);
                if (product != null && paid.Contains(productId))
                {
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            /// <summary>
            /// Any extension type but IAppleExtensions makes this cast throw InvalidCastException.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            /// <summary>
            /// Restores on any platform and always reports success to the callback, where Unity IAP
            /// passes the real outcome.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (Product product in products)
                {
                    if (paid.Contains(product.definition.id))
                    {
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    }
                }
                callback(true);
            }
        }
    }
}
