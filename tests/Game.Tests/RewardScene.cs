using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static BaseScene;
using static Scene;

/// <summary>
/// The screens of the rewards and inventory jobs, built in code as the scene would hold them and
/// added to the booted Base scene: achievements, collection and the core-loop overlay. Each
/// builder sets the serialized references its scripts read, registers the panel with PanelManager
/// and hands the screen to UIMaster.
/// </summary>
public static class RewardScene
{
    public static UI_Achievements AchievementsScreen()
    {
        GameObject star = Child("Star", Prefabs);
        Add<Animator>(star);
        GameObject entry = Child("AchievementEntry", Prefabs);
        UIAchievementEntry entryScript = Add<UIAchievementEntry>(entry);
        Set(entryScript, "animator", Add<Animator>(entry));
        Set(entryScript, "achievementNameText", Label("Name", entry.transform));
        Set(entryScript, "achievementDescriptionText", Label("Description", entry.transform));
        Set(entryScript, "achievementProgressSlider", Add<Slider>(Child("Progress", entry.transform)));
        Set(entryScript, "txtRewardAmount", Label("Reward", entry.transform));
        Set(entryScript, "claimButton", Button("Claim", entry.transform));
        Set(entryScript, "completedRoot", Child("Completed", entry.transform));
        Set(entryScript, "prestigeRoot", Child("Prestige", entry.transform));
        Set(entryScript, "medalImage", Add<Image>(Child("Medal", entry.transform)));
        Set(entryScript, "rewardImage", Add<Image>(Child("RewardIcon", entry.transform)));
        Set(entryScript, "starsRoot", Child("Stars", entry.transform).transform);
        Set(entryScript, "starsPrefab", star);

        GameObject panel = Panel(PanelID.Achievements);
        UI_Achievements screen = Add<UI_Achievements>(panel);
        Set(screen, "collectableRoot", Child("Collectable", panel.transform).transform);
        Set(screen, "achievementListRoot", Child("List", panel.transform).transform);
        Set(screen, "achievementEntryPrefab", entryScript);
        Set(UIMaster.instance, "achievementScreen", screen);
        return screen;
    }

    /// <summary>The collection screen, listing catalog items (or, without _filtersDefaults, owned ones).</summary>
    public static UI_Collection CollectionScreen(bool _filtersDefaults = true)
    {
        GameObject item = Child("CollectionItem", Prefabs);
        UI_CollectionItem itemScript = Add<UI_CollectionItem>(item);
        Set(itemScript, "rarityText", Add<Text>(Child("Rarity", item.transform)));
        Set(itemScript, "nameText", Add<Text>(Child("Name", item.transform)));
        Set(itemScript, "itemCount", Add<Text>(Child("Count", item.transform)));
        Set(itemScript, "itemIcon", Add<Image>(Child("Icon", item.transform)));
        Set(itemScript, "ownedRoot", Child("Owned", item.transform));

        GameObject panel = Panel(PanelID.Collections);
        UI_Collection screen = Add<UI_Collection>(panel);
        Set(screen, "collectionRoot", Child("Items", panel.transform).transform);
        Set(screen, "collectionItemPrefab", itemScript);
        Set(screen, "filtersDefaults", _filtersDefaults);
        Set(UIMaster.instance, "collectionMenu", screen);
        return screen;
    }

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

    public static UI_CoreLoopOverlay CoreLoopOverlay()
    {
        GameObject panel = Panel(PanelID.CoreLoopOverlay);
        UI_CoreLoopOverlay overlay = Add<UI_CoreLoopOverlay>(panel);
        GameObject loop = Child("Loop", panel.transform);
        GameObject story = Child("Story", panel.transform);
        Set(overlay, "loopHierarchy", loop);
        Set(overlay, "storyHierarchy", story);
        Set(overlay, "loopPanels", Enumerable.Range(0, 3).Select(i => CoreLoopPanel("Loop" + i, loop.transform)).ToArray());
        Set(overlay, "storyPanels", Enumerable.Range(0, 4).Select(i => CoreLoopPanel("Story" + i, story.transform)).ToArray());
        Set(UIMaster.instance, "coreLoopOverlay", overlay);
        return overlay;
    }

    static UI_CoreLoopPanel CoreLoopPanel(string _name, Transform _parent)
    {
        GameObject go = Child(_name, _parent);
        UI_CoreLoopPanel panel = Add<UI_CoreLoopPanel>(go);
        Set(panel, "image", Add<Image>(Child("Image", go.transform)));
        Set(panel, "label", Label("Label", go.transform));
        return panel;
    }
}
