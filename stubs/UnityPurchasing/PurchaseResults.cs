// Stand-in for Unity IAP's purchase results (UnityEngine.Purchasing): the event arguments and reasons the
// store listener gets. Billing is not rebuilt here.
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    // Never raised here: initialising always succeeds.
    public enum InitializationFailureReason
    {
    }
}
