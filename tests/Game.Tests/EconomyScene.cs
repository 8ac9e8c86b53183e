using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static BaseScene;
using static Scene;

/// <summary>
/// The screens of the store and progression jobs, built in code as the scene would hold them and
/// added to the booted Base scene: the store with its item pages and IAP page, the goals screen,
/// the player level screens, and a placed building with its upgrader and money generator. Each
/// builder sets the serialized references its scripts read, registers the panel with PanelManager
/// and hands the screen to UIMaster.
/// </summary>
public static class EconomyScene
{
    /// <summary>
    /// Everything below, added to the booted Base scene with the currency bar shown: the store,
    /// the goals screen, the player level screens, and the coins that buildings drop collecting
    /// themselves after a second.
    /// </summary>
    public static void Build()
    {
        PanelManager.Instance.EnableScreen(PanelID.Currency);
        Store();
        Goals();
        PlayerLevel();
        Set(GameMaster.Flyout3DManager, "defaultFlyoutInfo", new FlyoutData { lifetime = 1f });
    }

    /// <summary>
    /// The store: its eight tabs (the item tabs filter the catalog by item type), the page of
    /// store buttons, the amount preview, the Gems tab's IAP page, and the popups its purchases
    /// show.
    /// </summary>
    static UI_Store Store()
    {
        GameObject panel = Panel(PanelID.Store);
        UI_Store store = Add<UI_Store>(panel);
        Set(store, "filtersDefaults", true);
        Set(store, "weekendStoreDisabler", Add<DisableOnDay>(Child("WeekendStore", panel.transform)));
        GameObject previewRoot = Child("Preview", panel.transform);
        Set(store, "previewRoot", previewRoot);
        Set(store, "amountRoot", Child("Amount", previewRoot.transform));
        Set(store, "previewName", Label("Name", previewRoot.transform));
        Set(store, "previewCost", Add<Text>(Child("Cost", previewRoot.transform)));
        Set(store, "previewCostType", Add<Image>(Child("CostType", previewRoot.transform)));
        Set(store, "previewAmount", Add<InputField>(Child("AmountInput", previewRoot.transform)));
        Set(store, "preview", Add<UI_3DPreview>(Child("Model", previewRoot.transform)));

        GameObject tabRow = Child("Tabs", panel.transform);
        UITabGroup tabs = Add<UITabGroup>(tabRow);
        ItemTypes[] tabTypes = { ItemTypes.Building, ItemTypes.Decor | ItemTypes.Road, ItemTypes.Clothing, ItemTypes.Wallpaper | ItemTypes.Floorpaper };
        UITab[] tabList = new UITab[Enum.GetValues(typeof(UI_Store.Tabs)).Length];
        for (int i = 0; i < tabList.Length; i++)
        {
            GameObject tab = Child(((UI_Store.Tabs)i).ToString(), tabRow.transform, false);
            tabList[i] = Add<UITab>(tab);
            Set(tabList[i], "selectedHierarchy", Child("Selected", tab.transform));
            if (i < tabTypes.Length)
            {
                UI_InventoryFilter filter = Add<UI_InventoryFilter>(tab);
                Set(filter, "filterData", new ExposedFilterData { ItemTypeFilter = tabTypes[i] });
                Set(filter, "associatedMenu", store);
            }
            tab.SetActive(true);
        }
        Set(tabs, "tabs", tabList);
        Set(store, "tabs", tabs);
        Set(store, "pages", Pages(StoreButton<UI_StoreButton>(), panel.transform));

        GameObject gemsPage = Child("GemsPage", panel.transform, false);
        UI_IAP_Page iapPage = Add<UI_IAP_Page>(gemsPage);
        Set(iapPage, "iapCategory", "Gems");
        Set(iapPage, "scrollPage", Pages(StoreButton<UI_StoreIAPButton>(), gemsPage.transform));
        Set(store, "showWhenGems", new[] { gemsPage });

        Set(UIMaster.instance, "storeScreen", store);
        AddPopup<Popup>(Popup.PopupIDs.PurchaseSuccessful);
        // The coins-or-gems popup, with its gems and cancel buttons.
        PopupHouseLevelUp coinsOrGems = AddPopup<PopupHouseLevelUp>(Popup.PopupIDs.PurchaseConfirmation);
        Set(coinsOrGems, "gemsButton", new Popup.PopupButtonData { button = Button("Gems", coinsOrGems.transform) });
        Set(coinsOrGems, "cancelButton", new Popup.PopupButtonData { button = Button("Cancel", coinsOrGems.transform) });
        return store;
    }

    /// <summary>A store button prefab: the item's icon, name, cost and lock.</summary>
    static GameObject StoreButton<T>() where T : UI_StoreButton
    {
        GameObject go = Child(typeof(T).Name, Prefabs);
        Add<ButtonWithCooldown>(go);
        T button = Add<T>(go);
        Set(button, "icon", Add<Image>(Child("Icon", go.transform)));
        Set(button, "nameLabel", Label("Name", go.transform));
        Set(button, "costRoot", Child("Cost", go.transform));
        Set(button, "itemCost", Add<TextMeshProUGUI>(Child("CostText", go.transform)));
        Set(button, "previewButton", Add<Button>(Child("PreviewButton", go.transform)));
        Set(button, "purchaseTypeIcon", Add<Image>(Child("CurrencyIcon", go.transform)));
        Set(button, "lockedRoot", Child("Locked", go.transform));
        Set(button, "lockedLevelRestriction", Add<Text>(Child("LockedLevel", go.transform)));
        Set(button, "bgImage", Add<Image>(Child("Background", go.transform)));
        Set(button, "nameText", Add<Text>(Child("NameText", go.transform)));
        return go;
    }

