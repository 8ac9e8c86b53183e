using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tab of a UITabGroup. A tab with a UI_InventoryFilter beside it filters its menu when
/// selected; its counter shows how many items wait under it.
/// </summary>
public class UITab : MonoBehaviour
{
    [SerializeField] private GameObject selectedHierarchy = null;
    [SerializeField] private GameObject counterHierarchy = null;
    [SerializeField] private Text counterLabel = null;

    private UITabGroup group;

    /// <summary>
    /// A new filter built from this tab's UI_InventoryFilter settings, so the caller may narrow it
    /// freely; null when the tab has no UI_InventoryFilter.
    /// </summary>
    public InventoryFilter GetFilter()
    {
        UI_InventoryFilter inventoryFilter = GetComponent<UI_InventoryFilter>();
        if (inventoryFilter == null)
        {
            return null;
        }
        return new InventoryFilter(inventoryFilter.FilterData);
    }

    /// <summary>
    /// Shows the count, or hides the counter at 0.
    /// </summary>
    public void SetTabCounter(int _count)
    {
        if (counterHierarchy != null)
        {
            counterHierarchy.SetActive(_count > 0);
        }
        if (counterLabel != null)
        {
            counterLabel.text = _count.ToString();
        }
    }

    /// <summary>
    /// A tap on the tab (the tab's Button calls this).
    /// </summary>
    public void Press()
    {
        if (group != null)
        {
            group.SelectTab(this);
        }
    }

    internal void SetGroup(UITabGroup _group)
    {
        group = _group;
    }

    internal void SetSelected(bool _selected)
    {
        if (selectedHierarchy != null)
        {
            selectedHierarchy.SetActive(_selected);
        }
        if (_selected)
        {
            UI_InventoryFilter inventoryFilter = GetComponent<UI_InventoryFilter>();
            if (inventoryFilter != null)
            {
                inventoryFilter.ApplyFilter();
            }
        }
    }
}
