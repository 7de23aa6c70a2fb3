// Stand-in for Unity IAP's entry point (UnityEngine.Purchasing.UnityPurchasing). Billing is not rebuilt
// here: initialising succeeds at once with the products the builder names (the store gives no prices),
// and every purchase answers unpaid (OnPurchaseFailed with PaymentDeclined); nothing is ever granted.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        // Stand-in only, and set only by tests' code: when true a purchase is paid and reaches the listener's
        // ProcessPurchase with a fresh transaction id. Off by default and on every Engine.Reset.
        public static bool StandInPaid;

        static UnityPurchasing()
        {
            Engine.Resetting += () => StandInPaid = false;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.Definitions)
                products.Add(new Product(definition));
            listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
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
        void InitiatePurchase(string productId);
    }

    // No store extensions (Apple restore, Google Play details) exist here.
    public interface IExtensionProvider
    {
    }

    internal class ExtensionProvider : IExtensionProvider
    {
    }

    internal class StoreController : IStoreController
    {
        private readonly IStoreListener m_Listener;
        private int m_LastTransaction;

        public StoreController(IStoreListener listener, ProductCollection products)
        {
            m_Listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
                m_Listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
            else
                InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.StandInPaid)
            {
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            // The game sends only order ids that start with "GPA" to analytics.
            product.transactionID = "GPA-" + ++m_LastTransaction;
            m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