    /// <summary>The goals screen: a card a chapter, a card a goal of the chapter shown.</summary>
    static void Goals()
    {
        GameObject chapter = Child("GoalChapter", Prefabs);
        UI_GoalChapter chapterScript = Add<UI_GoalChapter>(chapter);
        Set(chapterScript, "anim", Add<Animator>(chapter));
        Set(chapterScript, "chapterIcon", Add<Image>(Child("Icon", chapter.transform)));
        Set(chapterScript, "titleLabel", Label("Title", chapter.transform));
        Set(chapterScript, "chapterLabel", Label("Chapter", chapter.transform));
        Set(chapterScript, "showWhenNew", Child("New", chapter.transform));
        Set(chapterScript, "mainButton", Button("Select", chapter.transform));

        GameObject goal = Child("Goal", Prefabs);
        UI_Goal goalScript = Add<UI_Goal>(goal);
        Set(goalScript, "goalTitleLabel", Label("Title", goal.transform));
        Set(goalScript, "goalDescriptionLabel", Label("Description", goal.transform));
        Set(goalScript, "iconImage", Add<Image>(Child("Icon", goal.transform)));
        Set(goalScript, "mainButton", Button("Go", goal.transform));
        Set(goalScript, "goalProgressLabel", Label("Progress", goal.transform));
        Set(goalScript, "goalProgressSlider", Add<Slider>(Child("ProgressBar", goal.transform)));
        Set(goalScript, "skipButtonHierarchy", Child("Skip", goal.transform));
        Set(goalScript, "skipAmountLabel", Label("SkipGems", goal.transform));

        GameObject panel = Panel(PanelID.Goals);
        UI_Goals goals = Add<UI_Goals>(panel);
        Set(goals, "chapterPrefab", chapterScript);
        Set(goals, "chaptersRoot", Child("Chapters", panel.transform).transform);
        Set(goals, "goalPrefab", goalScript);
        Set(goals, "goalsRoot", Child("Goals", panel.transform).transform);
        Set(goals, "chapterTitleLabel", Label("ChapterTitle", panel.transform));
        Set(goals, "chapterIntroLabel", Label("ChapterIntro", panel.transform));
        Set(UIMaster.instance, "goals", goals);
    }

    /// <summary>The player level screen and the level-up popup, each listing items by level.</summary>
    static void PlayerLevel()
    {
        GameObject item = Child("LevelItem", Prefabs);
        UI_ButtonBase itemScript = Add<UI_ButtonBase>(item);
        Set(itemScript, "icon", Add<Image>(Child("Icon", item.transform)));
        Set(itemScript, "nameLabel", Label("Name", item.transform));

        GameObject level = Panel(PanelID.PlayerLevel);
        UI_PlayerLevel levelScript = Add<UI_PlayerLevel>(level);
        LevelLabels(levelScript, level.transform);
        Set(levelScript, "availItemsParent", Child("Items", level.transform).transform);
        Set(levelScript, "availItemsListItemPrefab", itemScript);

        GameObject levelUp = Panel(PanelID.PlayerLevelUp);
        UI_PlayerLevelUp levelUpScript = Add<UI_PlayerLevelUp>(levelUp);
        LevelLabels(levelUpScript, levelUp.transform);
        Set(levelUpScript, "scrollPage", Pages(item, levelUp.transform));
        Set(UIMaster.instance, "playerLevelUp", levelUpScript);
    }

    static void LevelLabels(UI_PlayerLevel _screen, Transform _parent)
    {
        Set(_screen, "swapPagesHierarchy", Child("NextLevel", _parent));
        Set(_screen, "maxLevelHierarchy", new[] { Child("MaxLevel", _parent) });
        Set(_screen, "currentLevelText", Add<TextMeshProUGUI>(Child("Level", _parent)));
        Set(_screen, "nextLevelText", Add<TextMeshProUGUI>(Child("Next", _parent)));
        Set(_screen, "XPText", Add<TextMeshProUGUI>(Child("XP", _parent)));
        Set(_screen, "xpProgressBar", Add<Slider>(Child("XPBar", _parent)));
    }

    /// <summary>
    /// A building placed in the world, as far as its upgrade and coins go: its upgrader (a house's,
    /// or another kind's) and a house's money generator, which the pets' interaction point gives
    /// coins, loaded as the item's save data names them.
    /// </summary>
    public static PlacementItemLandscape Building(UpgradeTypes _upgrade = UpgradeTypes.House, string _upgraderId = "house-upgrader", string _generatorId = "house-coins")
    {
        GameObject go = Child("Building", null, false);
        Set(Add<ItemUpgrade>(go), "upgradeType", _upgrade);
        Set(Add<MoneyGenerator>(go), "_type", GenerateCurrencyTypes.House);
        Add<RoamingInteractionObject>(go);
        PlacementItemLandscape building = Add<PlacementItemLandscape>(go);
        go.SetActive(true);
        building.Upgrader.Init(_upgraderId);
        building.MoneyGenerator.Init(_generatorId);
        return building;
    }

    // ---- the player's taps ----

    /// <summary>The store button showing this catalog item on the current page, or null.</summary>
    public static UI_StoreButton ButtonFor(string _itemId)
    {
        UI_ScrollPages pages = Get<UI_ScrollPages>(UIMaster.StoreScreen, "pages");
        return pages.GetRootsOnPage<UI_StoreButton>()?.FirstOrDefault(b => b.itemData != null && b.itemData.ItemId == _itemId);
    }

    /// <summary>Runs frames until the server's answer is in and the spinner is gone.</summary>
    public static void RunUntilIdle()
    {
        EngineHost.Step();
        EngineHost.RunUntil(() => !PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker), 5f);
        EngineHost.Step();
    }
}
