/// <summary>
/// Classifies an ItemCategories value as accessory, indoor or outdoor by comparing it against fixed
/// lists of members, not numeric ranges or flags. The three checks are independent, and any
/// category not named in a list returns false from it. The broad IndoorAny, IndoorDecor, OutdoorAny
/// and OutdoorDecor values count as members of their groups.
/// </summary>
public class ItemCategoryUtils {
	
	/// <summary>
	/// Determine whether or not a category is an accessory
	/// </summary>
	public static bool IsAccessory(ItemCategories _itemCategory) {
		// Only these six accessory members match; there is no catch-all accessory value in the
		// list.
		return _itemCategory == ItemCategories.AccessoryDress
			|| _itemCategory == ItemCategories.AccessoryWaistItem
			|| _itemCategory == ItemCategories.AccessoryShirt
			|| _itemCategory == ItemCategories.AccessoryHeldItem
			|| _itemCategory == ItemCategories.AccessoryHat
			|| _itemCategory == ItemCategories.AccessoryFaceItem;
	}

	/// <summary>
	/// Determine whether or not a category is indoor
	/// </summary>
	public static bool IsIndoor(ItemCategories _itemCategory) {
		// IndoorAny is included, so a filter set to the catch-all value still counts as indoor.
		return _itemCategory == ItemCategories.IndoorShelf
			|| _itemCategory == ItemCategories.IndoorBed
			|| _itemCategory == ItemCategories.IndoorStandingPlant
			|| _itemCategory == ItemCategories.IndoorDoor
			|| _itemCategory == ItemCategories.IndoorRug
			|| _itemCategory == ItemCategories.IndoorChair
			|| _itemCategory == ItemCategories.IndoorTable
			|| _itemCategory == ItemCategories.IndoorWindow
			|| _itemCategory == ItemCategories.IndoorClock
			|| _itemCategory == ItemCategories.IndoorStandingLamp
			|| _itemCategory == ItemCategories.IndoorHangingPlant
			|| _itemCategory == ItemCategories.IndoorHangingLamp
			|| _itemCategory == ItemCategories.IndoorWallLamp
			|| _itemCategory == ItemCategories.IndoorWallpaper
			|| _itemCategory == ItemCategories.IndoorFloorpaper
			|| _itemCategory == ItemCategories.IndoorWallDecor
			|| _itemCategory == ItemCategories.IndoorHangingDecor 
			|| _itemCategory == ItemCategories.IndoorFloorDecor
			|| _itemCategory == ItemCategories.IndoorDecor
			|| _itemCategory == ItemCategories.IndoorAny;
	}
	

	/// <summary>
	/// Determine whether or not a category is outdoor
	/// </summary>
	public static bool IsOutdoor(ItemCategories _itemCategory) {
		// OutdoorHouse counts as outdoor here and does not appear in the indoor list.
		return _itemCategory == ItemCategories.OutdoorHouse
			|| _itemCategory == ItemCategories.OutdoorTree
			|| _itemCategory == ItemCategories.OutdoorPath
			|| _itemCategory == ItemCategories.OutdoorPlant
			|| _itemCategory == ItemCategories.OutdoorSwing
			|| _itemCategory == ItemCategories.OutdoorSlide
			|| _itemCategory == ItemCategories.OutdoorDecor
			|| _itemCategory == ItemCategories.OutdoorAny;
	}
}
