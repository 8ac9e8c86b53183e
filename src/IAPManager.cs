/*
 * Drives store purchases through Unity IAP. Init builds the product catalogue from title data once
 * per app run, OnInitialized stores the controller, and BuyProduct starts one purchase at a time.
 * The store later answers through ProcessPurchase or OnPurchaseFailed. These route the result to
 * the callbacks saved for the purchase in flight, or else to a per-product callback, and then
 * clear the busy flag. The purchase state is static, so every instance shares it. The receipt
 * classes hold store receipt data, and the Google variant parses its payload JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.UI;
using UnityEngine;
using Newtonsoft.Json;

public class IAPManager : MonoBehaviour, IStoreListener, IStoreCallback
{
    public static IAPManager instance = null;

    public Dictionary<string, SubscriptionInfo> allSubscriptions = new Dictionary<string, SubscriptionInfo>();
    List<string> ownedProducts = new List<string>();

    static UnityEngine.Purchasing.IStoreController storeController = null;
    static IExtensionProvider storeExtensionProvider = null;

    IStoreExtension ext;
    IAppleExtensions appleExtensions;

    /// <summary>
    /// Set when a purchase is started and cleared by ProcessPurchase or OnPurchaseFailed. While it
    /// is set, BuyProduct refuses new purchases.
    /// </summary>
    static bool isBusy = false;
    static Action<string> failCallBack = null;
    static Action<string, Product> successCallBack;

    /// <summary>
    /// Keyed by product ID and used when a purchase completes with no pending success callback.
    /// Only the first callback registered for a product is kept.
    /// </summary>
    static Dictionary<string, Action<string, Product>> purchaseCallbacks = new Dictionary<string, Action<string, Product>>();

    static bool initialised = false;

    public const string subscriptionID = "demogame_subscription";

    public class IAPReceipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;

        public virtual void InitPayload() { }
    }

    public class IOSReceipt : IAPReceipt
    {
    }

    public class GoogleReceipt : IAPReceipt
    {
        public GooglePlayIAPPayload GooglePayload;

        /// <summary>
        /// Must be called after Payload is set, since it parses that string as JSON into
        /// GooglePayload with Json.NET.
        /// </summary>
        public override void InitPayload()
        {
            GooglePayload = JsonConvert.DeserializeObject<GooglePlayIAPPayload>(Payload);
        }
    }

    public class GooglePlayIAPPayload
    {
        public string json;
        public string signature;
    }

    public class GooglePayloadJSONData
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
    }

    public ProductCollection products
    {
        get { return null; }
    }

    public bool useTransactionLog { get; set; }

    public void Init()
    {
        if (instance == null)
        {
            instance = this;
        }
        // The static flag makes later Init calls, on this or any other instance, skip the
        // catalogue setup.
        if (initialised == false)
        {
            InitProducts();
        }
        initialised = true;
    }

    public void InitProducts()
    {
        if (storeController == null)
        {
            if (IsInitialized())
            {
                return;
            }

            // Every key in the title data's iapData becomes a product of its configured type.
            // Initialize completes asynchronously through OnInitialized or OnInitializeFailed.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (var iap in TitleDataManager.HatchTitleData.iapData)
            {
                builder.AddProduct(iap.Key, iap.Value.productType);
            }

            UnityPurchasing.Initialize(this, builder);
        }
    }


    public static bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    /// <summary>
    /// Returns "N/A" until the store is ready and "MissingProduct" for an unknown ID. Otherwise it
    /// returns the store's localised price string.
    /// </summary>
    public string GetCostText(string _productID)
    {
        if (!IsInitialized())
        {
            return "N/A";
        }

        var product = storeController.products.WithID(_productID);

        if (product != null && product.metadata != null)
        {
            return product.metadata.localizedPriceString;
        }

        return "MissingProduct";
    }

    public static void BuyProduct(string productId, Action<string, Product> callbackSuccess, Action<string> callbackFailed)
    {
        // The per-product callback is registered before the busy check, so even a refused call
        // leaves it in place for a later ProcessPurchase.
        if (!purchaseCallbacks.ContainsKey(productId))
        {
            purchaseCallbacks.Add(productId, callbackSuccess);
        }

        Debug.Log("Buy Product Function");

        // A busy call returns without invoking either callback.
        if (isBusy)
        {
            Debug.Log("IAP manager is busy - failed to purchase: " + productId);
            return;
        }


        bool IsReady = IsInitialized();

        if (IsReady)
        {
            Product product = storeController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log("INSIDE BUY PRODUCT: Product: " + product.definition.id);
                // Stored statically for the store's asynchronous reply to this purchase.
                successCallBack = callbackSuccess;
                failCallBack = callbackFailed;
                isBusy = true;
                storeController.InitiatePurchase(product);
            }
            else
            {                
                callbackFailed("Product purchase not sent. Product unavailable");
            }
        }
        else
        {
            callbackFailed("Store not initialized!");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;
        Debug.Log("IAPs Initialized!");
    }

    public void RestorePurchases()
    {
        Debug.Log("Cannot Restore Purchases In Editor");
    }

    void DisplayPlayFabError(HatchiPlayFabError _error)
    {
        HatchiErrorUtils.DisplayError(_error, null);

        UIMaster.SpinningBlocker.Hide();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(string.Format("Process purchase for ID: {0}", args.purchasedProduct.definition.id));
        // The pending success callback takes priority and is cleared after use. The per-product
        // callback covers purchases that arrive with none pending.
        if (successCallBack != null)
        {
            Debug.Log("Success callback");
            successCallBack(args.purchasedProduct.definition.id, args.purchasedProduct);
            string lTempId = args.purchasedProduct.definition.id;
            successCallBack = null;
        }
        else if (purchaseCallbacks.ContainsKey(args.purchasedProduct.definition.id))
        {
            Debug.Log("Purchase callback");
            if (purchaseCallbacks[args.purchasedProduct.definition.id] != null)
            { 
                purchaseCallbacks[args.purchasedProduct.definition.id](args.purchasedProduct.definition.id, args.purchasedProduct);
            }
        }
        else
        {
            Debug.Log("Handle purchase");
        }

        isBusy = false;

        // Complete tells Unity IAP the purchase is finished, whichever branch ran.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase failed");

        if (failCallBack != null)
        {
            failCallBack(failureReason.ToString());
        }

        // The success callback is dropped, so a later ProcessPurchase falls through to the
        // per-product callback. failCallBack is left as it was.
        successCallBack = null;

        isBusy = false;

        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void OnProductsRetrieved(List<ProductDescription> products)
    {
                   
    }

    /// <summary>
    /// These IStoreCallback members only log or do nothing.
    /// </summary>
    public void OnPurchaseFailed(PurchaseFailureDescription desc)
    {
        Debug.Log("New unity failed callback called! " + desc.reason);
    }

    public void OnPurchaseSucceeded(string storeSpecificId, string receipt, string transactionIdentifier)
    {
        Debug.Log("New unity success callback called!: " + storeSpecificId);
    }

    public void OnSetupFailed(InitializationFailureReason reason)
    { }
}
