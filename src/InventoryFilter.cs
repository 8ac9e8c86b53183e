/*
 * Stores a list of value comparators per FilterSetting and tests InventoryItem or ItemData objects
 * against them. Comparators come from AddFilter, usually through the FilterExtensions Set methods.
 * An object passes when every comparator matches, or as soon as a loose comparator matches.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

public class InventoryFilter
{
    /// <summary>
    /// A setting can hold several comparators, as range filters store both bounds under one key.
    /// </summary>
    Dictionary<FilterSetting, List<ValueComparitor>> valueComparitors = new Dictionary<FilterSetting, List<ValueComparitor>>();

    public InventoryFilter(ExposedFilterData _filterData)
    {
        SetFilterData(_filterData);
    }

    public InventoryFilter()
    {
    }

    public int NumFilters
    {
        get { return valueComparitors.Count; }
    }

    public void SetFilterData(ExposedFilterData _filterData)
    {
        this.SetPurchasableOnlyFilter(_filterData.PurchasableOnly);
        this.SetUnplacedOnlyFilter(_filterData.UnplacedOnly);
        this.SetItemTypeFilter(_filterData.ItemTypeFilter);
        this.SetEnvironmentFilter(_filterData.EnvironmentTypeFilter);
        this.SetThemeFilter(_filterData.ThemeTypeFilter);
        this.SetRarityFilter(_filterData.RarityTypesFilter);
        this.SetClothingTypeFilter(_filterData.ClothingTypesFilter);
        this.SetSeasonTypeFilter(_filterData.SeasonTypesFilter);
        this.SetSizeTypeFilter(_filterData.SizeTypesFilter);
        this.SetPlacementTypeFilter(_filterData.PlacementTypesFilter);
        this.SetBodyTypeFilter(_filterData.BodyTypesFilter);
        if (_filterData.UseLevelRange)
        {
            this.SetLevelRangeFilter(_filterData.LevelRange.x, _filterData.LevelRange.y);
        }
        if (_filterData.UseValueRange)
        {
            this.SetValueRangeFilter(_filterData.ValueRange.x, _filterData.ValueRange.y);
        }
    }

    /// <summary>
    /// Appends to the setting's list. _override clears that list first, but only when the setting
    /// already exists; otherwise a new empty list is created anyway.
    /// </summary>
    public void AddFilter(FilterSetting _filterSetting, ComparisonOperators _comparitor, IComparable _values, bool _isLoose = false, bool _override = false)
    {
        var comparitor = new ValueComparitor();
        comparitor.SetData(_filterSetting, _values, _comparitor, _isLoose);

        if (!valueComparitors.ContainsKey(_filterSetting))
        {
            valueComparitors.Add(_filterSetting, new List<ValueComparitor>());
        }
        else if (_override)
        {
            valueComparitors[_filterSetting].Clear();
        }

        valueComparitors[_filterSetting].Add(comparitor);
    }

    public void RemoveFilter(FilterSetting _filterName)
    {
        if (valueComparitors.ContainsKey(_filterName))
        {
            valueComparitors.Remove(_filterName);
        }
    }

    public void Clear()
    {
        valueComparitors.Clear();
    }

    /// <summary>
    /// Starts at true and turns false on any comparator that fails. A matching loose comparator
    /// returns true at once, even after an earlier strict failure. With no comparators, everything
    /// passes. The ItemData overload below follows the same logic.
    /// </summary>
    public bool CompareTo(InventoryItem _value)
    {
        bool value = true;

        foreach (var kvp in valueComparitors)
        {
            for (int i = 0; i < kvp.Value.Count; i++)
            {
                var key = kvp.Value[i].ComparitorKey;
                var preValue = _value.GetFilterSetting(key);
                if (kvp.Value[i].IsLoose && kvp.Value[i].Compare(preValue))
                {
                    return true;
                }

                if (!kvp.Value[i].Compare(preValue))
                {
                    value = false;
                }
            }
        }

        return value;
    }

    public bool CompareTo(ItemData _value)
    {
        bool value = true;

        foreach (var kvp in valueComparitors)
        {
            for (int i = 0; i < kvp.Value.Count; i++)
            {
                var key = kvp.Value[i].ComparitorKey;
                var preValue = _value.GetFilterSetting(key);
                if (kvp.Value[i].IsLoose && kvp.Value[i].Compare(preValue))
                {
                    return true;
                }

                if (!kvp.Value[i].Compare(preValue))
                {
                    value = false;
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Returns the stored data of comparator _index for the setting, cast to T. When the setting is
    /// absent, the out value is _defaultValue and the method returns false. _index must fall within
    /// that setting's list.
    /// </summary>
    public bool GetFilterValue<T>(FilterSetting _setting, int _index, out T _value, T _defaultValue = default(T)) where T : IComparable
    {
        if (valueComparitors.ContainsKey(_setting))
        {
            _value = (T)valueComparitors[_setting][_index].CompareData;
            return true;
        }

        _value = _defaultValue;
        return false;
    }
}
