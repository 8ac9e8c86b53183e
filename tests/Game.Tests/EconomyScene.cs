using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screens of the store and progression jobs, built in code as the scene would hold them and
/// added to the booted Base scene: the currency bar, the store with its item pages and IAP page,
/// the parental gate, the goals screens, the player level screens, and a placed building with its
/// upgrader and money generator. Each builder sets the serialized references its scripts read,
/// registers the panel with PanelManager and hands the screen to UIMaster.
/// </summary>
public static class EconomyScene
{
    /// <summary>Prefabs wait under an inactive holder, as assets would.</summary>
    static Transform Prefabs
    {
        get
        {
            GameObject holder = new GameObject("Prefabs");
            holder.SetActive(false);
            return holder.transform;
        }
    }

    /// <summary>
    /// Everything below, added to the booted Base scene: the currency bar, the store (with the
    /// parental gate and the closed build menu), the rewards screen, the goal screens and popups,
    /// the player level screens, what currency flyouts fly to, and buttons on the popups.
    /// </summary>
    public static void Build()
    {
        CurrencyBar();
        Store();
        RewardScreen();
        Goals();
        PlayerLevel();
        FlyoutTargets();
        PopupButtons();
    }

    /// <summary>The top bar with the coin, gem and level buttons, shown as the Currency panel.</summary>
    static UICurrencyBar CurrencyBar()
    {
        GameObject panel = Panel(PanelID.Currency);
        UICurrencyBar bar = Add<UICurrencyBar>(panel);
        bar.btnPlayerLevel = Button("PlayerLevel", panel.transform);
        bar.btnVisitors = Button("Visitors", panel.transform);
        bar.btnCurrencyRegular = Button("Coins", panel.transform);
        bar.btnCurrencyPremium = Button("Gems", panel.transform);
        bar.btnVIP = Button("VIP", panel.transform);
        bar.enableWhenVIP = Child("VIPBadge", panel.transform);
        Set(bar, "coinFlyoutTarget", Child("CoinTarget", panel.transform).transform);
        Set(bar, "gemFlyoutTarget", Child("GemTarget", panel.transform).transform);
        Set(bar, "levelText", Add<TextMeshProUGUI>(Child("Level", panel.transform)));
        Set(bar, "xpText", Add<Text>(Child("XP", panel.transform)));
        GameObject slider = Child("LevelBar", panel.transform);
        Add<Image>(slider);
        Set(bar, "levelSlider", Add<ImageFillFixedDelta>(slider));
        Set(bar, "visitorsTextLabel", Add<Text>(Child("Visitors", panel.transform)));
        Set(UIMaster.instance, "currencyBar", bar);
        PanelManager.Instance.EnableScreen(PanelID.Currency);
        return bar;
    }

    /// <summary>
    /// The store: its eight tabs (the item tabs filter the catalog by item type), the page of
    /// store buttons, the amount preview, the Gems tab's IAP page, and the popups its purchases
    /// show. Needs the currency bar.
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
        // The build menu, closed: purchases refresh it only while it is open.
        Set(UIMaster.instance, "buildMenu", Add<UI_InvSelection>(Panel(PanelID.InventorySelection)));
        Set(UIMaster.instance, "parentalGate", ParentalGate());
        AddPopup<Popup>(Popup.PopupIDs.PurchaseSuccessful);
        AddPopup<PopupHouseLevelUp>(Popup.PopupIDs.PurchaseConfirmation);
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

    /// <summary>A paged list of buttons made from the prefab, with its page turner and dots.</summary>
    static UI_ScrollPages Pages(GameObject _buttonPrefab, Transform _parent)
    {
        GameObject go = Child("Pages", _parent, false);
        UI_ScrollPages pages = Add<UI_ScrollPages>(go);
        GameObject container = Child("Buttons", go.transform);
        UI_InvButtonCntr turner = Add<UI_InvButtonCntr>(container);
        Set(turner, "anim", Add<Animator>(container));
        Set(pages, "buttonContainerController", turner);
        Set(pages, "buttonPrefab", _buttonPrefab);
        Set(pages, "buttonParent", container.transform);
        Set(pages, "prevPageButton", Add<Button>(Child("Prev", go.transform)));
        Set(pages, "nextPageButton", Add<Button>(Child("Next", go.transform)));
        Set(pages, "paginatorContainer", Child("Dots", go.transform).transform);
        GameObject dot = Child("Dot", Prefabs);
        UI_PageButton dotScript = Add<UI_PageButton>(dot);
        Set(dotScript, "currentRoot", Child("Current", dot.transform));
        Set(dotScript, "notCurrentRoot", Child("NotCurrent", dot.transform));
        Set(pages, "paginatorDotPrefab", dotScript);
        go.SetActive(true);
        return pages;
    }

