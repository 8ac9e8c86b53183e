/*
 * Runs the inventory panel that places items by dragging them between a paged button list and the
 * world. Tab filters feed GameMaster.InventoryManager.FilterItems, and the result in filteredItems
 * is what the pages component counts and builds buttons from through GetPagesItemCount and
 * PopulatePagesItem. Start subscribes to inventory add and remove events, and these adjust the
 * per-tab unplaced counters that RefreshItemCounts builds. During a drag, SetDraggingIconSprite
 * records the dragged item and caches the current tab, GetTouchedPositionType classifies each
 * touch, and UpdateDraggingIconPos moves the icon and switches tab or page to match that
 * classification.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_InvSelection : UI_FilterableMenu
{
	public enum Tabs
	{
		None = -1,
		Buildings = 0,
		Decor = 1,
		Furniture = 2,
		Roads = 3,
		Hatchimals = 4,
		Chest = 5,
		WallPaper = 6,
		FloorPaper = 7
	}

	public enum InventoryTouchTypes
	{
		None = 0,
		Trash = 1,
		Inventory = 2,
		DraggingOn = 3,
		DraggingOff = 4
	}

	[Header("Hierarchy")]
	[SerializeField]
	private RectTransform draggingIconHierarchy;

	[SerializeField]
	private Image draggingIcon;

	[SerializeField]
	private RectTransform draggingIconParent;

	[SerializeField]
	private Canvas draggingIconParentCanvas;

	[SerializeField]
	private UITabGroup buildingTabs;

	[SerializeField]
	private UI_HoverableIcon trashIcon;

	[SerializeField]
	private GameObject emptyCategoryHierarchy;

	[Header("Positions")]
	[Range(0f, 1f)]
	[SerializeField]
	private float dragThresholdScreenRatioY = 0.75f;

	[Header("Tabs")]
	[SerializeField]
	private bool[] outdoorTabsState = new bool[3] { true, true, true };

	[SerializeField]
	private bool[] indoorTabsState = new bool[3] { false, true, true };

	private float screenHeight = 0f;

	private List<InventoryItem> items = new List<InventoryItem>();

	/// <summary>
	/// Parallel to tabs.Tabs, indexed by tab position; RefreshItemCounts must fill it before
	/// OnItemAdded or OnItemRemoved index into it.
	/// </summary>
	private List<int> tabUnplacedCounts = new List<int>();

	/// <summary>
	/// Tab index requested by OpenOnTab and consumed by the next OnEnable; -1 means no request.
	/// </summary>
	private int selectedTabOverride = -1;

	private InventoryItem draggingItemData;

	private UI_InventoryFilter[] allFilters;

	/// <summary>
	/// itemTypeCache and envTypeCache hold the tab to return to when a drag leaves the inventory
	/// area.
	/// </summary>
	private ItemTypes itemTypeCache;

	private EnvironmentTypes envTypeCache;

	private List<InventoryItem> filteredItems = new List<InventoryItem>();

	/// <summary>
	/// Previous result of GetTouchedPositionType, used to tell entering or leaving the inventory
	/// area from staying in or out of it.
	/// </summary>
	private InventoryTouchTypes lastTouchType;

	public bool IsInventoryOn
	{
		get
		{
			return base.gameObject.activeSelf;
		}
	}

	public bool IsHatchimalTab { get; private set; }

	private void Start()
	{
		GameMaster.InventoryManager.OnItemAdded += OnItemAdded;
		GameMaster.InventoryManager.OnItemRemoved += OnItemRemoved;
		RefreshItemCounts();
	}

	/// <summary>
	/// Adjusts counters instead of recounting: every tab whose filter matches the item gains
	/// _amount. For example, a tab showing 5 that receives 1 matching item shows 6. Counters are
	/// re-sent for every tab, matched or not.
	/// </summary>
	private void OnItemAdded(InventoryItem _item, int _amount)
	{
		for (int i = 0; i < tabs.Tabs.Length; i++)
		{
			UITab tab = tabs.Tabs[i];
			InventoryFilter inventoryFilter = tab.GetFilter();
			// The PlacedAll setting is removed from each tab filter before the item is matched
			// against it.
			inventoryFilter?.RemoveFilter(FilterSetting.PlacedAll);
			if (inventoryFilter != null && inventoryFilter.CompareTo(_item))
			{
				tabUnplacedCounts[i] += _amount;
			}
			tab.SetTabCounter(tabUnplacedCounts[i]);
		}
	}

	/// <summary>
	/// Mirror of OnItemAdded that subtracts _amount from each matching tab's counter.
	/// </summary>
	private void OnItemRemoved(InventoryItem _item, int _amount)
	{
		for (int i = 0; i < tabs.Tabs.Length; i++)
		{
			UITab tab = tabs.Tabs[i];
			InventoryFilter inventoryFilter = tab.GetFilter();
			inventoryFilter?.RemoveFilter(FilterSetting.PlacedAll);
			if (inventoryFilter != null && inventoryFilter.CompareTo(_item))
			{
				tabUnplacedCounts[i] -= _amount;
			}
			tab.SetTabCounter(tabUnplacedCounts[i]);
		}
	}

	/// <summary>
	/// Rebuilds every counter from scratch, with each tab's filter switched to unplaced-only. A tab
	/// whose items have 2 and 3 unplaced shows 5. A tab with no filter still gets a 0 entry, so the
	/// list stays aligned with tabs.Tabs.
	/// </summary>
	public void RefreshItemCounts()
	{
		tabUnplacedCounts.Clear();
		for (int i = 0; i < tabs.Tabs.Length; i++)
		{
			int unplacedCount = 0;
			UITab tab = tabs.Tabs[i];
			InventoryFilter inventoryFilter = tab.GetFilter();
			if (inventoryFilter != null)
			{
				inventoryFilter.SetUnplacedOnlyFilter(true);
				List<InventoryItem> list = GameMaster.InventoryManager.FilterItems(inventoryFilter);
				foreach (InventoryItem item in list)
				{
					unplacedCount += item.AmountUnplaced;
				}
			}
			tabUnplacedCounts.Add(unplacedCount);
			tab.SetTabCounter(unplacedCount);
		}
	}

	/// <summary>
	/// Tabs are enabled for the current environment before base.OnEnable. The starting tab is
	/// chosen in this order: a pending OpenOnTab request, then the indoor default (tab 2, with
	/// camera zoom), then tab 1 once the first-time flow is complete, and otherwise tab 0.
	/// Multi-touch stays off while the panel is open, and OnDisable turns it back on.
	/// </summary>
	protected override void OnEnable()
	{
		InitTabsForCurrentEnvironment();
		SetDraggingIconVisibility(false);
		base.OnEnable();
		if (selectedTabOverride >= 0)
		{
			SelectTab(selectedTabOverride);
			// The request is cleared so the next opening falls back to the default tab choice.
			selectedTabOverride = -1;
		}
		else if (GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Indoor)
		{
			GameMaster.PlacementManagerIndoor.ZoomCamera(IsInventoryOn);
			SelectTab(2);
		}
		else if (GameMaster.FTUEManager.IsFTUECompleted)
		{
			SelectTab(1);
		}
		else
		{
			SelectTab(0);
		}
		RefreshItemCounts();
		UnityEngine.Input.multiTouchEnabled = false;
	}

	private void OnDisable()
	{
		UnityEngine.Input.multiTouchEnabled = true;
		SetTrashEnabled(false);
	}

	private void InitTabsForCurrentEnvironment()
	{
		bool state = GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Outdoor;
		buildingTabs.EnableActiveTabs(state ? outdoorTabsState : indoorTabsState);
	}

	/// <summary>
	/// Stores the tab before enabling the screen, so OnEnable finds the request when it selects a
	/// tab.
	/// </summary>
	public void OpenOnTab(Tabs _tab)
	{
		selectedTabOverride = (int)_tab;
		PanelManager.Instance.EnableScreenInstant(PanelID.InventorySelection);
	}

	/// <summary>
	/// Closes the panel only if it is active, brings back the main menu if it is not showing, and
	/// undoes the indoor camera zoom.
	/// </summary>
	public void HideInventory()
	{
		if (base.gameObject.activeSelf)
		{
			PanelManager.Instance.DisableScreen(PanelID.InventorySelection);
		}
		if (!PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu))
		{
			PanelManager.Instance.EnableScreen(PanelID.MainMenu);
		}
		if (GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Indoor)
		{
			GameMaster.PlacementManagerIndoor.ZoomCamera(false);
		}
	}

	/// <summary>
	/// Narrows the filter further before the item list is rebuilt. While the first-time flow is
	/// unfinished, the building tab is limited to one item ID. The environment filter is the
	/// current environment combined with NA. A full refresh goes back to page 0; otherwise -1 tells
	/// ResetPage to keep the current page.
	/// </summary>
	public override void OnRefresh(List<InventoryItem> _items, bool _fullRefresh)
	{
		base.OnRefresh(_items, _fullRefresh);
		if (!GameMaster.FTUEManager.IsFTUECompleted)
		{
			ItemTypes itemTypes = ItemTypes.NA;
			filter.GetFilterValue(FilterSetting.ItemType, 0, out itemTypes);
			if (itemTypes == ItemTypes.Building)
			{
				filter.AddFilter(FilterSetting.ItemID, ComparisonOperators.Equals, "S1_Forest_House");
			}
		}
		filter.SetEnvironmentFilter(GameMaster.PlacementManager.CurrentEnvironmentType | EnvironmentTypes.NA);
		filteredItems = GameMaster.InventoryManager.FilterItems(filter);
		IndoorHatchimalCull();
		emptyCategoryHierarchy.SetActive(_items.Count <= 0);
		pages.ResetPage(true, _fullRefresh ? 0 : (-1));
	}

	public override void OnFilterDataChanged()
	{
		base.OnFilterDataChanged();
		IsHatchimalTab = filter.ContainsItemFilter(ItemTypes.Character);
	}

	/// <summary>
	/// Indoors on the character tab, characters that already have a placed instance are dropped
	/// from the list. The loop runs backward so RemoveAt does not skip the element that shifts into
	/// the removed slot.
	/// </summary>
	public void IndoorHatchimalCull()
	{
		if (GameMaster.PlacementManager.CurrentEnvironmentType != EnvironmentTypes.Indoor || currentItemType != ItemTypes.Character)
		{
			return;
		}
		for (int i = filteredItems.Count - 1; i >= 0; i--)
		{
			if (GameMaster.PlacementManager.FindPlacementItemByInvID(filteredItems[i].InstanceId) != null)
			{
				filteredItems.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Caches the selected tab's item type and environment, but only when forced or when that tab's
	/// filter does not match the dragged item. A drag that leaves the inventory therefore returns
	/// to a tab chosen outside the dragged item's own tab.
	/// </summary>
	public void RefreshCachedFilter(bool _force = false)
	{
		if (!(tabs == null) && !(tabs.SelectedTab == null))
		{
			InventoryFilter filter = tabs.SelectedTab.GetFilter();
			if (filter != null && (_force || !filter.CompareTo(draggingItemData)))
			{
				filter.GetFilterValue(FilterSetting.ItemType, 0, out itemTypeCache);
				filter.GetFilterValue(FilterSetting.Environment, 0, out envTypeCache);
			}
		}
	}

	public void ItemDroppedInInventory(PlacementItem _item)
	{
		Refresh();
		UIMaster.InvSelection.SetDraggingIconVisibility(false);
	}

	/// <summary>
	/// Characters are single placements, so their button goes idle and stops responding in either
	/// environment. For other items, a button that still has stock goes idle, and an emptied one is
	/// removed from items and the list is re-filtered. When the item's page is not loaded and there
	/// is no button, the list is re-filtered only if copies are still unplaced. The result is true
	/// on every path.
	/// </summary>
	public bool ItemDroppedInWorld(InventoryItem _item)
	{
		UI_ButtonBase buttonForItem = GetButtonForItem(_item);
		UI_DraggableButton draggableButton = buttonForItem as UI_DraggableButton;
		if (currentItemType == ItemTypes.Character)
		{
			if (GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Outdoor)
			{
				if (draggableButton != null)
				{
					draggableButton.SetState(UI_DraggableButton.States.Idle);
					draggableButton.Interactable = false;
				}
			}
			else if (GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Indoor && draggableButton != null)
			{
				draggableButton.SetState(UI_DraggableButton.States.Idle);
				draggableButton.Interactable = false;
			}
		}
		else if (draggableButton != null)
		{
			if (draggableButton.UpdateAmount() > 0)
			{
				draggableButton.SetState(UI_DraggableButton.States.Idle);
			}
			else
			{
				items.Remove(_item);
				Filter(false);
			}
		}
		else if (_item.AmountUnplaced > 0)
		{
			Filter(false);
		}
		return true;
	}

	/// <summary>
	/// The trash icon takes priority. Otherwise the touch y is flipped against the screen height
	/// and compared with dragThresholdScreenRatioY. For example, with a height of 1000, a touch at
	/// y 100 becomes 900, and 0.9 &gt; 0.75 puts it in the inventory zone. Entering the zone gives
	/// DraggingOn once, then Inventory; leaving it gives DraggingOff once, then None.
	/// </summary>
	public InventoryTouchTypes GetTouchedPositionType()
	{
		if (!IsInventoryOn)
		{
			return InventoryTouchTypes.None;
		}
		if (trashIcon.IsMouseOver())
		{
			lastTouchType = InventoryTouchTypes.Trash;
			return lastTouchType;
		}
		if (screenHeight == 0f)
		{
			// The screen height is read once, on the first call, and reused afterwards.
			screenHeight = Screen.height;
		}
		Vector3 _pos;
		MeldaRia.Input.GetTouchPosition(out _pos);
		_pos.y = screenHeight - _pos.y;
		if (_pos.y / screenHeight > dragThresholdScreenRatioY)
		{
			lastTouchType = ((lastTouchType != InventoryTouchTypes.DraggingOn && lastTouchType != InventoryTouchTypes.Inventory) ? InventoryTouchTypes.DraggingOn : InventoryTouchTypes.Inventory);
			return lastTouchType;
		}
		lastTouchType = ((lastTouchType == InventoryTouchTypes.DraggingOff || lastTouchType == InventoryTouchTypes.None) ? InventoryTouchTypes.None : InventoryTouchTypes.DraggingOff);
		return lastTouchType;
	}

	public void SetTrashEnabled(bool _enabled)
	{
		// Trash is forced off during the first-time flow; the GameMaster checks skip this when
		// those objects are absent.
		if (GameMaster.instance && GameMaster.FTUEManager && !GameMaster.FTUEManager.IsFTUECompleted)
		{
			_enabled = false;
		}
		trashIcon.gameObject.SetActive(_enabled);
	}

	public void ResetTrashIcon()
	{
		trashIcon.ResetScale();
	}

	/// <summary>
	/// Searches only buttons on loaded pages, matching by instance hash, so it returns null for an
	/// item whose page is not cached.
	/// </summary>
	private UI_ButtonBase GetButtonForItem(InventoryItem _item)
	{
		List<UI_ButtonBase> allLoadedItems = pages.GetAllLoadedItems<UI_ButtonBase>();
		for (int i = 0; i < allLoadedItems.Count; i++)
		{
			if (allLoadedItems[i].invItem.InstanceId_Hash == _item.InstanceId_Hash)
			{
				return allLoadedItems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Looks through the tab filters under buildingTabs, including inactive ones, which are found
	/// once and cached. It picks the first filter that has the item type and the environment, where
	/// NA accepts any environment. It then steps forward a page at a time until the dragged item's
	/// button is loaded. The result is false if the last page is reached first or no tab matches.
	/// </summary>
	public bool SwitchToTabAndPage(ItemTypes _itemType, EnvironmentTypes _environmentType)
	{
		if (allFilters == null)
		{
			allFilters = buildingTabs.transform.GetComponentsInChildren<UI_InventoryFilter>(true);
		}
		for (int i = 0; i < allFilters.Length; i++)
		{
			UI_InventoryFilter inventoryFilter = allFilters[i];
			bool environmentMatches = _environmentType == EnvironmentTypes.NA || inventoryFilter.FilterData.EnvironmentTypeFilter == _environmentType;
			if (inventoryFilter.DoesFilterContainItemType(_itemType) && environmentMatches)
			{
				UITab tab = inventoryFilter.GetComponent<UITab>();
				buildingTabs.SelectTab(tab);
				while (draggingItemData != null && GetButtonForItem(draggingItemData) == null)
				{
					if (pages.IsOnLastPage())
					{
						return false;
					}
					pages.SetPageNumber(pages.PageNo + 1);
				}
				return true;
			}
		}
		return false;
	}

	private void SetDraggingIconSprite(InventoryItem _itemData, Sprite _targetSprite)
	{
		draggingItemData = _itemData;
		draggingIcon.sprite = _targetSprite;
		// Forced so that the tab open when the drag starts is the one a drag-off returns to.
		RefreshCachedFilter(true);
	}

	public void SetDraggingIconSprite(InventoryItem _itemData)
	{
		SetDraggingIconSprite(_itemData, ResourceManager.GetIconSprite(PlacementItem.GetIconPath(_itemData.ItemInfo)));
	}

	public void SetDraggingIconSprite(InventoryItem _itemData, int _level)
	{
		SetDraggingIconSprite(_itemData, ResourceManager.GetIconSprite(PlacementItem.GetIconPath(_itemData.ItemInfo, _level)));
	}

	/// <summary>
	/// Showing the icon also opens the inventory screen if it is closed, so the icon has a visible
	/// parent.
	/// </summary>
	public void SetDraggingIconVisibility(bool _visible)
	{
		draggingIconHierarchy.gameObject.SetActive(_visible);
		if (_visible && !base.gameObject.activeSelf)
		{
			PanelManager.Instance.EnableScreen(PanelID.InventorySelection);
		}
	}

	/// <summary>
	/// Converts the screen point into the parent rect's local space through the canvas camera, then
	/// into world space for the icon. On DraggingOn it jumps to the dragged item's tab when its
	/// button is not loaded. On DraggingOff it returns to the cached tab.
	/// </summary>
	public void UpdateDraggingIconPos(Vector3 _screenPos, InventoryTouchTypes _touchType)
	{
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(draggingIconParent, _screenPos, draggingIconParentCanvas.worldCamera, out localPoint);
		draggingIconHierarchy.position = draggingIconParent.transform.TransformPoint(localPoint);
		if (_touchType == InventoryTouchTypes.DraggingOn)
		{
			if (GetButtonForItem(draggingItemData) == null)
			{
				SwitchToTabAndPage(draggingItemData.ItemInfo.ItemClass, draggingItemData.ItemInfo.PlacementData.Environment);
			}
		}
		else if (_touchType == InventoryTouchTypes.DraggingOff && SwitchToTabAndPage(itemTypeCache, envTypeCache))
		{
		}
	}

	public void StoreButtonPressed()
	{
		HideInventory();
		PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Store);
	}

	public override int GetPagesItemCount()
	{
		return filteredItems.Count;
	}

	/// <summary>
	/// Each button is given the filtered item, its info and its placed instance, as found by
	/// FindPlacementItemByInvID.
	/// </summary>
	public override void PopulatePagesItem(GameObject _instances, int _itemIndex)
	{
		base.PopulatePagesItem(_instances, _itemIndex);
		UI_DraggableButton button = _instances.GetComponent<UI_DraggableButton>();
		button.Init(new UI_ButtonBase.ButtonInitData(filteredItems[_itemIndex], filteredItems[_itemIndex].ItemInfo, GameMaster.PlacementManager.FindPlacementItemByInvID(filteredItems[_itemIndex].InstanceId)));
	}
}
