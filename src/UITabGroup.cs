using System;
using UnityEngine;

/// <summary>
/// A row of tabs of which one is selected. The tabs are the ones set in the inspector, or else the
/// UITabs under this object in hierarchy order; index i is tab i.
/// </summary>
public class UITabGroup : MonoBehaviour
{
    [SerializeField] private UITab[] tabs = null;

    private bool initialised;

    /// <summary>
    /// Raised after a tab is selected, with the tab and its index.
    /// </summary>
    public event Action<UITab, int> TabSelectedEvent;

    public UITab SelectedTab { get; private set; }

    public UITab[] Tabs
    {
        get
        {
            if (!initialised)
            {
                Init();
            }
            return tabs;
        }
    }

    public void Init()
    {
        if (tabs == null || tabs.Length == 0)
        {
            tabs = GetComponentsInChildren<UITab>(true);
        }
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].SetGroup(this);
        }
        initialised = true;
    }

    /// <summary>
    /// A group that no one has chosen a tab for yet opens on its first tab.
    /// </summary>
    private void Start()
    {
        if (SelectedTab == null && Tabs.Length > 0)
        {
            SelectTab(0);
        }
    }

    public void SelectTab(int _index)
    {
        SelectTab(Tabs[_index]);
    }

    /// <summary>
    /// Selects the tab (it must be one of this group's), deselecting the others.
    /// </summary>
    public void SelectTab(UITab _tab)
    {
        int index = Array.IndexOf(Tabs, _tab);
        if (index < 0)
        {
            Debug.LogWarning("Tab '" + (_tab != null ? _tab.name : "null") + "' is not in the tab group '" + name + "'");
            return;
        }

        SelectedTab = _tab;
        for (int i = 0; i < tabs.Length; i++)
        {
            if (tabs[i] != _tab)
            {
                tabs[i].SetSelected(false);
            }
        }
        _tab.SetSelected(true);
        TabSelectedEvent?.Invoke(_tab, index);
    }

    /// <summary>
    /// Shows or hides tab _index; a hidden tab stays selected until another is chosen.
    /// </summary>
    public void SetTabActive(int _index, bool _active)
    {
        Tabs[_index].gameObject.SetActive(_active);
    }

    /// <summary>
    /// Shows tab i when _states[i] is true and hides it otherwise.
    /// </summary>
    public void EnableActiveTabs(bool[] _states)
    {
        for (int i = 0; i < _states.Length && i < Tabs.Length; i++)
        {
            SetTabActive(i, _states[i]);
        }
    }
}
