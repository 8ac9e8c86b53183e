// Stand-in for Unity IAP (UnityEngine.Purchasing.Extension): the store callback types that IAPManager implements or names.
namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreCallback
    {
    }

    public class PurchaseFailureDescription
    {
        public PurchaseFailureReason reason { get; }
    }
}
