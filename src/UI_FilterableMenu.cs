/*
 * Abstract base for inventory menus that list items through an InventoryFilter and show them in
 * tabs and scroll pages. Awake creates an optional hidden additional-filters panel, passing it
 * this menu's filter object, and initialises pages and tabs. OnEnable and each filter change call
 * Refresh, which asks the inventory manager for either owned instances or default item data,
 * depending on the inspector flag. The list is sorted by the subclass comparers and passed to the
 * matching OnRefresh overload. Subclasses override OnRefresh, PopulatePagesItem and
 * GetPagesItemCount to build buttons, and InitButton wires each button's click to OnButtonClicked.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for all Filterable Menus.<para/>
/// *Tabs (internal)<para/>
/// *Additional filters (inspector)<para/>
/// *GO Pages (inspector)
/// </summary>
public abstract class UI_FilterableMenu : MonoBehaviour, IPageScroll
{
    [Header("Filterable Menu")]
    [SerializeField] private UI_AdditionalFilters additionalFiltersPrefab = null;
    [SerializeField] private Transform additionalFiltersRoot = null;
    [SerializeField] protected UITabGroup tabs = null;
    [SerializeField] private bool filtersDefaults = false;
    [Header("Pages")]
    [SerializeField] protected UI_ScrollPages pages = null;
    private UI_AdditionalFilters additionalFilters = null;

    protected ItemTypes currentItemType;
    /// <summary>
    /// One filter instance lives as long as the menu; ClearFilters and SetFilterData change it in
    /// place rather than replacing it.
    /// </summary>
    protected InventoryFilter filter = new InventoryFilter();

    public bool FiltersDefaults
    {
        get
        {
            return filtersDefaults;
        }
    }

    // ------------------
    // --- MonoBehaviour
    // ------------------

    protected virtual void Awake()
    {
        // Instantiate any filters
        if (additionalFiltersPrefab)
        {
            additionalFilters = UnityEngine.Object.Instantiate(additionalFiltersPrefab, additionalFiltersRoot);
            additionalFilters.gameObject.SetActive(false);
            // Unless ChangeItemTypeFilter ran earlier, currentItemType still holds the enum
            // default here; ChangeItemTypeFilter re-initialises the panel with the chosen type.
            additionalFilters.Init(this, filter, currentItemType);
        }

        if (pages != null)
        {
            pages.Init(this);
        }
        if (tabs != null)
        {
            tabs.Init();
        }
    }

    protected virtual void OnEnable()
    {
        Refresh(true);
    }

    // ---------------
    // --- Buttons/UI
    // ---------------

    protected virtual UI_ButtonBase.ButtonInitData GetButtonInitData(UI_ButtonBase _button, InventoryItem _item, ItemData _data)
    {
        // Default init data carries no placement item; subclasses override this to supply one.
        return new UI_ButtonBase.ButtonInitData(_item, _data, null);
    }

    protected virtual void InitButton(UI_ButtonBase _button, InventoryItem _item, ItemData _data)
    {
        _button.Init(GetButtonInitData(_button, _item, _data));
        _button.OnClickedEvent += OnButtonClicked;
    }

    protected virtual void OnButtonClicked(UI_ButtonBase _button)
    {
        // Remove the New Tag n'at
        if (_button.invItem != null)
        {
            // Clearing IsNew before Refresh lets the button hide its new marker straight away.
            _button.invItem.IsNew = false;
        }
        _button.Refresh();
    }

    public void SelectTab(int _tabIndex)
    {
        tabs.SelectTab(_tabIndex);
    }

    // ----------------
    // --- Filtering
    // ----------------

    public virtual void ChangeItemTypeFilter(ItemTypes _itemType)
    {
        currentItemType = _itemType;

        filter.SetItemTypeFilter(currentItemType);

        // The list is refreshed before the panel is re-initialised, so it updates even when no
        // panel exists.
        Refresh(true);

        if (additionalFilters)
            additionalFilters.Init(this, filter, currentItemType);
    }

    // -------------------------------
    // --- Additional Filters Popup
    // -------------------------------

    public void ShowAdditionalFilters()
    {
        // Only if we have some to show
        if (additionalFilters)
            additionalFilters.gameObject.SetActive(true);
    }

    public void CloseAdditionalFilters()
    {
        if (additionalFilters)
            additionalFilters.gameObject.SetActive(false);
    }

    // ---

    public void ApplyAdditionalFilters()
    {
        if (additionalFilters)
        {
            CloseAdditionalFilters();
            Refresh(true);
        }
    }

    public virtual void SetFilterData(ExposedFilterData _filterData)
    {
        filter.SetFilterData(_filterData);

        // Only a different item type triggers ChangeItemTypeFilter and its extra Refresh;
        // OnFilterDataChanged runs either way.
        if (_filterData.ItemTypeFilter != currentItemType)
        {
            ChangeItemTypeFilter(_filterData.ItemTypeFilter);
        }

        OnFilterDataChanged();
    }

    public virtual void ClearFilters()
    {
        // Clears the filter without refreshing; callers such as UI_InventoryFilter.ApplyFilter
        // refresh afterwards.
        filter.Clear();
    }

    public void Refresh(bool _fullRefresh = true)
    {
        // The inspector flag decides whether the menu lists owned instances or default item data,
        // and so which OnRefresh overload receives the result.
        if (filtersDefaults)
        {
            FilterDefaults(_fullRefresh);
        }
        else
        {
            Filter(_fullRefresh);
        }
    }

    // Got to filter, but without the hard sub-type changes.
    public void Filter(bool _fullRefresh = false)
    {
        // Pages are initialised here if they are not yet, so a filter call made before Awake still
        // has pages to fill.
        if(pages != null && !pages.Initted)
            pages.Init(this);

        var items = GameMaster.InventoryManager.FilterItems(filter, GetSortFunction_Instances());
        OnRefresh(items, _fullRefresh);
    }

    public void FilterDefaults(bool _fullRefresh = false)
    {
        var items = GameMaster.InventoryManager.FilterItemDefaults(filter, GetSortFunction_Defaults());
        OnRefresh(items, _fullRefresh);
    }

    /// <summary>
    /// Both overloads are empty so a subclass overrides only the one for the mode it uses.
    /// </summary>
    public virtual void OnRefresh(List<InventoryItem> _items, bool _fullRefresh)
    {
        // ABSTRACT
    }

    public virtual void OnRefresh(List<ItemData> _items, bool _fullRefresh)
    {
        // ABSTRACT
    }

    public virtual void OnFilterDataChanged()
    {
        // ABSTRACT
    }

    protected virtual IComparer<ItemData> GetSortFunction_Defaults()
    {
        // Returning null passes no comparer to the inventory manager; subclasses override to sort.
        return null;
    }

    protected virtual IComparer<InventoryItem> GetSortFunction_Instances()
    {
        return null;
    }

    /// <summary>
    /// Setup the given instance to be placed in the row/col index, given by _itemIndex,
    /// should do any filtering here if you want them to stick.
    /// </summary>
    /// <param name="_instances"></param>
    /// <param name="_itemIndex"></param>
    public virtual void PopulatePagesItem(GameObject _instances, int _itemIndex)
    {
        // ABSTRACT
    }

    /// <summary>
    /// The base reports zero items to the pages.
    /// </summary>
    public virtual int GetPagesItemCount()
    {
        return 0;
    }
}