    /// <summary>The birth-year keypad shown before a real-money purchase.</summary>
    static UI_ParentalGate ParentalGate()
    {
        GameObject panel = Panel(PanelID.ParentalGate);
        UI_ParentalGate gate = Add<UI_ParentalGate>(panel);
        Set(gate, "anim", Add<Animator>(panel));
        Set(gate, "closeButton", Button("Close", panel.transform));
        Set(gate, "digitLabels", Enumerable.Range(0, 4).Select(i => Label("Digit" + i, panel.transform)).ToArray());
        Set(gate, "keypadCanvasGroup", Add<CanvasGroup>(Child("Keypad", panel.transform)));
        Set(gate, "backspaceButton", Button("Backspace", panel.transform));
        return gate;
    }

    /// <summary>
    /// What currency flyouts need and the Base scene does not hold: the 3D coin that full buildings
    /// drop, the UI camera, the currency bar's coin, gem and XP icons they fly to, and the particle
    /// systems of the award effects.
    /// </summary>
    static void FlyoutTargets()
    {
        GameObject coin = Child("Coin3D", Prefabs);
        Set(GameMaster.Flyout3DManager, "flyoutPrefabs", new[] { Add<Flyout3D>(coin) });
        Set(GameMaster.Flyout3DManager, "defaultFlyoutInfo", new FlyoutData { lifetime = 1f });

        Transform canvas = UIMaster.CanvasRectTransform;
        UI_CurrencyFlyoutManager flyouts = UIMaster.CurrencyFlyoutManager;
        Set(UIMaster.instance, "uiCamera", Add<Camera>(Child("UICamera", canvas)));
        foreach (string type in new[] { "Coin", "Gem", "XP" })
        {
            Set(flyouts, "flyout" + type + "Destination", Child(type + "Icon", canvas).transform);
            string effect = type.ToLowerInvariant() + "AwardPFX";
            Transform made = flyouts.transform.Cast<Transform>().First(t => t.name.StartsWith(effect + "Prefab"));
            Set(flyouts, effect, Add<ParticleSystem>(made.gameObject));
        }
    }

    /// <summary>The rewards screen with its card prefab.</summary>
    static void RewardScreen()
    {
        GameObject card = Child("RewardCard", Prefabs);
        UIRewardCard cardScript = Add<UIRewardCard>(card);
        Set(cardScript, "animCard", Add<Animator>(card));
        Set(cardScript, "labelReward", Label("Amount", card.transform));
        foreach (string type in new[] { "goCoinReward", "goGemReward", "goXpReward", "goItemReward" })
            Set(cardScript, type, Child(type, card.transform));
        Set(cardScript, "imgItemIcon", Add<Image>(Child("Icon", card.transform)));

        GameObject panel = Panel(PanelID.Rewards);
        UIRewards rewards = Add<UIRewards>(panel);
        Set(rewards, "sbtnClaim", Button("Claim", panel.transform));
        Set(rewards, "cardPoolContainer", Child("CardPool", panel.transform).transform);
        Set(rewards, "rewardCardPrefab", cardScript);
        Set(rewards, "rewardCardContainer", Child("Row1", panel.transform).transform);
        Set(rewards, "rewardCardContainer2", Child("Row2", Child("Row2Root", panel.transform).transform).transform);
        Set(rewards, "maxRewardCardPerRow", 4);
        Set(rewards, "chestRoot", Child("Chest", panel.transform).transform);
        Set(UIMaster.instance, "rewardScreen", rewards);
    }

    /// <summary>
    /// The goals screen (a card a chapter, a card a goal of the chapter shown), the goal update
    /// popups, the chapter-complete popup, and the goals button of the main menu.
    /// </summary>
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

        GameObject popupsGo = Child("GoalPopups", UIMaster.CanvasRectTransform, false);
        UI_GoalPopups popups = Add<UI_GoalPopups>(popupsGo);
        Set(popups, "anim", Add<Animator>(popupsGo));
        Set(popups, "chapterUpdateHierarchy", Child("ChapterUpdate", popupsGo.transform));
        Set(popups, "chapterUpdateTitleLabel", Label("ChapterUpdateTitle", popupsGo.transform));
        Set(popups, "newChapterHierarchy", Child("NewChapter", popupsGo.transform));
        Set(popups, "newChapterTitleLabel", Label("NewChapterTitle", popupsGo.transform));
        Set(popups, "newChapterDescriptionLabel", Label("NewChapterDescription", popupsGo.transform));
        Set(UIMaster.instance, "goalPopups", popups);

        GameObject completed = Panel(PanelID.GoalCompletedPopup);
        UI_GoalCompletedPopup completedScript = Add<UI_GoalCompletedPopup>(completed);
        foreach (string label in new[] { "titleLabel", "outroLabel", "rewardCoinsLabel", "rewardGemsLabel", "rewardXPLabel" })
            Set(completedScript, label, Label(label, completed.transform));
        Set(completedScript, "npcImage", Add<Image>(Child("NPC", completed.transform)));
        Set(UIMaster.instance, "goalCompletedPopup", completedScript);

