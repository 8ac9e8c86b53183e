using System;
using UnityEngine;

/// <summary>
/// The popup of extra filters of a filterable menu (rarity, season, theme ...). It shows the
/// options that FilterExtensions.AdditionalItemSettings lists for the menu's item type and writes
/// the choices into the menu's own filter.
/// </summary>
public class UI_AdditionalFilters : MonoBehaviour
{
    [Serializable]
    public class FilterOption
    {
        public FilterSetting setting;
        public UI_FilterMultiOption option;
    }

    [SerializeField] private FilterOption[] options = null;

    private UI_FilterableMenu menu = null;
    private InventoryFilter filter = null;
    private FilterSetting[] settings = null;

    public void Init(UI_FilterableMenu _menu, InventoryFilter _filter, ItemTypes _itemType)
    {
        menu = _menu;
        filter = _filter;

        FilterExtensions.AdditionalItemSettings.TryGetValue(_itemType, out settings);

        for (int i = 0; i < options.Length; i++)
        {
            options[i].option.gameObject.SetActive(IsShown(options[i].setting));
        }
    }

    // Button 'Apply' pressed
    public void Apply()
    {
        for (int i = 0; i < options.Length; i++)
        {
            if (!IsShown(options[i].setting))
            {
                continue;
            }

            // The new choice replaces the old one instead of adding to it.
            filter.RemoveFilter(options[i].setting);
            int value = options[i].option.Value;
            switch (options[i].setting)
            {
                case FilterSetting.Rarity:
                    filter.SetRarityFilter((RarityTypes)value);
                    break;
                case FilterSetting.Season:
                    filter.SetSeasonTypeFilter((SeasonTypes)value);
                    break;
                case FilterSetting.Theme:
                    filter.SetThemeFilter((ThemeTypes)value);
                    break;
                case FilterSetting.Size:
                    filter.SetSizeTypeFilter((SizeTypes)value);
                    break;
                case FilterSetting.ClothingType:
                    filter.SetClothingTypeFilter((ClothingTypes)value);
                    break;
            }
        }

        menu.ApplyAdditionalFilters();
    }

    // Button 'Close' pressed
    public void Close()
    {
        menu.CloseAdditionalFilters();
    }

    private bool IsShown(FilterSetting _setting)
    {
        return settings != null && Array.IndexOf(settings, _setting) >= 0;
    }
}
