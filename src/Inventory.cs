/*
 * Keeps the player's owned item instances keyed by the string hash of each instance ID. It also
 * keeps owned and placed totals per catalog item, keyed by the hash of the catalog ID. PlayFab
 * data arrives through RetrievedInventoryFromPlayFab, AddedFromPlayFab and RemovedFromPlayFab,
 * which keep both maps in step and raise OnItemAdded or OnItemRemoved. Placement edits go through
 * MarkItemModified, which records one pending change per instance and calls SetItemPlaced or
 * SetItemUnplaced through GameMaster.InventoryManager. Consumables pass through a confirm popup, a
 * PlayFab consume call and then OnItemConsumedSuccess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System.Linq;

public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Holds one pending change per instance ID. placementCountChange is the net of Placed (+1) and
    /// Removed (−1) marks, so placing twice and removing once leaves 1. saveData holds the latest
    /// snapshot taken by a Moved mark.
    /// </summary>
    public class InventoryItemChange
    {
        public string item;
        public int placementCountChange;
        public Dictionary<string, string> saveData;
    }

    public class ItemDefaultCounts
    {
        public int amountOwned;
        public int amountPlaced;
    }

    /// <summary>
    /// Sums owned minus placed over every catalog entry. For example, entries 3 owned/1 placed and
    /// 2/2 give 2. The decrement helpers never delete entries, so a catalog item that has dropped
    /// to zero still contributes 0.
    /// </summary>
    public int NumUnplacedItems
    {
        get
        {
            int amount = 0;
            foreach (var kp in defaultCounts)
            {
                amount += kp.Value.amountOwned - kp.Value.amountPlaced;
            }
            return amount;
        }
    }

    // Allow outside infomration to react to changes in the inventory
    public Action<InventoryItem, int> OnItemAdded;
    public Action<InventoryItem, int> OnItemRemoved;
    public Action<InventoryItem> NewNotificationSeen;
    public Action<InventoryItem> NewInstanceCreated;

    // A list of modifications that have been made to the inventory
    List<InventoryItemChange> modifiedItems = new List<InventoryItemChange>();
    Dictionary<int, InventoryItem> inventory = new Dictionary<int, InventoryItem>();                // A list of items belonging to the player (NOTE: This is the main, and only, place you should be getting your inventory information from)
    /// <summary>
    /// Keyed by the catalog ItemId hash, not the instance hash. The four helpers near the end
    /// create a zeroed entry the first time an ID is touched.
    /// </summary>
    Dictionary<int, ItemDefaultCounts> defaultCounts = new Dictionary<int, ItemDefaultCounts>();
    public List<ItemData> AllItems = new List<ItemData>();                                         // A list of all items found in the catalog

    public void Init()
    {
        inventory.Clear();
        AllItems = DataLoader.ItemDatabase.GetAllItems();
    }

    public bool FindItemWithDefaultID(string _itemID, out InventoryItem _outItem)
    {
        return FindItemWithDefaultID(_itemID.GetHashCode(), out _outItem);
    }

    /// <summary>
    /// Scans linearly and returns the first instance whose catalog hash matches. When several
    /// instances share one catalog item, which one is returned follows Dictionary enumeration
    /// order, which is not guaranteed.
    /// </summary>
    public bool FindItemWithDefaultID(int _itemHash, out InventoryItem _outItem)
    {
        foreach (var item in inventory)
        {
            if (item.Value.ItemInfo.ItemId_Hash == _itemHash)
            {
                _outItem = item.Value;
                return true;
            }
        }

        _outItem = null;
        return false;
    }

    /// <summary>
    /// A stackable item loses _overridableWhenStackable units and the catalog total drops by the
    /// same amount. It leaves the map once AmountOwned is zero or below, so 3 owned minus 1 leaves
    /// 2 and keeps the entry. A non-stackable item leaves the map at once and its catalog total
    /// drops by 1. Returns false only for null, which the int and string overloads pass when the ID
    /// is unknown. No events are raised.
    /// </summary>
    public bool Remove(InventoryItem _item, int _overridableWhenStackable = 1 /* This is an index of -1 when referencing from list */)        // Remove an item from our inventory - NOTE: This does not delete the item, so please be careful
    {
        if (_item != null)
        {
            // If this item can be bought more than once, let's remove one at a time
            if (_item.CanOwnMultiple)
            {
                _item.AmountOwned -= _overridableWhenStackable;

                if (_item.AmountOwned <= 0)
                {
                    inventory.Remove(_item.InstanceId_Hash);
                }
                RemoveFromAmountOwned(_item.ItemInfo.ItemId_Hash, _overridableWhenStackable);
            }
            else
            {
                inventory.Remove(_item.InstanceId_Hash);
                RemoveFromAmountOwned(_item.ItemInfo.ItemId_Hash);
            }
            return true;
        }
        return false;
    }

    public bool Remove(int _itemInvID)
    {
        return Remove(Get(_itemInvID));
    }

    public bool Remove(string _itemInvID)
    {
        return Remove(_itemInvID.GetHashCode());
    }

    public void Clear()
    {
        inventory.Clear();
        defaultCounts.Clear();
    }                                                    // Purge the players inventory, don't do this unless they're leaving the game or switching accounts                 

    public InventoryItem Get(int _itemID)
    {
        return inventory.ContainsKey(_itemID) ? inventory[_itemID] : null;
    }

    /// <summary>
    /// The string overloads hash with string.GetHashCode, so callers must pass the same instance ID
    /// string that was hashed when the item was inserted.
    /// </summary>
    public InventoryItem Get(string _itemID)
    {
        return Get(_itemID.GetHashCode());
    }

    /// <summary>
    /// Tests each owned instance against the filter and sorts only when a comparer is given.
    /// List.Sort is unstable, so equal items may change order. Without a comparer, the order
    /// follows Dictionary enumeration.
    /// </summary>
    public List<InventoryItem> FilterItems(InventoryFilter _filter, IComparer<InventoryItem> _sortFunction = null)
    {
        List<InventoryItem> filteredItems = new List<InventoryItem>();
        foreach (var item in inventory)
        {
            if (_filter.CompareTo(item.Value))
            {
                filteredItems.Add(item.Value);
            }
        }

        if (_sortFunction != null)
        {
            filteredItems.Sort(_sortFunction);
        }

        return filteredItems;
    }

    /// <summary>
    /// Works like FilterItems but over the catalog list, so it returns items whether or not the
    /// player owns them.
    /// </summary>
    public List<ItemData> FilterItemDefaults(InventoryFilter _filter, IComparer<ItemData> _sortFunction = null)
    {
        List<ItemData> filteredItems = new List<ItemData>();
        foreach (var item in AllItems)
        {
            if (_filter.CompareTo(item))
            {
                filteredItems.Add(item);
            }
        }

        if (_sortFunction != null)
        {
            filteredItems.Sort(_sortFunction);
        }

        return filteredItems;
    }

    public void SaveItem(InventoryItem _item)
    {
        MarkItemModified(_item, PlacementModification.Moved);
    }

    /// <summary>
    /// Finds or creates the pending change for this instance, then applies the modification. Placed
    /// and Removed update the placement counts and adjust the net counter. Moved replaces the saved
    /// custom data snapshot. The returned object is the live entry in modifiedItems, so editing it
    /// changes what is pending.
    /// </summary>
    public InventoryItemChange MarkItemModified(InventoryItem _item, PlacementModification _modification)
    {
        int listIndex = -1;
        bool contains = ContainsModification(_item, out listIndex);
        InventoryItemChange modification = (contains) ? modifiedItems[listIndex] : null;
        if (!contains)
        {
            modifiedItems.Add(new InventoryItemChange() { item = _item.InstanceId });
            modification = modifiedItems.Last();
        }

        switch (_modification)
        {
            case PlacementModification.Placed:
                GameMaster.InventoryManager.SetItemPlaced(_item.InstanceId_Hash);
                modification.placementCountChange++;
                break;
            case PlacementModification.Removed:
                GameMaster.InventoryManager.SetItemUnplaced(_item.InstanceId_Hash);
                modification.placementCountChange--;
                break;
            case PlacementModification.Moved:
                modification.saveData = _item.MakeCustomSaveData();
                break;
        }

        return modification;
    }

    bool ContainsModification(InventoryItem _item, out int _index)
    {
        for (int i = 0; i < modifiedItems.Count; i++)
        {
            if (modifiedItems[i].item == _item.InstanceId)
            {
                _index = i;
                return true;
            }
        }

        _index = -1;
        return false;
    }

    public ItemData GetItemDefaults(int _itemID)
    {
        return DataLoader.GetItemData(_itemID);
    }

    public ItemData GetItemDefaults(string _itemID)
    {
        return DataLoader.GetItemData(_itemID.GetHashCode());
    }

    /// <summary>
    /// Both counts read 0 for an ID with no entry, so an unknown catalog item reports 0 unplaced.
    /// </summary>
    public int GetDefaultUnplacedCount(int _catalogID)
    {
        return GetDefaultOwnedCount(_catalogID) - GetDefaultPlacedCount(_catalogID);
    }

    public int GetDefaultOwnedCount(int _catalogID)
    {
        return (defaultCounts.ContainsKey(_catalogID)) ? defaultCounts[_catalogID].amountOwned : 0;
    }

    public int GetDefaultPlacedCount(int _catalogID)
    {
        return (defaultCounts.ContainsKey(_catalogID)) ? defaultCounts[_catalogID].amountPlaced : 0;
    }

    /// <summary>
    /// Placing takes units out of the unplaced pool, so this raises OnItemRemoved and then raises
    /// the catalog placed total. The instance must already be in the map, because Get returns null
    /// otherwise.
    /// </summary>
    public void SetItemPlaced(int _itemID, int _amount = 1)
    {
        var item = Get(_itemID);
        item.AmountPlaced += _amount;

        OnItemRemoved?.Invoke(item, _amount);
        AddToAmountPlaced(item.ItemInfo.ItemId_Hash, _amount);
    }

    /// <summary>
    /// Mirrors SetItemPlaced: unplacing returns units to the pool and raises OnItemAdded.
    /// </summary>
    public void SetItemUnplaced(int _itemID, int _amount = 1)
    {
        var item = Get(_itemID);
        item.AmountPlaced -= _amount;

        OnItemAdded?.Invoke(item, _amount);
        RemoveFromAmountPlaced(item.ItemInfo.ItemId_Hash, _amount);
    }

    /// <summary>
    /// Because an entry is created before adjusting, a remove on an unseen ID leaves a negative
    /// total instead of failing.
    /// </summary>
    void AddToAmountOwned(int _itemID, int _amount = 1)
    {
        if (!defaultCounts.ContainsKey(_itemID))
        {
            defaultCounts.Add(_itemID, new ItemDefaultCounts());
        }

        defaultCounts[_itemID].amountOwned += _amount;
    }

    void RemoveFromAmountOwned(int _itemID, int _amount = 1)
    {
        if (!defaultCounts.ContainsKey(_itemID))
        {
            defaultCounts.Add(_itemID, new ItemDefaultCounts());
        }

        defaultCounts[_itemID].amountOwned -= _amount;
    }

    void AddToAmountPlaced(int _itemID, int _amount = 1)
    {
        if (!defaultCounts.ContainsKey(_itemID))
        {
            defaultCounts.Add(_itemID, new ItemDefaultCounts());
        }

        defaultCounts[_itemID].amountPlaced += _amount;
    }

    void RemoveFromAmountPlaced(int _itemID, int _amount = 1)
    {
        if (!defaultCounts.ContainsKey(_itemID))
        {
            defaultCounts.Add(_itemID, new ItemDefaultCounts());
        }

        defaultCounts[_itemID].amountPlaced -= _amount;
    }

    #region PlayFab

    /// <summary>
    /// Passes the blocker flag on so the success handler hides only a blocker this call showed. The
    /// failure handler always hides it.
    /// </summary>
    public void RefreshInventory(bool _showBlocker = true)
    {
        if (_showBlocker)
            UIMaster.SpinningBlocker.Show();

        GameMaster.PlayFabManager.RefreshInventory(r => RetrievedInventoryFromPlayFab(r, _showBlocker), RetrievedInventoryFailed);
    }

    /// <summary>
    /// Rebuilds everything from scratch. Both maps are cleared, and each instance is added with
    /// RemainingUses, or 1 when that is null, without a per-item UI refresh. Placed counts are then
    /// applied by instance key, skipping keys that have no surviving instance. Currencies and the
    /// catalog list are refreshed, and the selection screen is refreshed once if it is open.
    /// </summary>
    internal void RetrievedInventoryFromPlayFab(GetInventoryResult _result, bool _hideBlocker = false)
    {
        inventory.Clear();
        defaultCounts.Clear();
        if (_result.inventory != null)
        {
            for (int i = 0; i < _result.inventory.Count; i++)
            {
                var item = _result.inventory[i];
                AddedFromPlayFab(item, item.RemainingUses ?? 1, false);
            }
        }

        if (_result.placedCounts != null)
        {
            foreach (var curData in _result.placedCounts)
            {
                var item = Get(curData.Key.GetHashCode());
                if (item != null)
                {
                    GameMaster.InventoryManager.SetItemPlaced(item.InstanceId_Hash, curData.Value);
                }
            }
        }

        CurrencyManager.RecievedCurrencyFromPlayFab(_result.virtualCurrencies);
        AllItems = DataLoader.ItemDatabase.GetAllItems();
        if (_hideBlocker)
            UIMaster.SpinningBlocker.Hide();

        if (PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection))
        {
            UIMaster.InvSelection.Refresh();
        }
    }

    void RetrievedInventoryFailed(HatchiPlayFabError _error)
    {
        HatchiErrorUtils.DisplayGenericCategorizedError(_error);
        UIMaster.SpinningBlocker.Hide();
    }

    /// <summary>
    /// Skips items missing from the catalog and consumables with a usage period of 3 or less. It
    /// then finds or constructs the instance and adds _amount to both AmountOwned and the catalog
    /// total, so granting 2 to an instance owning 1 leaves 3. OnItemAdded receives the granted
    /// amount, not the new total.
    /// </summary>
    internal void AddedFromPlayFab(ItemInstance _item, int _amount, bool _refreshInventory = true)
    {
        var itemData = GetItemDefaults(_item.ItemId);

        if (itemData == null)
        {
            Debug.LogWarning("Item not found: " + _item.ItemId + ", Ignoring it...");
            return;
        }

        if (itemData.ConsumeInfo != null && itemData.ConsumeInfo.UsagePeriod.HasValue && (float)itemData.ConsumeInfo.UsagePeriod.Value <= 3f)
        {
            return; // This is a consumable that lasts less than three days, ignore it
        }

        var sItem = Get(_item.ItemInstanceId);
        if (sItem == null)
        {
            sItem = ConstructItem(_item);
            inventory.Add(sItem.InstanceId_Hash, sItem);
        }

        sItem.AmountOwned += _amount;
        AddToAmountOwned(sItem.ItemInfo.ItemId_Hash, _amount);
        OnItemAdded?.Invoke(sItem, _amount);

        if (_refreshInventory && UIMaster.InvSelection.IsInventoryOn)
        {
            UIMaster.InvSelection.Refresh();
        }
    }

    /// <summary>
    /// Subtracts from the instance and catalog totals, and drops the instance only when its count
    /// lands exactly on 0. OnItemRemoved fires even for an unknown ID, passing null, so listeners
    /// must handle null.
    /// </summary>
    internal void RemovedFromPlayFab(string _instanceId, int _amount)
    {
        InventoryItem item = Get(_instanceId);
        if (item != null)
        {
            item.AmountOwned -= _amount;
            if (item.AmountOwned == 0)
            {
                inventory.Remove(item.InstanceId_Hash);
            }
            RemoveFromAmountOwned(item.ItemInfo.ItemId_Hash, _amount);
        }
        OnItemRemoved?.Invoke(item, _amount);

        if (UIMaster.InvSelection.IsInventoryOn)
        {
            UIMaster.InvSelection.Refresh();
        }
    }

    #endregion

    public InventoryItem GetItemInstanceFromCatalog(string _catalogItem)
    {
        foreach (var curItem in inventory)
        {
            if (curItem.Value.ItemInfo.ItemId == _catalogItem)
            {
                return curItem.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// An ItemClass of "Character" yields an InventoryItem_Hatchimal, and every other class a plain
    /// InventoryItem. Custom data is loaded before the item is returned.
    /// </summary>
    private InventoryItem ConstructItem(ItemInstance _instance)
    {
        InventoryItem item = null;
        switch (_instance.ItemClass)
        {
            case "Character":
                item = new InventoryItem_Hatchimal(_instance);
                break;
            default:
                item = new InventoryItem(_instance);
                break;
        }

        item.LoadFromCustomData(_instance.CustomData);
        return item;
    }

    /// <summary>
    /// Works on a snapshot and shows a popup only for the first force-consume item found. Any
    /// others wait for a later call.
    /// </summary>
    public void CheckForForceConsumeItems()
    {
        var items = inventory.Values.ToList();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].ItemInfo.IsConsumable && items[i].ItemInfo.ForceConsume)
            {
                ShowConsumePopup(items[i]);
                break;
            }
        }
    }

    /// <summary>
    /// On confirm, the whole AmountOwned is consumed in one request. The item's localized display
    /// name fills the message.
    /// </summary>
    private void ShowConsumePopup(InventoryItem _item)
    {
        UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo((PopupReturnData _r) =>
        {
            UIMaster.SpinningBlocker.Show();
            GameMaster.PlayFabManager.ConsumeItem(_item.InstanceId, _item.AmountOwned, OnItemConsumedSuccess, OnItemConsumedFailed);
        })
        {
            titleLabelsID = LocIDs.Popup_ConsumeItem_Title,
            messageLabelsID = LocIDs.Popup_ConsumeItem_Body,
            confirmData = new Popup.PopupCallbackData(LocIDs.Popup_ConsumeItem_Okay),
            messageSubstrings = new string[] { LocManager.instance.Get(_item.ItemInfo.DisplayName) }
        });
    }

    /// <summary>
    /// Looks the instance up before RemovedFromPlayFab, because that call can drop it from the map.
    /// EggHatch stores the friend code and opens the hatch minigame; any other event adds the
    /// reward items. The amount removed is owned minus remaining, so 3 owned with 0 remaining
    /// removes 3.
    /// </summary>
    public void OnItemConsumedSuccess(HatchiConsumeItemResult _result)
    {
        UIMaster.SpinningBlocker.Hide();

        var item = Get(_result.itemInstanceId);

        switch (item.ItemInfo.PostConsumeEvent)
        {
            case PostConsumeEvent.EggHatch:
                PlayerDataManager.HatchPlayerData.miscData.friendCode = _result.friendCode;
                MinigameManager.GoToEggHatch(_result.consumeReward, _result.becameVIP); // NOTE: This doesn't care if is_new
                break;
            default:
                _result.consumeReward.AddItemsToAccount();
                break;
        }

        PanelManager.Instance.ReturnToScreen(PanelID.MainMenu);
        RemovedFromPlayFab(_result.itemInstanceId, item.AmountOwned - _result.remainingUses);
    }

    void OnItemConsumedFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayError(_error);
    }

    /// <summary>
    /// Converts each difference to ItemInstance and appends it to the caller's reward items.
    /// </summary>
    public void DetermineInventoryDifferencesAsReward(List<ItemInstance> _newItems, ref RewardResult _reward)
    {
        var differences = DetermineInventoryDifferences(_newItems);
        for (int i = 0; i < differences.Count; i++)
        {
            ItemInstance item = (ItemInstance)differences[i];
            _reward.items.Add(item);
        }
    }

    /// <summary>
    /// An incoming instance counts as new if its ID is not owned, or if it is owned but its
    /// RemainingUses exceeds AmountOwned. Owning 2 and receiving 5 adds it; receiving 2 does not.
    /// Results are fresh objects, and the inventory itself is left unchanged.
    /// </summary>
    public List<InventoryItem> DetermineInventoryDifferences(List<ItemInstance> _newItems)
    {
        var result = new List<InventoryItem>();
        for (int i = 0; i < _newItems.Count; i++)
        {
            var item = GameMaster.InventoryManager.GetItemDefaults(_newItems[i].ItemId);
            if (item.ConsumeInfo != null && item.ConsumeInfo.UsagePeriod.HasValue && (float)item.ConsumeInfo.UsagePeriod.Value <= 3f)
            {
                continue; // This is a consumable that lasts less than three days, ignore it
            }

            bool add = false;
            var inventoryItems = inventory.Values.ToList();
            for (int j = 0; j < inventoryItems.Count; j++)
            {
                if (_newItems[i].ItemInstanceId == inventoryItems[j].InstanceId)
                {
                    if (_newItems[i].RemainingUses != null && _newItems[i].RemainingUses > inventoryItems[j].AmountOwned)
                    {
                        result.Add(new InventoryItem(_newItems[i]));
                    }
                    add = true;
                    break;
                }
            }

            if (!add)
            {
                result.Add(new InventoryItem(_newItems[i]));
            }
        }

        return result;
    }
}