        Set(UIMaster.MainMenu, "btnGoals", Button("Goals", UIMaster.MainMenu.transform));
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

    /// <summary>
    /// Confirm buttons on the popups (the Base scene's have none), and the gems and cancel buttons
    /// of the coins-or-gems popup.
    /// </summary>
    static void PopupButtons()
    {
        foreach (Popup popup in UIMaster.PopupManager.GetComponentsInChildren<Popup>(true))
        {
            Get<Popup.PopupButtonData>(popup, "confirmButton").button = Button("Confirm", popup.transform);
            if (popup is PopupHouseLevelUp)
            {
                Get<Popup.PopupButtonData>(popup, "gemsButton").button = Button("Gems", popup.transform);
                Get<Popup.PopupButtonData>(popup, "cancelButton").button = Button("Cancel", popup.transform);
            }
        }
    }

    // ---- the player's taps ----

    /// <summary>The store button showing this catalog item on the current page, or null.</summary>
    public static UI_StoreButton ButtonFor(string _itemId)
    {
        UI_ScrollPages pages = Get<UI_ScrollPages>(UIMaster.StoreScreen, "pages");
        return pages.GetRootsOnPage<UI_StoreButton>()?.FirstOrDefault(b => b.itemData != null && b.itemData.ItemId == _itemId);
    }

    /// <summary>The popup showing now, or null.</summary>
    public static Popup ShownPopup()
    {
        return UIMaster.PopupManager.GetComponentsInChildren<Popup>(true).FirstOrDefault(p => p.gameObject.activeSelf);
    }

    /// <summary>Taps a button (confirmButton, gemsButton, cancelButton) of the popup showing now.</summary>
    public static void TapPopup(string _button = "confirmButton")
    {
        Popup popup = ShownPopup();
        if (popup == null)
            throw new InvalidOperationException("No popup is showing.");
        Get<Popup.PopupButtonData>(popup, _button).button.onClick.Invoke();
    }

    /// <summary>The message row of the popup showing now.</summary>
    public static LocIDs PopupMessage()
    {
        return (LocIDs)Get<UILocLabelBase>(ShownPopup(), "messageText").csvLineNo;
    }

    /// <summary>Types a birth year on the parental gate's keypad.</summary>
    public static void EnterYear(int _year)
    {
        foreach (char digit in _year.ToString("0000"))
            UIMaster.ParentalGate.OnDigitButtonPressed(digit - '0');
    }

    /// <summary>Runs frames until the server's answer is in and the spinner is gone.</summary>
    public static void RunUntilIdle()
    {
        EngineHost.Step();
        EngineHost.RunUntil(() => !PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker), 5f);
        EngineHost.Step();
    }

    // ---- helpers ----

    static void AddPopup<T>(Popup.PopupIDs _id) where T : Popup
    {
        GameObject go = Child("Popup" + _id, UIMaster.PopupManager.transform, false);
        T popup = Add<T>(go);
        popup.popupId = _id;
        Set(popup, "titleText", Label("Title", go.transform));
        Set(popup, "messageText", Label("Message", go.transform));
    }

    /// <summary>A screen under the canvas, off, known to PanelManager by its id.</summary>
    static GameObject Panel(PanelID _id)
    {
        GameObject go = Child(_id.ToString(), UIMaster.CanvasRectTransform, false);
        Add<Panel>(go).id = _id;
        PanelManager manager = PanelManager.Instance;
        if (manager.panels.Length <= (int)_id)
            Array.Resize(ref manager.panels, (int)_id + 1);
        manager.panels[(int)_id] = go.GetComponent<Panel>();
        return go;
    }

    static T Add<T>(GameObject _go) where T : Component
    {
        return _go.AddComponent<T>();
    }

    static GameObject Child(string _name, Transform _parent, bool _active = true)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent, false);
        go.SetActive(_active);
        return go;
    }

    static SuperButton Button(string _name, Transform _parent)
    {
        return Add<SuperButton>(Child(_name, _parent));
    }

    static UILocLabelBase Label(string _name, Transform _parent)
    {
        GameObject go = Child(_name, _parent);
        Add<Text>(go);
        return Add<UILocLabelText>(go);
    }

    /// <summary>Sets a serialized field, private or inherited, as a scene file does.</summary>
    public static void Set(object _target, string _field, object _value)
    {
        Field(_target, _field).SetValue(_target, _value);
    }

    public static T Get<T>(object _target, string _field)
    {
        return (T)Field(_target, _field).GetValue(_target);
    }

    static FieldInfo Field(object _target, string _field)
    {
        for (Type t = _target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
                return f;
        }
        throw new MissingFieldException(_target.GetType().Name, _field);
    }
}
