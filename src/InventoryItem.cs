/*
 * Represents one owned item instance. It joins the instance and item ids with the shared ItemData
 * defaults from GameMaster.InventoryManager, tracks how many are owned and placed, and answers
 * filter queries. A small per-instance cache holds the placement, ownership and new-flag filter
 * values. The AmountOwned and AmountPlaced setters refresh their entries, and every other setting
 * falls through to ItemInfo. Saved state goes through MakeCustomSaveData and LoadFromCustomData,
 * which subclasses extend. Loading refetches ItemInfo and rebuilds the cache.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InventoryItem
{
    protected string itemId = string.Empty;
    protected string instanceId = string.Empty;
    /// <summary>
    /// Stays -1 until InstanceId is assigned through its setter.
    /// </summary>
    protected int instanceId_Hash = -1;
    public ItemData ItemInfo;
    protected Dictionary<string, string> customData = new Dictionary<string, string>();
    int amountPlaced = 0;
    int amountOwned = 0;
    Dictionary<FilterSetting, IComparable> cachedFilterSettings;
    bool isNew = false;

    public InventoryItem(ItemInstance _item)
    {
        InstanceId = _item.ItemInstanceId;
        itemId = _item.ItemId;
        // This runs before the cache exists, so the setter's null check skips the cache update.
        // GenerateFilterDictionary below records the value instead.
        AmountOwned = 0;
        IsNew = true;

        ItemInfo = GameMaster.InventoryManager.GetItemDefaults(itemId);

        GenerateFilterDictionary();
    }

    public string ItemId
    {
        get { return itemId; }
        set { itemId = value; }
    }
    public string InstanceId
    {
        get { return instanceId; }
        set
        {
            instanceId_Hash = value.GetHashCode();
            instanceId = value;
        }
    }
    public int InstanceId_Hash
    {
        get { return instanceId_Hash; }
    }
    public int AmountPlaced
    {
        get { return amountPlaced; }
        set
        {
            amountPlaced = value;
            if (cachedFilterSettings != null)
                cachedFilterSettings[FilterSetting.PlacedAll] = PlacedAll;
        }
    }
    public bool PlacedOne
    {
        get { return amountPlaced > 0; }
    }

    /// <summary>
    /// Also true when nothing is owned, since 0 &gt;= 0.
    /// </summary>
    public bool PlacedAll
    {
        get { return amountPlaced >= amountOwned; }
    }
    public int AmountUnplaced
    {
        // Goes negative if more are placed than owned.
        get { return amountOwned - amountPlaced; }
    }
    public int AmountOwned
    {
        get { return amountOwned; }
        set
        {
            amountOwned = value;
            if (cachedFilterSettings != null)
            {
                cachedFilterSettings[FilterSetting.PlacedAll] = PlacedAll;
                cachedFilterSettings[FilterSetting.AmountOwned] = AmountOwned;
            }
        }
    }
    public bool CanOwnMultiple
    {
        get { return ItemInfo.IsStackable; }
    }
    public bool IsNew
    {
        get { return isNew; }
        internal set { isNew = value; }
    }
    public Dictionary<string, string> CustomData
    {
        get { return customData; }
        set { customData = value; }
    }

    /// <summary>
    /// RemainingUses carries AmountOwned, and the price is ItemInfo's PurchaseType price.
    /// CustomData is the same dictionary object, not a copy.
    /// </summary>
    public static implicit operator ItemInstance(InventoryItem _i)
    {
        return new ItemInstance()
        {
            Annotation = string.Empty,
            BundleContents = new List<string>(),
            BundleParent = string.Empty,
            CatalogVersion = string.Empty,
            CustomData = _i.CustomData,
            DisplayName = _i.ItemInfo.DisplayName.ToString(),
            Expiration = default(DateTime?),
            ItemClass = _i.ItemInfo.ItemClass.ToString(),
            ItemId = _i.ItemId,
            ItemInstanceId = _i.InstanceId,
            PurchaseDate = default(DateTime?),
            RemainingUses = _i.AmountOwned,
            UnitCurrency = CurrencyManager.CurrencyTypeToCode(_i.ItemInfo.PurchaseType),
            UnitPrice = _i.ItemInfo.ItemValue,
            UsesIncrementedBy = 0,
        };
    }
    virtual internal Dictionary<string, string> MakeCustomSaveData()
    {
        // Assigns a new empty dictionary to CustomData and returns it. Overrides fill the returned
        // object, so CustomData ends up holding their entries.
        CustomData = new Dictionary<string, string>();
        return CustomData;
    }
    virtual internal void LoadFromCustomData(Dictionary<string, string> _inData)
    {
        CustomData = _inData;
        // Without an inventory manager, ItemInfo and the id hash keep their current values.
        if (GameMaster.InventoryManager != null)
        {
            ItemInfo = GameMaster.InventoryManager.GetItemDefaults(itemId);
            // The self-assignment re-runs the setter, so InstanceId_Hash matches the current id.
            InstanceId = InstanceId;
        }
        GenerateFilterDictionary();
    }
    void GenerateFilterDictionary()
    {
        // Replaces any earlier cache. IsNew is captured now, and its setter does not refresh this
        // entry.
        cachedFilterSettings = new Dictionary<FilterSetting, IComparable>();

        cachedFilterSettings.Add(FilterSetting.PlacedAll, PlacedAll);
        cachedFilterSettings.Add(FilterSetting.AmountOwned, AmountOwned);
        cachedFilterSettings.Add(FilterSetting.IsNew, IsNew);

    }
    /// <summary>
    /// Per-instance keys take priority. ItemInfo answers the rest and returns -1 when it has no
    /// entry.
    /// </summary>
    public IComparable GetFilterSetting(FilterSetting _propertyName)
    {
        if (cachedFilterSettings.ContainsKey(_propertyName))
            return cachedFilterSettings[_propertyName];

        return ItemInfo.GetFilterSetting(_propertyName);
    }
}
