/*
 * Runs the hatchimal accessory customisation screen on top of the filterable menu base. Awake
 * builds the sorter and one item socket per clothing type. Init binds the page controller, preview
 * and hatchimal, then refreshes. Each refresh stores the filtered list with a blank entry in
 * front, and the pages render that list as accessory buttons. Page changes and previews
 * re-highlight the button for the equipped item. Apply writes the preview to the hatchimal and
 * updates its placed model, while Quit reverts the preview; both close the screen and leave
 * accessory placement.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_Customise : UI_FilterableMenu
{
	public enum Tabs
	{
		Hats,
		FaceAccessories,
		Shirts,
		HeldItems,
		Pants,
		Dresses,
	}

	[SerializeField] private UI_AccessoryButton customiseButtonPrefab = null;

	[Header("Customise - Sockets")]
	[SerializeField] private UI_ItemSocket socketPrefab = null;
	[SerializeField] private Transform socketsRoot = null;

	/// <summary>
	/// Holds one socket per power-of-two clothing type and is filled in Awake; Add throws if a type
	/// repeats.
	/// </summary>
	private Dictionary<ClothingTypes, UI_ItemSocket> itemSockets = new Dictionary<ClothingTypes, UI_ItemSocket>();

	private CharacterAccessories accessoryPreview = null;
	private InventoryItem_Hatchimal hatchimalItem = null;
	private ClothingTypes clothingType = ClothingTypes.NA;
	private SortCustomise sortFunction;
	private List<ItemData> filteredList = new List<ItemData>();

	/// <summary>
	/// Makes the enable-all pass after the FTUE run once per instance.
	/// </summary>
	private bool enabledAllButtonsAfterFTUE = false;

	// ----------------------------------------------

	public class SortCustomise : System.Collections.Generic.IComparer<ItemData>
	{
		public int Compare(ItemData p1, ItemData p2)
		{
			int sortThemeResult = p1.Theme.CompareTo(p2.Theme);

			// Then by level
			// Unlocked items above locked items
			int sortUnlockedResult = p1.LevelRestriction.CompareTo(p2.LevelRestriction);
			
			// Then by gem value
			int sortGemResult = p1.ItemValue.CompareTo(p2.ItemValue);

			// Then by count
			int p1Quantity = GameMaster.InventoryManager.GetDefaultUnplacedCount(p1.ItemId.GetHashCode());
			int p2Quantity = GameMaster.InventoryManager.GetDefaultUnplacedCount(p2.ItemId.GetHashCode());
			// The swapped operands give descending order: counts 3 and 1 compare as 1 to 3, which
			// returns -1, so p1 comes first.
			int sortDupeResult = p2Quantity.CompareTo(p1Quantity);

			int player_level = PlayerProfileManager.CurrentLevel;

			if (sortDupeResult != 0)
			{
				return sortDupeResult;
			}


			if (p1.LevelRestriction > player_level ||
				p2.LevelRestriction > player_level)
			{
				return sortUnlockedResult;
			}

			if (sortThemeResult == 0)
			{
				if (sortGemResult == 0)
				{
					return sortUnlockedResult;
				}

				return sortGemResult;
			}

			return sortThemeResult;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		sortFunction = new SortCustomise();

		// i takes the values 64, 32, 16, 8, 4 and 2, so six sockets are made; 1 fails the loop
		// test.
		for (int i = 64; i > 1; i >>= 1)
		{
			ClothingTypes type = (ClothingTypes)i;
			UI_ItemSocket socket = Instantiate(socketPrefab, socketsRoot);
			socket.SetSocketType(type);
			itemSockets.Add(type, socket);
		}
	}

	public void Init(CharacterAccessories _preview, InventoryItem_Hatchimal _item)
	{
		// Only initialize after page controller is ready
		pages.Init(this);

		accessoryPreview = _preview;
		hatchimalItem = _item;
		accessoryPreview.Refresh(_item);

		pages.OnPageChanged += ScrollPageChanged;

		// Any preview change runs a partial refresh, so the highlighted button follows the
		// preview.
		_preview.OnAccessoryPreviewed += (_c, _i) => Refresh(false);

		Refresh(true);
	}

	protected override void OnEnable()
	{
		UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Off, UI_MainMenu.Buttons.Currency_PlayerLvl);
		base.OnEnable();
	}

	private void ScrollPageChanged(int _oldPage, int _newPage)
	{
		// The current clothing type filter, not the page numbers, decides which equipped item is
		// highlighted.
		filter.GetFilterValue(FilterSetting.ClothingType, 0, out ClothingTypes currentPage);

		ItemData item = accessoryPreview.GetEquipedItem(currentPage);
		RefreshSelectedButton(item);
	}

	private void RefreshSelectedButton(ItemData _item)
	{
		List<UI_AccessoryButton> _buttons = pages.GetRootsOnPage<UI_AccessoryButton>();

		for (int i = 0; i < _buttons.Count; i++)
		{
			ItemData item = _buttons[i].itemData;
			// Every button is cleared first. A button with an item is selected only on an ItemId
			// match, and the blank button only when nothing is equipped.
			_buttons[i].SetSelected(false);

			if (item != null)
			{
				if (_item != null)
				{
					_buttons[i].SetSelected(item.ItemId == _item.ItemId);
				}
			}
			else
			{
				_buttons[i].SetSelected(item == null && _item == null);
			}
		}
	}

	private void OnDisable()
	{
		if (GameMaster.ApplicationQuitting)
		{
			return;
		}

		if (!PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu))
		{
			PanelManager.Instance.EnableScreen(PanelID.MainMenu);
		}

		GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.WaitForCustomiseClose);
	}

	public override void OnRefresh(List<ItemData> _items, bool _fullRefresh)
	{
		base.OnRefresh(_items, _fullRefresh);

		// Stored for GetButtonInitData and PopulatePagesItem, which pass it to every accessory
		// button.
		filter.GetFilterValue(FilterSetting.ClothingType, 0, out clothingType);

		// We are blank
		_items.Insert(0, null);

		// The list is kept by reference, including the null entry at index 0. PopulatePagesItem
		// turns that entry into a button with no item, and GetPagesItemCount counts it.
		filteredList = _items;
		pages.ResetPage(true);

		// Runs on the first refresh after the FTUE is complete, to re-enable buttons that
		// FindMatchingItem may have disabled.
		if (enabledAllButtonsAfterFTUE == false && GameMaster.FTUEManager.IsFTUECompleted)
		{
			EnsureAllButtonsAreEnabled();
			enabledAllButtonsAfterFTUE = true;
		}
	}

	private void CloseScreen()
	{
		PanelManager.Instance.DisableScreen(PanelID.Customise);
		GameMaster.PlacementManager.ExitAccessoryCustomisation();

		// The currency and level buttons that OnEnable turned off are re-enabled only after the
		// FTUE.
		if (GameMaster.FTUEManager.IsFTUECompleted)
		{
			UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Enabled, UI_MainMenu.Buttons.Currency_PlayerLvl);
		}
	}

	// Button 'Back' pressed
	public void Apply()
	{
		// The preview is written to the hatchimal before the screen closes. The matching placed
		// object, if one exists, is then redrawn from the updated item.
		accessoryPreview.ApplyPreview(hatchimalItem);
		CloseScreen();

		// Refresh hatchimals being placed
		PlacementItem hatchimal = GameMaster.PlacementManager.FindPlacementItemByInvID(hatchimalItem.InstanceId);
		if (hatchimal)
		{
			CharacterAccessories hatchimalRenderer = hatchimal.GetComponentInChildren<CharacterAccessories>();
			hatchimalRenderer.Refresh(hatchimalItem);
		}
	}

	// Button 'Quit' pressed
	public void Quit()
	{
		// Redrawing from the unchanged hatchimal discards the previewed accessories.
		accessoryPreview.Refresh(hatchimalItem);
		CloseScreen();
	}

	protected override UI_ButtonBase.ButtonInitData GetButtonInitData(UI_ButtonBase _button, InventoryItem _item, ItemData _data)
	{
		return new UI_AccessoryButton.AccessoryButtonInitData(_item, _data, null, clothingType, accessoryPreview);
	}

	protected override IComparer<ItemData> GetSortFunction_Defaults()
	{
		return sortFunction;
	}

	/// <summary>
	/// Find the item that matches on the current page and show chevron under it.
	/// When '_disableOthers' value is passed then for all other items set 'isEnabled' property to false.
	///  - this property is used to disable interaction
	/// </summary>
	public RectTransform FindMatchingItem(string _itemID, bool _disableOthers = true)
	{
		RectTransform firstObject = null;

		if (GameMaster.InventoryManager.FindItemWithDefaultID(_itemID, out InventoryItem item))
		{
			UI_ButtonBase foundButton = GetButtonForItem(item.ItemInfo, _disableOthers);

			if (foundButton != null)
			{
				firstObject = foundButton.GetComponent<RectTransform>();
			}
		}

		return firstObject;
	}

	private UI_ButtonBase GetButtonForItem(ItemData _item, bool _disableOthers)
	{
		UI_ButtonBase foundButton = null;
		// Searches every loaded button, not only the current page, and the last match wins. With
		// _disableOthers set, the match is enabled and every other button is disabled.
		List<UI_ButtonBase> _buttons = pages.GetAllLoadedItems<UI_ButtonBase>();

		for (int i = 0; i < _buttons.Count; i++)
		{
			UI_ButtonBase button = _buttons[i];

			if (button.itemData?.ItemId == _item.ItemId)
			{
				foundButton = button;

				if (_disableOthers)
				{
					button.enabled = true;
				}
			}
			else
			{
				if (_disableOthers)
				{
					button.enabled = false;
				}
			}
		}
		return foundButton;
	}

	// Enable all loaded buttons
	private void EnsureAllButtonsAreEnabled()
	{
		List<UI_ButtonBase> _buttons = pages.GetAllLoadedItems<UI_ButtonBase>();

		for (int i = 0; i < _buttons.Count; i++)
		{
			UI_ButtonBase button = _buttons[i];
			button.enabled = true;
		}
	}

	public override void PopulatePagesItem(GameObject _instances, int _itemIndex)
	{
		base.PopulatePagesItem(_instances, _itemIndex);
		UI_AccessoryButton button = _instances.GetComponent<UI_AccessoryButton>();
		// Index 0 gets the null blank entry, and the inventory item argument is null for every
		// button.
		button.Init(new UI_AccessoryButton.AccessoryButtonInitData(null, filteredList[_itemIndex], null, clothingType, accessoryPreview));
	}

	public override int GetPagesItemCount()
	{
		return filteredList.Count;
	}
}
