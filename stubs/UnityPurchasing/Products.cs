// Stand-in for Unity IAP (UnityEngine.Purchasing): the products of the store and their descriptions.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    /// <summary>
    /// The stand-in store prices a product as the game's catalog does (its real-money price in US
    /// cents); a product the catalog doesn't price has an empty price.
    /// </summary>
    public class ProductMetadata
    {
        internal ProductMetadata(string id)
        {
            uint? cents = PlayFab.Server.PlayFabServerStandIn.RealMoneyPrice(id);
            localizedPriceString = cents.HasValue ? "$" + (cents.Value / 100m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "";
        }

        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; } = "USD";
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id);
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; } = true;

        /// <summary>
        /// Null until a purchase of the product completes.
        /// </summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        /// <summary>
        /// The product with this id, or null.
        /// </summary>
        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class ProductDescription
    {
    }

    public class SubscriptionInfo
    {
    }
}
