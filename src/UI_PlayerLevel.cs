/*
 * Fills a level popup with the current and next level, XP progress and the items unlocked at the
 * next level, and swaps between normal and max-level layouts. OnEnable rebuilds everything, hides
 * the currency screen and blocks pinch zoom; OnDisable undoes both. UpdateItemFilter must run
 * before SpawnItems, which lists items through the shared filter.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using MeldaRia;

/// <summary>
/// Level up popup script
/// </summary>
public class UI_PlayerLevel : MonoBehaviour
{
    [Header("Swap Button")]
    [SerializeField]
    GameObject swapPagesHierarchy;
    [SerializeField]
    GameObject[] maxLevelHierarchy;
    [Header("Level/XP")]
    [SerializeField]
    TMP_Text currentLevelText;
    [SerializeField]
    TMP_Text nextLevelText;
    [SerializeField]
    TMP_Text XPText;
    [SerializeField]
    Slider xpProgressBar;
    
    [Header("Available Items")]
    [SerializeField]
    Transform availItemsParent;
    [SerializeField]
    UI_ButtonBase availItemsListItemPrefab;

    protected InventoryFilter filter = new InventoryFilter();

    private void OnEnable()
    {
        InitData();

        PanelManager.Instance.DisableScreen(PanelID.Currency);

		PinchZoom.BlockInput();
	}
    private void OnDisable()
    {
        PanelManager.Instance.EnableScreen(PanelID.Currency);

		PinchZoom.UnblockInput();
	}

    protected virtual void InitData()
    {
        if (currentLevelText != null)
        {
            currentLevelText.text = PlayerProfileManager.CurrentLevelForDisplaying;
        }
        if (nextLevelText != null)
        {
            nextLevelText.text = PlayerProfileManager.NextLevelForDisplaying;
        }
        if (XPText != null)
        {
            XPText.text = PlayerProfileManager.CurrentXP + "/" + PlayerProfileManager.RequiredXP;
        }
        if (xpProgressBar != null)
        {
            // The float cast avoids integer division: 30 of 120 XP gives 0.25 rather than 0.
            xpProgressBar.value = (float)PlayerProfileManager.CurrentXP / PlayerProfileManager.RequiredXP;
        }

        UpdateItemFilter();

        SpawnItems();

        if (swapPagesHierarchy != null)
        {
            // The swap controls and the max-level objects always take opposite states.
            swapPagesHierarchy.SetActive(!PlayerProfileManager.IsMaxLevel);
        }
        // The array itself is read without a null check; only its entries may be empty.
        for (int i = 0; i < maxLevelHierarchy.Length; i++)
        {
            if (maxLevelHierarchy[i])
            {
                maxLevelHierarchy[i].SetActive(PlayerProfileManager.IsMaxLevel);
            }
        }
    }
    protected virtual void SpawnItems()
    {
        // Clearing first stops repeated enables from stacking duplicate rows; with no prefab the
        // list is simply left empty.
        availItemsParent.RemoveAllChildren();
        List<ItemData> itemsToShow = GameMaster.InventoryManager.FilterItemDefaults(filter);

        if (availItemsListItemPrefab != null)
        {
            for (int i = 0; i < itemsToShow.Count; i++)
            {
                UI_ButtonBase newUnlockedItem = Instantiate(availItemsListItemPrefab, availItemsParent);
                newUnlockedItem.Init(new UI_ButtonBase.ButtonInitData(null, itemsToShow[i]));
            }
        }
    }

    protected virtual void UpdateItemFilter()
    {
        // Lists only items of exactly the next level: at level 4 the range is 5 to 5.
        int levelUp = PlayerProfileManager.CurrentLevel + 1;
        filter.Clear();
        filter.SetLevelRangeFilter(levelUp, levelUp);
    }
}
