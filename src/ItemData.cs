/*
 * Holds one catalog item's definition and converts it between two forms. The first is a PlayFab
 * CatalogItem: the first constructor reads it, and the implicit operator writes it. Extra fields
 * travel in it as a JSON string dictionary through ParseCustomData and MakeCustomData. The second
 * is a set of parallel string arrays in ItemDataCSVs, read by the second constructor and written
 * by ToCSV. Both constructors finish by rebuilding Tags and the filter cache that GetFilterSetting
 * answers from. The price lives in VirtualCurrencies, keyed by PurchaseType, so ItemValue depends
 * on that entry existing.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class ItemData
{
    /// <summary>
    /// Each array is one CSV row. The placement, bundle and consumable rows hold ItemId at index 0,
    /// so their readers start at index 1. A null array means the item has no such section.
    /// </summary>
    public class ItemDataCSVs
    {
        public string[] itemValues, placementValues, bundleValues, consumableValues;
    }

    /// <summary>
    /// Serialized as a whole to JSON under the "PlacementData" custom-data key, and field by field
    /// into the placement CSV row.
    /// </summary>
    public class PlacementItemInfo
    {
        public ItemCategories  ItemCategory;
        public EnvironmentTypes Environment = EnvironmentTypes.NA;
        public ClothingTypes ClothingType = ClothingTypes.NA;
        public SizeTypes Size = SizeTypes.NA;
        public PlacementTypes PlacementType = PlacementTypes.NA;
        public BodyTypes BodyType = BodyTypes.NA;
        public bool CanSpawnGiftOnTap;
        public string ItemObjectResource = string.Empty;
    }

    public LocIDs DisplayName;
    public LocIDs Description;
    public string ItemId;
    public bool IsStackable;
    public bool IsSellable;
    public bool IsPurchasable;
    public int LevelRestriction;
    public Currency PurchaseType;
    public bool IsUnlimitedResource;
    public ItemTypes ItemClass = ItemTypes.NA;
    public RarityTypes Rarity = RarityTypes.Common;
    public SeasonTypes Season = SeasonTypes.NA;
    public ThemeTypes Theme = ThemeTypes.NA;
    /// <summary>
    /// Maps each currency to a price. ItemValue reads the PurchaseType entry, so that key must be
    /// present or the getter throws KeyNotFoundException.
    /// </summary>
    public Dictionary<Currency, uint> VirtualCurrencies = new Dictionary<Currency, uint>();
    public string IconResource = string.Empty;
    public string CatalogVersion = "0.1";
    public List<string> Tags = new List<string>();   
    public CatalogItemBundleInfo BundleInfo;
    public CatalogItemConsumableInfo ConsumeInfo;
    public CatalogItemContainerInfo ContainerInfo;
    public bool ForceConsume;
    public PostConsumeEvent PostConsumeEvent; 
    public PlacementItemInfo PlacementData;

    
    /// <summary>
    /// Built once at the end of each constructor, so later field changes are not reflected in it.
    /// </summary>
    Dictionary<FilterSetting, IComparable> cachedFilterSettings;

    public ItemData(CatalogItem _catalogItem)
    {
        ItemId = _catalogItem.ItemId;
        ItemId_Hash = ItemId.GetHashCode();
        IsStackable = _catalogItem.IsStackable;
        // A failed Enum.TryParse sets the out field to the enum's zero value, not to its
        // initializer.
        Enum.TryParse(_catalogItem.ItemClass, out ItemClass);
        Enum.TryParse(_catalogItem.DisplayName, out DisplayName);
        Enum.TryParse(_catalogItem.Description, out Description);
        CatalogVersion = _catalogItem.CatalogVersion;
        ConsumeInfo = _catalogItem.Consumable;
        BundleInfo = _catalogItem.Bundle;

        // Coins and Gems are seeded at 0, so ItemValue works for either purchase type even when
        // the catalog lists no price in it. The catalog prices then overwrite these entries
        // through CurrencyCodeToType.
        VirtualCurrencies.Add(Currency.Coins, 0);
        VirtualCurrencies.Add(Currency.Gems, 0);
        foreach (KeyValuePair<string, uint> kvp in _catalogItem.VirtualCurrencyPrices)
        {
            Currency key = CurrencyManager.CurrencyCodeToType(kvp.Key);
            VirtualCurrencies[key] = kvp.Value;
        }

        Dictionary<string, string> customData = new Dictionary<string, string>();
        // Custom data is optional. Without it, PurchaseType keeps its zero value and the other
        // extra fields keep their initializers.
        if (!String.IsNullOrEmpty(_catalogItem.CustomData))
        {
            customData = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(_catalogItem.CustomData);
            ParseCustomData(customData);
        }

        // Runs after ParseCustomData, so the tags use the Rarity read from custom data.
        SetTags();

        cachedFilterSettings = new Dictionary<FilterSetting, IComparable>();
        GenerateFilterDictionary(cachedFilterSettings);
    }
    public ItemData(ItemDataCSVs _csvs)
    {
        // Reads itemValues in the fixed order ToCSV writes them, from index 0 (the id) to 12
        // (IsSellable). Because index++ walks that order, adding a column means changing both
        // methods.
        int index = 0;

        ItemId = _csvs.itemValues[index++];
        uint itemValue = 0;
        Enum.TryParse(_csvs.itemValues[index++], out ItemClass);
        Enum.TryParse(_csvs.itemValues[index++], out Theme);
        Enum.TryParse(_csvs.itemValues[index++], out Rarity);
        Enum.TryParse(_csvs.itemValues[index++], out Season);
        IconResource = _csvs.itemValues[index++];
        // bool.Parse, uint.Parse and int.Parse throw on malformed cells, unlike the enum lines,
        // which fall back to zero.
        IsStackable = bool.Parse(_csvs.itemValues[index++]);
        // Held locally until PurchaseType is known, then stored as that currency's price at the
        // end of the constructor.
        itemValue = uint.Parse(_csvs.itemValues[index++]);
        IsPurchasable = bool.Parse(_csvs.itemValues[index++]);
        LevelRestriction = int.Parse(_csvs.itemValues[index++]);
        Enum.TryParse(_csvs.itemValues[index++], out PurchaseType);
        IsUnlimitedResource = bool.Parse(_csvs.itemValues[index++]);
        IsSellable = bool.Parse(_csvs.itemValues[index++]);

        // DisplayName is not in the CSV. It is found as the LocIDs member named "ItemName_" plus
        // the id, and becomes zero if there is no such member.
        Enum.TryParse("ItemName_" + ItemId, out DisplayName);

        if (_csvs.consumableValues != null)
        {
            ConsumeInfo = new CatalogItemConsumableInfo();
            index = 1;
            int count = -1;
            int period = -1;

            // An empty count or period cell fails TryParse and leaves that field null, which is
            // how ToCSV writes a missing value.
            if (int.TryParse(_csvs.consumableValues[index++], out count))
            {
                ConsumeInfo.UsageCount = (uint)count;
            }
            if (int.TryParse(_csvs.consumableValues[index++], out period))
            {
                ConsumeInfo.UsagePeriod = (uint)period;
            }

            PostConsumeEvent postConsumeEvent = PostConsumeEvent.None;
            if (Enum.TryParse(_csvs.consumableValues[index++], out postConsumeEvent))
            {
                PostConsumeEvent = postConsumeEvent;
            }
            // An unparsable cell leaves ForceConsume false.
            bool.TryParse(_csvs.consumableValues[index++], out ForceConsume);
        }

        if (_csvs.placementValues != null)
        {
            PlacementData = new PlacementItemInfo();
            index = 1;
            Enum.TryParse(_csvs.placementValues[index++], out PlacementData.ItemCategory);
            Enum.TryParse(_csvs.placementValues[index++], out PlacementData.Environment);
            Enum.TryParse(_csvs.placementValues[index++], out PlacementData.ClothingType);
            Enum.TryParse(_csvs.placementValues[index++], out PlacementData.Size);
            Enum.TryParse(_csvs.placementValues[index++], out PlacementData.PlacementType);
            Enum.TryParse(_csvs.placementValues[index++], out PlacementData.BodyType);
            bool.TryParse(_csvs.placementValues[index++], out PlacementData.CanSpawnGiftOnTap);
            PlacementData.ItemObjectResource = _csvs.placementValues[index++];
        }

        if (_csvs.bundleValues != null)
        {
            BundleInfo = new CatalogItemBundleInfo();
            index = 1;

            // Empty cells give null lists rather than empty ones, matching ToCSV, which writes
            // null lists as empty strings.
            BundleInfo.BundledItems = !string.IsNullOrEmpty(_csvs.bundleValues[1]) ? _csvs.bundleValues[1].Split(',').ToList() : null;
            BundleInfo.BundledResultTables = !string.IsNullOrEmpty(_csvs.bundleValues[2]) ? _csvs.bundleValues[2].Split(',').ToList() : null;
            BundleInfo.BundledVirtualCurrencies = new Dictionary<string, uint>();
            if(BundleInfo.BundledVirtualCurrencies != null)
            {
                if(!string.IsNullOrEmpty(_csvs.bundleValues[3]))
                {
                    // Column 3 holds the coin amount under code "CO", and column 4 holds the gem
                    // amount under "GE". Empty cells add no key.
                    BundleInfo.BundledVirtualCurrencies["CO"] = uint.Parse(_csvs.bundleValues[3]);
                }
                if (!string.IsNullOrEmpty(_csvs.bundleValues[4]))
                {
                    BundleInfo.BundledVirtualCurrencies["GE"] = uint.Parse(_csvs.bundleValues[4]);
                }
            }
        }

        // Only the PurchaseType entry is added, so ItemValue works but other currencies have no
        // entry.
        VirtualCurrencies.Add(PurchaseType, itemValue);

        SetTags();

        // The filter cache is built last so it holds the parsed CSV values.
        cachedFilterSettings = new Dictionary<FilterSetting, IComparable>();
        GenerateFilterDictionary(cachedFilterSettings);
    }

    /// <summary>
    /// Set only by the CatalogItem constructor. An item built from CSV leaves it at 0.
    /// </summary>
    public int ItemId_Hash { get; private set; }
    public uint ItemValue
    {
        get { return VirtualCurrencies[PurchaseType]; }
    }
    public bool CanAfford
    {
        // Compares the player's count of PurchaseType against the price.
        get { return CurrencyManager.GetItemCount(PurchaseType) >= ItemValue; }
    }
    public bool IsConsumable
    {
        // An item is consumable only when it has a consume block with a usage count or period set.
        get { return ConsumeInfo != null && (ConsumeInfo.UsagePeriod != null || ConsumeInfo.UsageCount != null); }
    }


    /// <summary>
    /// Builds a fresh CatalogItem. Only the PurchaseType price is exported, and fields with no
    /// ItemData counterpart get fixed values. The Tags list and the Bundle, Consumable and
    /// Container objects are shared by reference.
    /// </summary>
    public static implicit operator CatalogItem(ItemData _i)
    {
        CatalogItem item = new CatalogItem();

        item.Bundle = _i.BundleInfo;
        item.CanBecomeCharacter = false;
        item.CatalogVersion = _i.CatalogVersion;
        item.Consumable = _i.ConsumeInfo;
        item.Container = _i.ContainerInfo;
        // Extra fields go through MakeCustomData as a JSON string, which the CatalogItem
        // constructor reads back through ParseCustomData.
        item.CustomData = Newtonsoft.Json.JsonConvert.SerializeObject(_i.MakeCustomData());
        item.Description = _i.Description.ToString();
        item.DisplayName = _i.DisplayName.ToString();
        item.InitialLimitedEditionCount = 0;
        item.IsLimitedEdition = false;
        item.IsStackable = _i.IsStackable;
        item.IsTradable = false;
        item.ItemClass = _i.ItemClass.ToString();
        item.ItemId = _i.ItemId;
        item.ItemImageUrl = string.Empty;
        item.RealCurrencyPrices = new Dictionary<string, uint>();
        item.Tags = _i.Tags;
        item.VirtualCurrencyPrices = new Dictionary<string, uint>();
        item.VirtualCurrencyPrices.Add(CurrencyManager.CurrencyTypeToCode(_i.PurchaseType), _i.ItemValue);

        return item;
    }


    public void ToCSV(ref ItemDataCSVs _csvs)
    {
        // Writes 13 columns in the order the CSV constructor reads them. Column 7 holds the
        // PurchaseType price.
        _csvs.itemValues = new string[13];
        _csvs.itemValues[0] = ItemId;
        _csvs.itemValues[1] = ItemClass.ToString();
        _csvs.itemValues[2] = Theme.ToString();
        _csvs.itemValues[3] = Rarity.ToString();
        _csvs.itemValues[4] = Season.ToString();
        _csvs.itemValues[5] = IconResource;
        _csvs.itemValues[6] = IsStackable.ToString();
        _csvs.itemValues[7] = ItemValue.ToString();
        _csvs.itemValues[8] = IsPurchasable.ToString();
        _csvs.itemValues[9] = LevelRestriction.ToString();
        _csvs.itemValues[10] = PurchaseType.ToString();
        _csvs.itemValues[11] = IsUnlimitedResource.ToString();
        _csvs.itemValues[12] = IsSellable.ToString();

        // Each section array is assigned only when that section exists; otherwise the field on
        // _csvs keeps whatever it held before.
        if (IsConsumable)
        {
            _csvs.consumableValues = new string[5];
            _csvs.consumableValues[0] = ItemId;
            // A null value is written as an empty string, so the CSV reader's TryParse leaves it
            // null again.
            _csvs.consumableValues[1] = ConsumeInfo.UsageCount != null ? ConsumeInfo.UsageCount.ToString() : string.Empty;
            _csvs.consumableValues[2] = ConsumeInfo.UsagePeriod != null ? ConsumeInfo.UsagePeriod.ToString() : string.Empty;
            _csvs.consumableValues[3] = PostConsumeEvent.ToString();
            _csvs.consumableValues[4] = ForceConsume.ToString();
        }

        if (PlacementData != null)
        {
            _csvs.placementValues = new string[9];
            _csvs.placementValues[0] = ItemId;
            _csvs.placementValues[1] = PlacementData.ItemCategory.ToString();
            _csvs.placementValues[2] = PlacementData.Environment.ToString();
            _csvs.placementValues[3] = PlacementData.ClothingType.ToString();
            _csvs.placementValues[4] = PlacementData.Size.ToString();
            _csvs.placementValues[5] = PlacementData.PlacementType.ToString();
            _csvs.placementValues[6] = PlacementData.BodyType.ToString();
            _csvs.placementValues[7] = PlacementData.CanSpawnGiftOnTap.ToString();
            _csvs.placementValues[8] = PlacementData.ItemObjectResource;
        }

        if (BundleInfo != null)
        {
            _csvs.bundleValues = new string[5];
            _csvs.bundleValues[0] = ItemId;
            _csvs.bundleValues[1] = BundleInfo.BundledItems != null ? string.Join(",", BundleInfo.BundledItems) : string.Empty;
            _csvs.bundleValues[2] = BundleInfo.BundledResultTables != null ? string.Join(",", BundleInfo.BundledResultTables) : string.Empty;

            // Zero amounts are written as empty cells, and the reader adds a key only for
            // non-empty cells, so a 0 entry does not survive a round trip. If the dictionary is
            // null, columns 3 and 4 stay null, which the reader also treats as empty.
            if (BundleInfo.BundledVirtualCurrencies != null)
            {
                _csvs.bundleValues[3] = ((BundleInfo.BundledVirtualCurrencies.ContainsKey("CO")) && (BundleInfo.BundledVirtualCurrencies["CO"] != 0)) ? BundleInfo.BundledVirtualCurrencies["CO"].ToString() : string.Empty;
                _csvs.bundleValues[4] = ((BundleInfo.BundledVirtualCurrencies.ContainsKey("GE")) && (BundleInfo.BundledVirtualCurrencies["GE"] != 0)) ? BundleInfo.BundledVirtualCurrencies["GE"].ToString() : string.Empty;
            }
        }
    }

    /// <summary>
    /// Uses Add, so the dictionary must not already hold these keys; a second call on the same
    /// dictionary throws ArgumentException. Enums are stored as int, so values compare numerically
    /// and work with ValueComparitor's ContainsFlag.
    /// </summary>
    public virtual void GenerateFilterDictionary(Dictionary<FilterSetting, IComparable> _cache)
    {
        _cache.Add(FilterSetting.ItemID, ItemId);
        _cache.Add(FilterSetting.ItemNameLocId, (int)DisplayName);
        _cache.Add(FilterSetting.ItemType, (int)ItemClass);
        _cache.Add(FilterSetting.IsPurchasable, IsPurchasable);
        _cache.Add(FilterSetting.IsSellable, IsSellable);
        _cache.Add(FilterSetting.Rarity, (int)Rarity);
        _cache.Add(FilterSetting.Stackable, IsStackable);
        _cache.Add(FilterSetting.Season, (int)Season);
        _cache.Add(FilterSetting.Theme, (int)Theme);
        _cache.Add(FilterSetting.LevelRestriction, LevelRestriction);
        _cache.Add(FilterSetting.PurchaseType, (int)PurchaseType);
        _cache.Add(FilterSetting.ItemValue, (int)ItemValue);
        _cache.Add(FilterSetting.IsUnlimited, IsUnlimitedResource);

        // Placement keys exist only for placeable items. For other items, these settings get
        // GetFilterSetting's -1.
        if (PlacementData != null)
        {
            _cache.Add(FilterSetting.ItemCategory, (int)PlacementData.ItemCategory);
            _cache.Add(FilterSetting.Environment, (int)PlacementData.Environment);
            _cache.Add(FilterSetting.ClothingType, (int)PlacementData.ClothingType);
            _cache.Add(FilterSetting.Size, (int)PlacementData.Size);
            _cache.Add(FilterSetting.PlacementType, (int)PlacementData.PlacementType);
            _cache.Add(FilterSetting.BodyType, (int)PlacementData.BodyType);
        }
    }
    /// <summary>
    /// Rebuilt from scratch as the rarity name followed by the item class name, for example
    /// "Common" and then the class name.
    /// </summary>
    void SetTags()
    {
        Tags.Clear();
        Tags.Add(Rarity.ToString());
        Tags.Add(ItemClass.ToString());
    }
    /// <summary>
    /// A missing key returns a boxed int of -1. InventoryItem falls back to this method for
    /// settings it does not cache.
    /// </summary>
    public IComparable GetFilterSetting(FilterSetting _setting)
    {
        if (cachedFilterSettings.ContainsKey(_setting))
            return cachedFilterSettings[_setting];
        else
            return -1;
    }

    /// <summary>
    /// Applies only the keys that are present, so absent keys keep earlier values. Enum keys use
    /// TryParse and become zero on failure. LevelRestriction, IsUnlimitedResource, IsPurchasable
    /// and IsSellable use Parse and throw on malformed text.
    /// </summary>
    public virtual void ParseCustomData(Dictionary<string, string> _data)
    {
        if (_data.ContainsKey("Rarity"))
        {
            Enum.TryParse(_data["Rarity"], out Rarity);
        }
        if (_data.ContainsKey("Season"))
        {
            Enum.TryParse(_data["Season"], out Season);
        }
        if (_data.ContainsKey("LevelRestriction"))
        {
            LevelRestriction = int.Parse(_data["LevelRestriction"]);
        }
        if (_data.ContainsKey("PurchaseType"))
        {
            Enum.TryParse(_data["PurchaseType"], out PurchaseType);
        }
        if (_data.ContainsKey("IsUnlimitedResource"))
        {
            IsUnlimitedResource = bool.Parse(_data["IsUnlimitedResource"]);
        }
        if (_data.ContainsKey("IconResource"))
        {
            IconResource = _data["IconResource"];
        }
        if (_data.ContainsKey("Theme"))
        {
            Enum.TryParse(_data["Theme"], out Theme);
        }
        if (_data.ContainsKey("PlacementData"))
        {
            // Replaces PlacementData wholesale with the object deserialized from the nested JSON.
            PlacementData = Newtonsoft.Json.JsonConvert.DeserializeObject<PlacementItemInfo>(_data["PlacementData"]);
        }
        if (_data.ContainsKey("IsPurchasable"))
        {
            IsPurchasable = bool.Parse(_data["IsPurchasable"]);
        }
        if (_data.ContainsKey("IsSellable"))
        {
            IsSellable = bool.Parse(_data["IsSellable"]);
        }
        if (_data.ContainsKey("PostConsumeEvent"))
        {
            Enum.TryParse(_data["PostConsumeEvent"], out PostConsumeEvent);
        }
        if (_data.ContainsKey("ForceConsume"))
        {
            bool.TryParse(_data["ForceConsume"], out ForceConsume);
        }
    }
    /// <summary>
    /// Writes the keys that ParseCustomData reads. PostConsumeEvent and ForceConsume are written
    /// only for consumables, and PlacementData is written as nested JSON only when it is set.
    /// </summary>
    public virtual Dictionary<string, string> MakeCustomData()
    {
        Dictionary<string, string> retval = new Dictionary<string, string>();

        retval["Rarity"] = Rarity.ToString();
        retval["Season"] = Season.ToString();
        retval["LevelRestriction"] = LevelRestriction.ToString();
        retval["PurchaseType"] = PurchaseType.ToString();
        retval["IsUnlimitedResource"] = IsUnlimitedResource.ToString();
        retval["IconResource"] = IconResource;
        retval["Theme"] = Theme.ToString();
        retval["IsPurchasable"] = IsPurchasable.ToString();
        retval["IsSellable"] = IsSellable.ToString();

        if(IsConsumable)
            retval["PostConsumeEvent"] = PostConsumeEvent.ToString();

        if (IsConsumable)
            retval["ForceConsume"] = ForceConsume.ToString();

        if (PlacementData != null)
        {
            retval["PlacementData"] = Newtonsoft.Json.JsonConvert.SerializeObject(PlacementData);
        }

        return retval;
    }
    /// <summary>
    /// Reports which currency the bundle grants. Coins win when both codes are present, and
    /// Currency.Count means none.
    /// </summary>
    public Currency GetBundledCurrencyType()
    {
        if (BundleInfo == null || BundleInfo.BundledVirtualCurrencies == null)
            return Currency.Count;

        if (BundleInfo.BundledVirtualCurrencies.ContainsKey("CO"))
            return Currency.Coins;
        else if (BundleInfo.BundledVirtualCurrencies.ContainsKey("GE"))
            return Currency.Gems;

        return Currency.Count;
    }
}
