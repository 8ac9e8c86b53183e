// Stand-in for the PlayFab client SDK: receipt validation and restore models (only the members src/ uses).
namespace PlayFab.ClientModels
{
    public class ValidateGooglePlayPurchaseRequest
    {
        public string CurrencyCode;
        public uint? PurchasePrice;
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult
    {
    }

    public class ValidateIOSReceiptRequest
    {
        public string CurrencyCode;
        public int PurchasePrice;
        public string ReceiptData;
    }

    public class ValidateIOSReceiptResult
    {
    }

    public class RestoreIOSPurchasesRequest
    {
        public string ReceiptData;
    }

    public class RestoreIOSPurchasesResult
    {
    }
}
