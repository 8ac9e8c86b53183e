// Stand-in for the PlayFab client SDK: catalog and inventory models (only the members src/ uses).
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public Dictionary<string, uint> RealCurrencyPrices;
        public List<string> Tags;
        public string CustomData;
        public CatalogItemConsumableInfo Consumable;
        public CatalogItemContainerInfo Container;
        public CatalogItemBundleInfo Bundle;
        public bool CanBecomeCharacter;
        public bool IsStackable;
        public bool IsTradable;
        public string ItemImageUrl;
        public bool IsLimitedEdition;
        public int InitialLimitedEditionCount;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public List<string> BundledResultTables;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
        public uint? UsagePeriod;
    }

    /// <summary>
    /// Empty here, while the SDK's container info names its key item and the items, drop tables and
    /// currencies it holds.
    /// </summary>
    public class CatalogItemContainerInfo
    {
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public DateTime? PurchaseDate;
        public DateTime? Expiration;
        public int? RemainingUses;
        public int? UsesIncrementedBy;
        public string Annotation;
        public string CatalogVersion;
        public string BundleParent;
        public string DisplayName;
        public string UnitCurrency;
        public uint UnitPrice;
        public List<string> BundleContents;
        public Dictionary<string, string> CustomData;
    }

    /// <summary>
    /// Empty here, while the SDK's result carries the character's inventory and virtual currencies.
    /// </summary>
    public class GetCharacterInventoryResult
    {
    }

    public class GetStoreItemsRequest
    {
        public string StoreId;
    }

    public class GetStoreItemsResult
    {
        /// <summary>The store's items (the stand-in lists catalog items).</summary>
        public List<CatalogItem> Store;
    }
}
