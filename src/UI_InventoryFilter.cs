using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple filter object to wrap an encapsulated "filter" object for UI assignment.
/// </summary>
public class UI_InventoryFilter : MonoBehaviour
{
    // Parameters of the filter
    [SerializeField]
    private ExposedFilterData filterData = null;

    [SerializeField]
    private UI_FilterableMenu associatedMenu = null;

    // Filter
    private InventoryFilter filter = new InventoryFilter();


    // ------------------
    //  Filters
    // ------------------

    /// <summary>
    /// Get the current FilterData.
    /// </summary>
    public ExposedFilterData FilterData
    {
        get
        {
            return filterData;
        }
    }

    public bool FiltersDefaults
    {
        get
        {
            return associatedMenu.FiltersDefaults;
        }
    }

    /// <summary>
    /// Retrieves the associated InventoryFilter.
    /// </summary>
    public InventoryFilter Filter
    {
        get
        {
            return filter;
        }
    }

    // ------------------
    // --- MonoBehaviour
    // ------------------

    void Awake()
    {
        // The local filter is built once from the inspector data; later changes to filterData do
        // not reach FilterItems.
        filter.SetFilterData(filterData);
    }

    // ----------------
    // --- Filtering
    // ----------------

    /// <summary>
    /// Applies the current filter by telling the associated menu to clear its current version, then set it to this.
    /// </summary>
    public void ApplyFilter()
    {
        // Clearing first stops settings left by an earlier filter from combining with this one.
        associatedMenu.ClearFilters();
        associatedMenu.SetFilterData(filterData);
        // Full refresh, even though SetFilterData may already have refreshed after a type change.
        associatedMenu.Refresh(true);
    }

    /// <summary>
    /// Manual filtering.
    /// </summary>
    /// <returns></returns>
    public List<InventoryItem> FilterItems()
    {
        // Uses the manager's default order, unlike the menu's own sort functions.
        return GameMaster.InventoryManager.FilterItems(filter);
    }

    public List<ItemData> FilterDefaults()
    {
        return GameMaster.InventoryManager.FilterItemDefaults(filter);
    }

    /// <summary>
    /// Return true IF we have an item type filter and its the same as the one specified.
    /// </summary>
    /// <param name="_itemType"></param>
    /// <returns></returns>
    public bool DoesFilterContainItemType(ItemTypes _itemType)
    {
        if (filterData.ItemTypeFilter == _itemType)
        {
            return true;
        }
        return false;
    }
}
