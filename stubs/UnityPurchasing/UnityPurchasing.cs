// Stand-in for Unity IAP (UnityEngine.Purchasing): the billing entry points. Takes no payment: every purchase fails, unless a test completes it.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public void AddProduct(string id, ProductType type)
        {
            products.all.Add(new Product(new ProductDefinition(id, type)));
        }
    }

    public static class UnityPurchasing
    {
        static Store store;
        static readonly List<KeyValuePair<int, Action>> due = new List<KeyValuePair<int, Action>>();
        static bool hooked;

        /// <summary>
        /// Sets up the store with the builder's products and calls listener.OnInitialized on a
        /// later frame.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store newStore = new Store(listener, builder.products);
            store = newStore;
            Debug.Log("Store: opening with " + builder.products.all.Count + " products");
            Later(() => listener.OnInitialized(newStore, newStore));
        }

        /// <summary>
        /// For tests only: completes the purchase of productId as if paid, giving the product a
        /// receipt and calling the listener's ProcessPurchase now. A failure still pending for that
        /// product is cancelled. Needs an initialised store.
        /// </summary>
        public static PurchaseProcessingResult TestCompletePurchase(string productId)
        {
            if (store == null)
            {
                throw new InvalidOperationException("UnityPurchasing.TestCompletePurchase: the store is not initialised");
            }
            Product product = store.products.WithID(productId);
            if (product == null)
            {
                throw new ArgumentException("UnityPurchasing.TestCompletePurchase: no product " + productId);
            }
            store.pending.Remove(product);
            product.receipt = Receipt(productId);
            Debug.Log("Store: purchase of " + productId + " completed by a test");
            return store.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>
        /// A receipt in the form the game reads: Store, TransactionID and a Payload holding the
        /// purchase data as json and its signature.
        /// </summary>
        static string Receipt(string productId)
        {
            string token = Guid.NewGuid().ToString("N");
            string json = JsonConvert.SerializeObject(new
            {
                orderId = "STANDIN." + token,
                packageName = Application.identifier,
                productId = productId,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                purchaseState = 0,
                purchaseToken = token,
            });
            string payload = JsonConvert.SerializeObject(new { json = json, signature = "" });
            return JsonConvert.SerializeObject(new { Store = "StandIn", TransactionID = token, Payload = payload });
        }

        /// <summary>
        /// Runs the action at the start of the next frame.
        /// </summary>
        static void Later(Action action)
        {
            if (!hooked)
            {
                EngineHost.BeforeUpdate += RunDue;
                hooked = true;
            }
            due.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        /// <summary>
        /// Runs the actions queued on an earlier frame. Actions from before a host reset (the frame
        /// count went back) are dropped.
        /// </summary>
        static void RunDue()
        {
            KeyValuePair<int, Action>[] now = due.ToArray();
            due.Clear();
            foreach (KeyValuePair<int, Action> item in now)
            {
                if (item.Key >= Time.frameCount)
                {
                    continue;
                }
                try
                {
                    item.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        class Store : IStoreController, IExtensionProvider
        {
            internal readonly IStoreListener listener;
            internal readonly List<Product> pending = new List<Product>();

            internal Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            /// <summary>
            /// No payment can be taken: the purchase fails on a later frame.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store: purchase of " + product.definition.id + " asked; the stand-in store takes no payment");
                pending.Add(product);
                Later(() =>
                {
                    if (pending.Remove(product))
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }
        }
    }
}
