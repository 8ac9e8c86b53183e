using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

/// <summary>
/// Every catalogue item as ItemData, in catalogue order, found by the hash of its item id
/// (ItemData.ItemId_Hash). Built in code by DataLoader and filled from the catalogue at start.
/// </summary>
public class ItemDatabase
{
    private List<ItemData> allItems = new List<ItemData>();
    private Dictionary<int, ItemData> itemsByHash = new Dictionary<int, ItemData>();

    /// <summary>
    /// Replaces the contents with the given catalogue.
    /// </summary>
    public void LoadFromData(List<CatalogItem> _catalog)
    {
        allItems.Clear();
        itemsByHash.Clear();
        if (_catalog == null)
        {
            return;
        }

        foreach (CatalogItem catalogItem in _catalog)
        {
            ItemData item = new ItemData(catalogItem);
            allItems.Add(item);
            itemsByHash[item.ItemId_Hash] = item;
        }
    }

    /// <summary>
    /// A new list each call, so callers may change it without changing the database.
    /// </summary>
    public List<ItemData> GetAllItems()
    {
        return new List<ItemData>(allItems);
    }

    /// <summary>
    /// Null for an id not in the catalogue.
    /// </summary>
    public ItemData GetItemDefault(int _itemIdHash)
    {
        ItemData item;
        return itemsByHash.TryGetValue(_itemIdHash, out item) ? item : null;
    }

    public ItemData GetItemDefault(string _itemId)
    {
        return GetItemDefault(_itemId.GetHashCode());
    }

    /// <summary>
    /// The text key "ItemCategory_" + the category, or None when there is no such key.
    /// </summary>
    public static LocIDs GetItemCategorysLocID(ItemCategories _itemCategory)
    {
        LocIDs locID;
        return Enum.TryParse("ItemCategory_" + _itemCategory, out locID) ? locID : LocIDs.None;
    }
}
