using UnityEngine;
using static BaseScene;

/// <summary>What the rewards and inventory tests add to the Base scene's screens: a filter button.</summary>
public static class RewardScene
{
    /// <summary>A filter button of a menu, holding the filter data a scene would set on it.</summary>
    public static UI_InventoryFilter FilterButton(UI_FilterableMenu _menu, ExposedFilterData _data)
    {
        GameObject go = Child("Filter", _menu.transform, false);
        UI_InventoryFilter filter = Add<UI_InventoryFilter>(go);
        Set(filter, "filterData", _data);
        Set(filter, "associatedMenu", _menu);
        go.SetActive(true);
        return filter;
    }
}
