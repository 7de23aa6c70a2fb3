using Assets.Scripts.View;
using State;
using UnityEngine;
using UnityEngine.Purchasing;

namespace IAB
{
    /// <summary>
    /// Buys the shop's packs through the store. Only a purchase the store processes is granted,
    /// through StateHolder.OnPurchaseDone; a failed or declined one grants nothing.
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        private IStoreController _storeController;

        private void Awake()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var sku in ShopViewHandler.Skus)
            {
                builder.AddProduct(sku, ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Nothing can be bought before the store is ready.
        /// </summary>
        public void BuyProductID(string productId)
        {
            if (_storeController == null)
            {
                return;
            }

            _storeController.InitiatePurchase(productId);
        }

        /// <summary>
        /// The store's localized price, or empty while the store gives none.
        /// </summary>
        public string GetProductPrice(string productId)
        {
            if (_storeController == null)
            {
                return string.Empty;
            }

            return _storeController.products.WithID(productId).metadata.localizedPriceString;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // The store stays unset: nothing can be bought and the shop shows its own prices.
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            StateHolder.OnPurchaseDone(e.purchasedProduct.definition.id, e.purchasedProduct.transactionID);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A failed or declined purchase grants nothing.
        }
    }
}
