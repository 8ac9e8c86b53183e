/*
 * Extension methods turn simple on/off and enum choices into comparator entries on an
 * InventoryFilter, and ExposedFilterData holds those choices as serializable fields. Each Set
 * method either adds a comparator for one FilterSetting or removes every comparator stored under
 * that setting. InventoryFilter.SetFilterData runs an ExposedFilterData through these methods one
 * after another. AddFilter is called without _override, so it appends. Setting the same criterion
 * twice on one filter therefore keeps both comparators, and an item must satisfy both.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public static class FilterExtensions
{
    /// <summary>
    /// Lists the extra filter settings that apply to each item type. Character gets Rarity, Season
    /// and Theme, and Clothing gets ClothingType before those three. Types with no entry are
    /// absent, so an indexer lookup for them throws KeyNotFoundException, while TryGetValue returns
    /// false.
    /// </summary>
    public static readonly Dictionary<ItemTypes, FilterSetting[]> AdditionalItemSettings = new Dictionary<ItemTypes, FilterSetting[]>()
    {
        { ItemTypes.Character, new FilterSetting[]{ FilterSetting.Rarity, FilterSetting.Season, FilterSetting.Theme } },
        { ItemTypes.Clothing, new FilterSetting[]{ FilterSetting.ClothingType, FilterSetting.Rarity, FilterSetting.Season, FilterSetting.Theme } },
        { ItemTypes.Decor, new FilterSetting[]{ FilterSetting.Rarity, FilterSetting.Season, FilterSetting.Theme } },
        { ItemTypes.Building, new FilterSetting[]{ FilterSetting.Size, FilterSetting.Rarity, FilterSetting.Season, FilterSetting.Theme } },
        { ItemTypes.Road, new FilterSetting[]{ FilterSetting.Season, FilterSetting.Theme } },
        { ItemTypes.Wallpaper, new FilterSetting[]{ FilterSetting.Season, FilterSetting.Theme } },
        { ItemTypes.Floorpaper, new FilterSetting[]{ FilterSetting.Season, FilterSetting.Theme } },
    };

    /// <summary>
    /// True requires PlacedAll to equal false. False removes the PlacedAll criterion instead of
    /// requiring true, so placed and unplaced items then both pass.
    /// </summary>
    public static void SetUnplacedOnlyFilter(this InventoryFilter _filter, bool _unplacedOnly)
    {
        if (_unplacedOnly)
            _filter.AddFilter(FilterSetting.PlacedAll, ComparisonOperators.Equals, false);
        else
            _filter.RemoveFilter(FilterSetting.PlacedAll);
    }

    /// <summary>
    /// Follows the same toggle rule, keyed on IsNew compared with true.
    /// </summary>
    public static void SetNewOnlyFilter(this InventoryFilter _filter, bool _newOnly)
    {
        if (_newOnly)
            _filter.AddFilter(FilterSetting.IsNew, ComparisonOperators.Equals, true);
        else
            _filter.RemoveFilter(FilterSetting.IsNew);
    }

    public static void SetPurchasableOnlyFilter(this InventoryFilter _filter, bool _purchasable)
    {
        if (_purchasable)
            _filter.AddFilter(FilterSetting.IsPurchasable, ComparisonOperators.Equals, true);
        else
            _filter.RemoveFilter(FilterSetting.IsPurchasable);
    }

    /// <summary>
    /// ALL and NONE both clear the criterion, so either one lets every item type through. Any other
    /// value is stored as a single ContainsFlag comparator on the enum's integer value. Each Set
    /// method down to SetBodyTypeFilter follows this rule for its own setting.
    /// </summary>
    public static void SetItemTypeFilter(this InventoryFilter _filter, ItemTypes _itemType)
    {
        if (_itemType != ItemTypes.ALL && _itemType != ItemTypes.NONE)
            _filter.AddFilter(FilterSetting.ItemType, ComparisonOperators.ContainsFlag, (int)_itemType);
        else
            _filter.RemoveFilter(FilterSetting.ItemType);
    }

    public static void SetEnvironmentFilter(this InventoryFilter _filter, EnvironmentTypes _environmentType)
    {
        if (_environmentType != EnvironmentTypes.ALL && _environmentType != EnvironmentTypes.NONE)
            _filter.AddFilter(FilterSetting.Environment, ComparisonOperators.ContainsFlag, (int)_environmentType);
        else
            _filter.RemoveFilter(FilterSetting.Environment);
    }

    public static void SetThemeFilter(this InventoryFilter _filter, ThemeTypes _themeType)
    {
        if (_themeType != ThemeTypes.ALL && _themeType != ThemeTypes.NONE)
            _filter.AddFilter(FilterSetting.Theme, ComparisonOperators.ContainsFlag, (int)_themeType);
        else
            _filter.RemoveFilter(FilterSetting.Theme);
    }

    public static void SetRarityFilter(this InventoryFilter _filter, RarityTypes _rarityType)
    {
        if (_rarityType != RarityTypes.ALL && _rarityType != RarityTypes.NONE)
            _filter.AddFilter(FilterSetting.Rarity, ComparisonOperators.ContainsFlag, (int)_rarityType);
        else
            _filter.RemoveFilter(FilterSetting.Rarity);
    }

    public static void SetClothingTypeFilter(this InventoryFilter _filter, ClothingTypes _clothingType)
    {
        if (_clothingType != ClothingTypes.NONE && _clothingType != ClothingTypes.ALL)
            _filter.AddFilter(FilterSetting.ClothingType, ComparisonOperators.ContainsFlag, (int)_clothingType);
        else
            _filter.RemoveFilter(FilterSetting.ClothingType);
    }

    public static void SetSeasonTypeFilter(this InventoryFilter _filter, SeasonTypes _seasonType)
    {
        if (_seasonType != SeasonTypes.ALL && _seasonType != SeasonTypes.NONE)
            _filter.AddFilter(FilterSetting.Season, ComparisonOperators.ContainsFlag, (int)_seasonType);
        else
            _filter.RemoveFilter(FilterSetting.Season);
    }

    public static void SetSizeTypeFilter(this InventoryFilter _filter, SizeTypes _sizeType)
    {
        if (_sizeType != SizeTypes.ALL && _sizeType != SizeTypes.NONE)
            _filter.AddFilter(FilterSetting.Size, ComparisonOperators.ContainsFlag, (int)_sizeType);
        else
            _filter.RemoveFilter(FilterSetting.Size);
    }

    public static void SetPlacementTypeFilter(this InventoryFilter _filter, PlacementTypes _placementType)
    {
        if (_placementType != PlacementTypes.ALL && _placementType != PlacementTypes.NONE)
            _filter.AddFilter(FilterSetting.PlacementType, ComparisonOperators.ContainsFlag, (int)_placementType);
        else
            _filter.RemoveFilter(FilterSetting.PlacementType);
    }

    public static void SetBodyTypeFilter(this InventoryFilter _filter, BodyTypes _bodyType)
    {
        if (_bodyType != BodyTypes.ALL && _bodyType != BodyTypes.NONE)
            _filter.AddFilter(FilterSetting.BodyType, ComparisonOperators.ContainsFlag, (int)_bodyType);
        else
            _filter.RemoveFilter(FilterSetting.BodyType);
    }

    /// <summary>
    /// Adds two comparators under LevelRestriction: a GreaterThanEqual bound from _minRange and a
    /// LessThanEqual bound from _maxRange. Nothing is removed first, so a second call adds another
    /// pair, and every bound stored under the setting is tested.
    /// </summary>
    public static void SetLevelRangeFilter(this InventoryFilter _filter, int _minRange, int _maxRange)
    {
        _filter.AddFilter(FilterSetting.LevelRestriction, ComparisonOperators.GreaterThanEqual, _minRange);
        _filter.AddFilter(FilterSetting.LevelRestriction, ComparisonOperators.LessThanEqual, _maxRange);
    }

    /// <summary>
    /// Adds the same pair of bounds as the level range, applied to ItemValue.
    /// </summary>
    public static void SetValueRangeFilter(this InventoryFilter _filter, int _minRange, int _maxRange)
    {
        _filter.AddFilter(FilterSetting.ItemValue, ComparisonOperators.GreaterThanEqual, _minRange);
        _filter.AddFilter(FilterSetting.ItemValue, ComparisonOperators.LessThanEqual, _maxRange);
    }

    /// <summary>
    /// Reads the first comparator stored for ItemType and checks that every bit of _itemTypes is
    /// set in it. A stored 0b0110 with a query of 0b0100 gives true. With no ItemType comparator,
    /// the out value is default(ItemTypes), which is numeric zero, so only a zero query passes.
    /// </summary>
    public static bool ContainsItemFilter(this InventoryFilter _filter, ItemTypes _itemTypes)
    {
        _filter.GetFilterValue(FilterSetting.ItemType, 0, out ItemTypes selectedItemType);
        return (selectedItemType & _itemTypes) == _itemTypes;
        
    }
}

/// <summary>
/// InventoryFilter's constructor and SetFilterData turn these settings into comparators. The bools
/// default to false and the enums to ALL, and both of those clear their criterion, so a fresh
/// instance adds no criteria except what the range flags enable.
/// </summary>
[System.Serializable]
public class ExposedFilterData
{
    public bool UnplacedOnly;
    public bool PurchasableOnly;

    [EnumFlags]
    public ItemTypes ItemTypeFilter = ItemTypes.ALL;
    [EnumFlags]
    public EnvironmentTypes EnvironmentTypeFilter = EnvironmentTypes.ALL;
    [EnumFlags]
    public ThemeTypes ThemeTypeFilter = ThemeTypes.ALL;
    [EnumFlags]
    public RarityTypes RarityTypesFilter = RarityTypes.ALL;
    [EnumFlags]
    public ClothingTypes ClothingTypesFilter = ClothingTypes.ALL;
    [EnumFlags]
    public SeasonTypes SeasonTypesFilter = SeasonTypes.ALL;
    [EnumFlags]
    public SizeTypes SizeTypesFilter = SizeTypes.ALL;
    [EnumFlags]
    public PlacementTypes PlacementTypesFilter = PlacementTypes.ALL;
    [EnumFlags]
    public BodyTypes BodyTypesFilter = BodyTypes.ALL;

    /// <summary>
    /// LevelRange.x is passed as the minimum and y as the maximum, and only while UseLevelRange is
    /// true. ValueRange works the same way with UseValueRange.
    /// </summary>
    public bool UseLevelRange;
    public UnityEngine.Vector2Int LevelRange;
    public bool UseValueRange;
    public UnityEngine.Vector2Int ValueRange;
}
