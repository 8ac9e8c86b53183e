/*
 * Builds the rest of the Base scene's screens in code. Each builder makes a panel through Panel
 * (most start off), adds the screen's script, sets that script's fields by name to children and to
 * prefabs built under Prefabs, and binds buttons to the script's methods. The script then goes to
 * UIMaster by field name wherever UIMaster has a field for it. Screens runs the builders in a
 * fixed order, and later steps find earlier panels by PanelID through PanelTransform, which throws
 * if the panel is not there yet. CloseButton gives several screens a Close that hides them and can
 * also bring the main menu back.
 */
using System;
using System.Linq;
using Zoo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Base scene's screens beyond the boot path, each with the serialized references its scripts
/// read, handed to UIMaster where UIMaster knows it: settings, the store, goals, the player level
/// screens, achievements, the collection, the core-loop overlay, the profile and VIP screens, code
/// scanning, the debug menu, the customise screen, sharing and rating.
/// </summary>
public static partial class BaseScene
{
    static void Screens(Transform _canvas, UIMaster _ui)
    {
        // Settings takes no UIMaster; every other builder that takes one hands its script over
        // inside itself.
        Settings(_canvas);
        Store(_canvas, _ui);
        Goals(_canvas, _ui);
        PlayerLevel(_canvas, _ui);
        Achievements(_canvas, _ui);
        Collection(_canvas, _ui);
        CoreLoopOverlay(_canvas, _ui);
        Social(_canvas, _ui);
        // OlderProfile must follow Social: its button goes on the Profile panel that Social
        // creates, and PanelTransform throws if that panel does not exist yet.
        OlderProfile(_canvas);
        CodeScanning(_canvas, _ui);
        DebugMenu(_canvas, _ui);
        Customise(_canvas, _ui);
        // The two VIP panels get only a Close that hides them, with no return to the main menu.
        CloseButton(Panel(PanelID.BecomeVIP, _canvas, false), PanelID.BecomeVIP);
        CloseButton(Panel(PanelID.VIPMoment, _canvas, false), PanelID.VIPMoment);
        // Share puts its button on the MainMenu panel, so that panel must already be on the
        // canvas.
        Share(_canvas);
        // The rate popup's Yes opens the app's store page.
        RateMe rate = Add<RateMe>(Child("RateMe", _canvas));
        // The rate script is set up before its method is bound to the popup.
        rate.InitRateMe();
        // First also searches inactive popups and throws if none has the Rate id; the confirm
        // button's data is read through BaseScene.Field and cast to PopupButtonData.
        Popup ratePopup = _canvas.GetComponentsInChildren<Popup>(true).First(p => p.popupId == Popup.PopupIDs.Rate);
        ((Popup.PopupButtonData)Field(ratePopup, "confirmButton").GetValue(ratePopup)).button.onClick.AddListener(rate.OpenAppStore);
    }

    /// <summary>
    /// A screen's Close button, hiding it; if _toMainMenu, the main menu comes back too, however
    /// the screen was opened (switched to from the main menu or shown over it).
    /// </summary>
    internal static void CloseButton(GameObject _panel, PanelID _id, bool _toMainMenu = false)
    {
        // The lambda captures _id and _toMainMenu, so each Close keeps its own screen and choice.
        Button("Close", _panel.transform).onAnimFinish.AddListener(() =>
        {
            // The screen is hidden first; only then, if asked, does the main menu come back.
            PanelManager.Instance.DisableScreen(_id);
            if (_toMainMenu)
                PanelManager.Instance.ReturnToScreen(PanelID.MainMenu);
        });
    }

    /// <summary>The main menu's share button and the screenshot camera it asks (a camera that only renders when asked).</summary>
    static void Share(Transform _canvas)
    {
        // The share button sits on the MainMenu panel and carries both share scripts itself.
        SuperButton go = Button("btnShare", PanelTransform(_canvas, PanelID.MainMenu));
        ShareScreenSet set = go.gameObject.AddComponent<ShareScreenSet>();
        // The screenshot camera is a child of the button, so it exists only where the share button
        // does.
        set.cam = Child("ScreenshotCamera", go.transform).AddComponent<Camera>();
        set.cam.enabled = false;
        set.scoreText = Child("Score", go.transform).AddComponent<Text>();
        ShareScreenButton button = go.gameObject.AddComponent<ShareScreenButton>();
        // {0} is a format slot in the share text, filled from outside this builder.
        button.screenshotText = "Come and see my world!{0}";
        go.onAnimFinish.AddListener(button.ShareScreenshot);
    }

    /// <summary>The settings screen (PanelID.Settings).</summary>
    static void Settings(Transform _canvas)
    {
        // Created off; its children are the demo world button and the muted marks for music, sound
        // effects and haptics.
        GameObject go = Panel(PanelID.Settings, _canvas, false);
        UI_Settings settings = go.AddComponent<UI_Settings>();
        Set(settings, "demoWorldButton", Child("DemoWorld", go.transform));
        Set(settings, "musicMutedHierarchy", Child("MusicMuted", go.transform));
        Set(settings, "sfxMutedHierarchy", Child("SfxMuted", go.transform));
        Set(settings, "hapticsMutedHierarchy", Child("HapticsMuted", go.transform));
        // The haptics button both calls ToggleHaptics and is kept in hapticsButton; music and
        // sound effects get no button here.
        SuperButton haptics = Button("Haptics", go.transform);
        haptics.onAnimFinish.AddListener(settings.ToggleHaptics);
        Set(settings, "hapticsButton", haptics);
        // The language flags.
        Add<LocNotifier>(Child("Flags", go.transform));
    }

    // ---- the store and progression ----

    /// <summary>
    /// The store: its eight tabs (the item tabs filter the catalog by item type, pets and eggs on the
    /// Hatchimals tab), the page of store buttons (shown on every tab, the eggs tab too), the amount
    /// preview, the Gems tab's IAP page over them, and the popups its purchases show.
    /// </summary>
    static void Store(Transform _canvas, UIMaster _ui)
    {
        // The store panel starts off; UI_Store gets its preview, tabs, pages and gems page below
        // and goes to UIMaster only after all of them are set.
        GameObject panel = Panel(PanelID.Store, _canvas, false);
        UI_Store store = Add<UI_Store>(panel);
        Set(store, "filtersDefaults", true);
        // The weekend store object is governed by its own DisableOnDay component.
        Set(store, "weekendStoreDisabler", Add<DisableOnDay>(Child("WeekendStore", panel.transform)));
        GameObject previewRoot = Child("Preview", panel.transform);
        Set(store, "previewRoot", previewRoot);
        Set(store, "amountRoot", Child("Amount", previewRoot.transform));
        Set(store, "previewName", Label("Name", previewRoot.transform));
        Set(store, "previewCost", Add<Text>(Child("Cost", previewRoot.transform)));
        Set(store, "previewCostType", Add<Image>(Child("CostType", previewRoot.transform)));
        // The amount comes from an InputField, while the name is a label from Label and the cost a
        // plain Text.
        Set(store, "previewAmount", Add<InputField>(Child("AmountInput", previewRoot.transform)));
        Set(store, "preview", Add<UI_3DPreview>(Child("Model", previewRoot.transform)));

        GameObject tabRow = Child("Tabs", panel.transform);
        UITabGroup tabs = Add<UITabGroup>(tabRow);
        // Filters for the first five tabs, by index: 0 Building, 1 Decor or Road, 2 Clothing, 3
        // Wallpaper or Floorpaper, 4 Character or NA; the values are joined with |, so ItemTypes
        // is used as flags.
        ItemTypes[] tabTypes = { ItemTypes.Building, ItemTypes.Decor | ItemTypes.Road, ItemTypes.Clothing, ItemTypes.Wallpaper | ItemTypes.Floorpaper, ItemTypes.Character | ItemTypes.NA };
        // One tab per UI_Store.Tabs value, so the tab count follows that enum; every tab from
        // index 5 up gets no filter.
        UITab[] tabList = new UITab[Enum.GetValues(typeof(UI_Store.Tabs)).Length];
        for (int i = 0; i < tabList.Length; i++)
        {
            // The name comes from casting the index to UI_Store.Tabs, which relies on the enum's
            // values running 0, 1, 2 and on without gaps.
            GameObject tab = Child(((UI_Store.Tabs)i).ToString(), tabRow.transform, false);
            tabList[i] = Add<UITab>(tab);
            Set(tabList[i], "selectedHierarchy", Child("Selected", tab.transform));
            if (i < tabTypes.Length)
            {
                UI_InventoryFilter filter = Add<UI_InventoryFilter>(tab);
                Set(filter, "filterData", new ExposedFilterData { ItemTypeFilter = tabTypes[i] });
                Set(filter, "associatedMenu", store);
            }
            // Each tab is built off and turned on only after its components and fields are set, so
            // their Awake and OnEnable already see the filled fields.
            tab.SetActive(true);
        }
        Set(tabs, "tabs", tabList);
        Set(store, "tabs", tabs);
        // One button prefab fills the item pages for every tab.
        UI_ScrollPages itemPages = Pages(StoreButton<UI_StoreButton>(), panel.transform);
        Set(store, "pages", itemPages);
        CloseButton(panel, PanelID.Store, true);

        // The gems page starts off and gets its own IAP button prefab; showWhenGems holds it as
        // the page for the Gems tab.
        GameObject gemsPage = Child("GemsPage", panel.transform, false);
        UI_IAP_Page iapPage = Add<UI_IAP_Page>(gemsPage);
        Set(iapPage, "iapCategory", "Gems");
        Set(iapPage, "scrollPage", Pages(StoreButton<UI_StoreIAPButton>(), gemsPage.transform));
        Set(store, "showWhenGems", new[] { gemsPage });

        Set(_ui, "storeScreen", store);
        // Popups go under the PopupManager among UIMaster's children, inactive ones included; with
        // no manager there, .transform throws a NullReferenceException.
        Transform popups = _ui.GetComponentInChildren<PopupManager>(true).transform;
        NewPopup<Popup>(Popup.PopupIDs.PurchaseSuccessful, popups);
        // Success is a plain Popup, while confirmation is a coins-or-gems popup with gems and
        // cancel buttons.
        CoinsOrGemsPopup(Popup.PopupIDs.PurchaseConfirmation, popups);
    }

    /// <summary>A coins-or-gems popup (PopupHouseLevelUp), with its gems and cancel buttons.</summary>
    internal static PopupHouseLevelUp CoinsOrGemsPopup(Popup.PopupIDs _id, Transform _popups)
    {
        // Only each PopupButtonData's button is set; its other members keep their defaults.
        PopupHouseLevelUp coinsOrGems = NewPopup<PopupHouseLevelUp>(_id, _popups);
        Set(coinsOrGems, "gemsButton", new Popup.PopupButtonData { button = Button("Gems", coinsOrGems.transform) });
        Set(coinsOrGems, "cancelButton", new Popup.PopupButtonData { button = Button("Cancel", coinsOrGems.transform) });
        return coinsOrGems;
    }

    /// <summary>A store button prefab: the item's icon, name, cost and lock.</summary>
    static GameObject StoreButton<T>() where T : UI_StoreButton
    {
        // The prefab is named after T, so UI_StoreButton and UI_StoreIAPButton get separate
        // prefabs; T must carry fields with every name set below.
        GameObject go = Child(typeof(T).Name, Prefabs);
        // ButtonWithCooldown is added to the prefab before T.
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
    static void Goals(Transform _canvas, UIMaster _ui)
    {
        // The chapter and goal cards are built under Prefabs first, because the panel's script
        // takes them as prefab fields.
        GameObject chapter = Child("GoalChapter", Prefabs);
        UI_GoalChapter chapterScript = Add<UI_GoalChapter>(chapter);
        Set(chapterScript, "anim", Add<Animator>(chapter));
        Set(chapterScript, "chapterIcon", Add<Image>(Child("Icon", chapter.transform)));
        Set(chapterScript, "titleLabel", Label("Title", chapter.transform));
        Set(chapterScript, "chapterLabel", Label("Chapter", chapter.transform));
        Set(chapterScript, "showWhenNew", Child("New", chapter.transform));
        SuperButton select = Button("Select", chapter.transform);
        // OnTap binds by method name; nameof turns a renamed method into a compile error here
        // instead of a dead tap.
        OnTap(select, chapterScript, nameof(UI_GoalChapter.OnGoalChapterSelected));
        Set(chapterScript, "mainButton", select);

        GameObject goal = Child("Goal", Prefabs);
        UI_Goal goalScript = Add<UI_Goal>(goal);
        Set(goalScript, "goalTitleLabel", Label("Title", goal.transform));
        Set(goalScript, "goalDescriptionLabel", Label("Description", goal.transform));
        Set(goalScript, "iconImage", Add<Image>(Child("Icon", goal.transform)));
        SuperButton go = Button("Go", goal.transform);
        OnTap(go, goalScript, nameof(UI_Goal.OnMainButtonPressed));
        Set(goalScript, "mainButton", go);
        Set(goalScript, "goalProgressLabel", Label("Progress", goal.transform));
        Set(goalScript, "goalProgressSlider", Add<Slider>(Child("ProgressBar", goal.transform)));
        SuperButton skip = Button("Skip", goal.transform);
        OnTap(skip, goalScript, nameof(UI_Goal.OnSkipButtonPressed));
        // The skip button's whole object is kept as skipButtonHierarchy, with the gem cost in its
        // own label beside it.
        Set(goalScript, "skipButtonHierarchy", skip.gameObject);
        Set(goalScript, "skipAmountLabel", Label("SkipGems", goal.transform));

        // The panel comes last, so both prefabs already exist when its script is given them.
        GameObject panel = Panel(PanelID.Goals, _canvas, false);
        UI_Goals goals = Add<UI_Goals>(panel);
        Set(goals, "chapterPrefab", chapterScript);
        Set(goals, "chaptersRoot", Child("Chapters", panel.transform).transform);
        Set(goals, "goalPrefab", goalScript);
        Set(goals, "goalsRoot", Child("Goals", panel.transform).transform);
        Set(goals, "chapterTitleLabel", Label("ChapterTitle", panel.transform));
        Set(goals, "chapterIntroLabel", Label("ChapterIntro", panel.transform));
        // Close hides the goals and brings back the main menu.
        CloseButton(panel, PanelID.Goals, true);
        Set(_ui, "goals", goals);
    }

    /// <summary>The player level screen and the level-up popup, each listing items by level.</summary>
    static void PlayerLevel(Transform _canvas, UIMaster _ui)
    {
        // One list item prefab serves both screens: the player level list and the level-up popup's
        // scroll pages.
        GameObject item = Child("LevelItem", Prefabs);
        UI_ButtonBase itemScript = Add<UI_ButtonBase>(item);
        Set(itemScript, "icon", Add<Image>(Child("Icon", item.transform)));
        Set(itemScript, "nameLabel", Label("Name", item.transform));

        GameObject level = Panel(PanelID.PlayerLevel, _canvas, false);
        UI_PlayerLevel levelScript = Add<UI_PlayerLevel>(level);
        // LevelLabels takes a UI_PlayerLevel and is also called with the level-up script, so
        // UI_PlayerLevelUp must be a UI_PlayerLevel.
        LevelLabels(levelScript, level.transform);
        Set(levelScript, "availItemsParent", Child("Items", level.transform).transform);
        Set(levelScript, "availItemsListItemPrefab", itemScript);
        CloseButton(level, PanelID.PlayerLevel, true);

        GameObject levelUp = Panel(PanelID.PlayerLevelUp, _canvas, false);
        UI_PlayerLevelUp levelUpScript = Add<UI_PlayerLevelUp>(levelUp);
        LevelLabels(levelUpScript, levelUp.transform);
        Set(levelUpScript, "scrollPage", Pages(item, levelUp.transform));
        // The level-up panel closes through CloseAndSyncGoals instead of CloseButton.
        Button("Close", levelUp.transform).onAnimFinish.AddListener(levelUpScript.CloseAndSyncGoals);
        // Only the level-up script goes to UIMaster; the player level screen does not.
        Set(_ui, "playerLevelUp", levelUpScript);
    }

    static void LevelLabels(UI_PlayerLevel _screen, Transform _parent)
    {
        Set(_screen, "swapPagesHierarchy", Child("NextLevel", _parent));
        // maxLevelHierarchy is an array holding a single object.
        Set(_screen, "maxLevelHierarchy", new[] { Child("MaxLevel", _parent) });
        Set(_screen, "currentLevelText", Add<TextMeshProUGUI>(Child("Level", _parent)));
        Set(_screen, "nextLevelText", Add<TextMeshProUGUI>(Child("Next", _parent)));
        Set(_screen, "XPText", Add<TextMeshProUGUI>(Child("XP", _parent)));
        Set(_screen, "xpProgressBar", Add<Slider>(Child("XPBar", _parent)));
    }

    // ---- rewards and the inventory ----

    static void Achievements(Transform _canvas, UIMaster _ui)
    {
        // The star prefab holds only an Animator; entries get it as starsPrefab, with a Stars root
        // to hold the copies.
        GameObject star = Child("Star", Prefabs);
        Add<Animator>(star);
        GameObject entry = Child("AchievementEntry", Prefabs);
        UIAchievementEntry entryScript = Add<UIAchievementEntry>(entry);
        // The entry's Reset clip calls ResetAnimComplete at 0.5.
        Set(entryScript, "animator", Add<Animator>(entry).AddClipEvent("Reset", 0.5f, "ResetAnimComplete"));
        Set(entryScript, "achievementNameText", Label("Name", entry.transform));
        // The description is a translated label: it reads its row again as it starts, with the
        // substitutes that Refresh sets after the row.
        UILocLabelBase description = Label("Description", entry.transform);
        description.isTranslated = true;
        Set(entryScript, "achievementDescriptionText", description);
        Set(entryScript, "achievementProgressSlider", Add<Slider>(Child("Progress", entry.transform)));
        Set(entryScript, "txtRewardAmount", Label("Reward", entry.transform));
        // Claim is on the part shown while a level's reward waits.
        GameObject completed = Child("Completed", entry.transform);
        Set(entryScript, "completedRoot", completed);
        SuperButton claim = Button("Claim", completed.transform);
        OnTap(claim, entryScript, nameof(UIAchievementEntry.OnClicked));
        Set(entryScript, "claimButton", claim);
        Set(entryScript, "prestigeRoot", Child("Prestige", entry.transform));
        Set(entryScript, "medalImage", Add<Image>(Child("Medal", entry.transform)));
        Set(entryScript, "rewardImage", Add<Image>(Child("RewardIcon", entry.transform)));
        // Stars go under their own root, separate from the medal and reward images.
        Set(entryScript, "starsRoot", Child("Stars", entry.transform).transform);
        Set(entryScript, "starsPrefab", star);

        // The panel is built after the entry prefab so its script can take it.
        GameObject panel = Panel(PanelID.Achievements, _canvas, false);
        UI_Achievements screen = Add<UI_Achievements>(panel);
        Set(screen, "collectableRoot", Child("Collectable", panel.transform).transform);
        Set(screen, "achievementListRoot", Child("List", panel.transform).transform);
        Set(screen, "achievementEntryPrefab", entryScript);
        // Close also brings back the main menu.
        CloseButton(panel, PanelID.Achievements, true);
        Set(_ui, "achievementScreen", screen);
    }

    /// <summary>The collection screen, listing the catalog's items.</summary>
    static void Collection(Transform _canvas, UIMaster _ui)
    {
        // Rarity, name and count are plain Text on this card, not labels from Label.
        GameObject item = Child("CollectionItem", Prefabs);
        UI_CollectionItem itemScript = Add<UI_CollectionItem>(item);
        Set(itemScript, "rarityText", Add<Text>(Child("Rarity", item.transform)));
        Set(itemScript, "nameText", Add<Text>(Child("Name", item.transform)));
        Set(itemScript, "itemCount", Add<Text>(Child("Count", item.transform)));
        Set(itemScript, "itemIcon", Add<Image>(Child("Icon", item.transform)));
        Set(itemScript, "ownedRoot", Child("Owned", item.transform));

        GameObject panel = Panel(PanelID.Collections, _canvas, false);
        UI_Collection screen = Add<UI_Collection>(panel);
        Set(screen, "collectionRoot", Child("Items", panel.transform).transform);
        Set(screen, "collectionItemPrefab", itemScript);
        // Filter defaults are on, as for the store and the customise screen.
        Set(screen, "filtersDefaults", true);
        Set(_ui, "collectionMenu", screen);
    }

    static void CoreLoopOverlay(Transform _canvas, UIMaster _ui)
    {
        GameObject panel = Panel(PanelID.CoreLoopOverlay, _canvas, false);
        UI_CoreLoopOverlay overlay = Add<UI_CoreLoopOverlay>(panel);
        GameObject loop = Child("Loop", panel.transform);
        GameObject story = Child("Story", panel.transform);
        Set(overlay, "loopHierarchy", loop);
        Set(overlay, "storyHierarchy", story);
        // Three loop panels, Loop0 to Loop2, and four story panels, Story0 to Story3, each with an
        // image and a label.
        Set(overlay, "loopPanels", Enumerable.Range(0, 3).Select(i => CoreLoopPanel("Loop" + i, loop.transform)).ToArray());
        Set(overlay, "storyPanels", Enumerable.Range(0, 4).Select(i => CoreLoopPanel("Story" + i, story.transform)).ToArray());
        // Close goes through the overlay's own Hide rather than CloseButton.
        Button("Close", panel.transform).onAnimFinish.AddListener(overlay.Hide);
        Set(_ui, "coreLoopOverlay", overlay);
    }

    static UI_CoreLoopPanel CoreLoopPanel(string _name, Transform _parent)
    {
        GameObject go = Child(_name, _parent);
        UI_CoreLoopPanel panel = Add<UI_CoreLoopPanel>(go);
        Set(panel, "image", Add<Image>(Child("Image", go.transform)));
        Set(panel, "label", Label("Label", go.transform));
        return panel;
    }

    // ---- friends, codes, debug ----

    /// <summary>The profile screen (Profile panel) with its tabs, pickers, lists and prefabs, and the friend code screen.</summary>
    static void Social(Transform _canvas, UIMaster _ui)
    {
        // The profile panel starts off; UI_Social goes to UIMaster only at the end, after every
        // field is set.
        GameObject panel = Panel(PanelID.Profile, _canvas, false);
        UI_Social social = panel.AddComponent<UI_Social>();
        Set(social, "tabContainer", Child("Tabs", panel.transform));
        Set(social, "wallScreen", Child("Wall", panel.transform));
        Set(social, "friendsListScreen", Child("Friends", panel.transform));
        Set(social, "inboxScreen", Child("Inbox", panel.transform));
        UITabGroup tabs = Child("TabGroup", panel.transform).AddComponent<UITabGroup>();
        // Three plain UITab children, Tab0 to Tab2, with no filters.
        for (int i = 0; i < 3; i++)
            Child("Tab" + i, tabs.transform).AddComponent<UITab>();
        Set(social, "tabs", tabs);
        Set(social, "myCodeLabel", Label("MyCode", panel.transform));
        // Every clip event fires at 0.25: Transition calls ApplyPendingTabScreen, and both friend
        // profile clips call ApplyProfileView.
        Set(social, "anim", panel.AddComponent<Animator>().AddClipEvent("Transition", 0.25f, "ApplyPendingTabScreen")
            .AddClipEvent("friendProfileOn", 0.25f, "ApplyProfileView").AddClipEvent("friendProfileOff", 0.25f, "ApplyProfileView"));
        // These strings are the same clip names the friend profile events were added under above,
        // so the two must change together.
        Set(social, "friendProfileOn", "friendProfileOn");
        Set(social, "friendProfileOff", "friendProfileOff");

        // The three pickers start off; each entry prefab pairs an Image with a Selected marker.
        Set(social, "themeSelectScreen", Child("ThemeSelect", panel.transform, false));
        Set(social, "hatchimalSelectScreen", Child("HatchimalSelect", panel.transform, false));
        GameObject stickerSelect = Child("StickerSelect", panel.transform, false);
        Set(social, "stickerSelectScreen", stickerSelect);
        UI_ThemeSelectEntry theme = Prefab<UI_ThemeSelectEntry>("ThemeEntry");
        Set(theme, "themeIcon", theme.gameObject.AddComponent<Image>());
        Set(theme, "selectedRoot", Child("Selected", theme.transform));
        Set(social, "themeSelectPrefab", theme);
        Set(social, "themeSelectRoot", Child("ThemeRoot", panel.transform).transform);
        UI_HatchimalSelectEntry pet = Prefab<UI_HatchimalSelectEntry>("HatchimalEntry");
        Set(pet, "hatchimalIcon", pet.gameObject.AddComponent<Image>());
        Set(pet, "selectedRoot", Child("Selected", pet.transform));
        Set(social, "hatchimalSelectPrefab", pet);
        Set(social, "hatchimalSelectRoot", Child("HatchimalRoot", panel.transform).transform);
        UI_StickerSelectEntry sticker = Prefab<UI_StickerSelectEntry>("StickerSelectEntry");
        Set(sticker, "sprite", sticker.gameObject.AddComponent<Image>());
        Set(sticker, "selectedRoot", Child("Selected", sticker.transform));
        Set(social, "stickerSelectPrefab", sticker);
        Set(social, "stickerSelectRoot", Child("StickerRoot", panel.transform).transform);

        // FriendRow builds a row prefab here; OlderProfile calls it again for its own list.
        Set(social, "friendListItemPrefab", FriendRow());
        Set(social, "friendListParent", Child("FriendList", panel.transform).transform);
        Set(social, "addFriendButton", Child("AddFriend", panel.transform));
        Set(social, "noFriendHierarchy", Child("NoFriends", panel.transform));

        UI_MessageEntry message = Prefab<UI_MessageEntry>("MessageEntry");
        Set(message, "senderNameLabel", Label("Sender", message.transform));
        Set(social, "giftRoot", Child("Gifts", panel.transform).transform);
        Set(social, "messageEntryPrefab", message);
        Set(social, "messageCountLabel", Label("MessageCount", panel.transform));
        Set(social, "noGiftsHierarchy", Child("NoGifts", panel.transform));

        UI_StickerEntry wallEntry = Prefab<UI_StickerEntry>("StickerEntry");
        Set(wallEntry, "sticker", wallEntry.gameObject.AddComponent<Image>());
        Set(wallEntry, "sender", Label("Sender", wallEntry.transform));
        Set(social, "stickerPrefab", wallEntry);
        // Both profile views are built by Profile under the same panel; only the friend's view is
        // hidden at start.
        Set(social, "myHeirarchy", Profile("MyProfile", panel.transform));
        UI_Social.ProfileHeirarchy friend = Profile("FriendProfile", panel.transform);
        Set(social, "friendHeirarchy", friend);
        friend.profileScreen.SetActive(false);
        // The sticker button is a part of the sticker picker, whose opening chooses a sticker, so a
        // send always has one; ApplyProfileDetails shows it only in a friend's view.
        SuperButton sendSticker = Button("SendSticker", stickerSelect.transform);
        sendSticker.gameObject.SetActive(false);
        sendSticker.onAnimFinish.AddListener(social.AddStickerToWall);
        Set(social, "sendStickerButton", sendSticker);
        Set(social, "noWallHeirarchy", Child("NoWall", panel.transform));

        GameObject codePanel = Panel(PanelID.FriendCode, _canvas, false);
        // The friend code panel starts off and holds only the code label.
        Set(codePanel.AddComponent<UIFriendCode>(), "friendCodeLabel", Label("Code", codePanel.transform));

        Set(_ui, "socialScreen", social);
    }

    static UI_Social.ProfileHeirarchy Profile(string _name, Transform _parent)
    {
        // The root is the view's profileScreen, and every other part is its child, so turning the
        // root off hides the whole view.
        GameObject root = Child(_name, _parent);
        return new UI_Social.ProfileHeirarchy
        {
            profileScreen = root,
            vipRoot = Child("VIP", root.transform),
            themeBackground = Child("Theme", root.transform).AddComponent<Image>(),
            wallRoot = Child("Wall", root.transform).transform,
            favoriteHatchiPreview = Child("Preview", root.transform).AddComponent<UI_3DPreview>(),
            levelLabel = Label("Level", root.transform),
            displayNameLabel = Label("Name", root.transform),
            hatchimalNameLabel = Label("PetName", root.transform),
        };
    }

    /// <summary>
    /// The older profile screen (UI_ProfileScreen), off until shown, with its pages and prefabs,
    /// and the profile screen's button that shows it.
    /// </summary>
    static void OlderProfile(Transform _canvas)
    {
        // Made as a plain child of the canvas rather than through Panel, and created off.
        GameObject go = Child("ProfileScreen", _canvas, false);
        go.AddComponent<Animator>();
        UI_ProfileScreen profile = go.AddComponent<UI_ProfileScreen>();
        Set(profile, "usernameText", Label("Username", go.transform));
        Set(profile, "playerLevelText", Label("Level", go.transform));
        UITabGroup tabs = Child("Tabs", go.transform).AddComponent<UITabGroup>();
        for (int i = 0; i < 3; i++)
            Child("Tab" + i, tabs.transform).AddComponent<UITab>();
        Set(profile, "screenTabGroup", tabs);
        Set(profile, "pageProfile", Child("PageProfile", go.transform));
        Set(profile, "pageFriends", Child("PageFriends", go.transform));
        Set(profile, "pageInbox", Child("PageInbox", go.transform));
        Set(profile, "characterNameText", Label("CharacterName", go.transform));
        Set(profile, "hatchimalPreview", Child("Preview", go.transform).AddComponent<UI_3DPreview>());
        Set(profile, "characterSelectRoot", Child("CharacterSelect", go.transform));
        Set(profile, "characterButtonsRoot", Child("CharacterButtons", go.transform).transform);
        UI_ButtonBase characterButton = Prefab<UI_ButtonBase>("CharacterButton");
        Set(characterButton, "icon", Add<Image>(Child("Icon", characterButton.transform)));
        Set(characterButton, "nameLabel", Label("Name", characterButton.transform));
        Set(profile, "characterButtonPrefab", characterButton);
        Set(profile, "changeThemeButton", Child("ChangeTheme", go.transform));
        Set(profile, "changeHatchimalButton", Child("ChangeHatchimal", go.transform));
        Set(profile, "friendListItemPrefab", FriendRow());
        Set(profile, "friendListParent", Child("FriendList", go.transform).transform);
        Set(profile, "poolTransform", Child("Pool", go.transform).transform);
        // The button is on the Profile panel and turns this screen on when pressed.
        Button("OlderProfile", PanelTransform(_canvas, PanelID.Profile)).onAnimFinish.AddListener(() => go.SetActive(true));
    }

    /// <summary>A friend's row of the friends lists: name, level, its buttons and the pending mark.</summary>
    static UI_ProfileFriendListItem FriendRow()
    {
        // Its Main and Gift buttons call OnNamePressed and GiftPressed by method name.
        UI_ProfileFriendListItem friend = Prefab<UI_ProfileFriendListItem>("FriendEntry");
        Set(friend, "nameLabel", Label("Name", friend.transform));
        Set(friend, "levelLabel", Label("Level", friend.transform));
        SuperButton main = Button("Main", friend.transform), gift = Button("Gift", friend.transform);
        OnTap(main, friend, nameof(UI_ProfileFriendListItem.OnNamePressed));
        OnTap(gift, friend, nameof(UI_ProfileFriendListItem.GiftPressed));
        Set(friend, "mainButton", main);
        Set(friend, "giftButton", gift);
        Set(friend, "pendingHierarchy", Child("Pending", friend.transform));
        return friend;
    }

    static Transform PanelTransform(Transform _canvas, PanelID _id)
    {
        // Searches inactive panels too and returns the first with the id; if none has it, First
        // throws InvalidOperationException.
        return _canvas.GetComponentsInChildren<Panel>(true).First(p => p.id == _id).transform;
    }

    /// <summary>
    /// The code scanning screen (CodeScanning panel): code options, the tutorial's free-egg
    /// options, the keypad's ten slots and the camera view.
    /// </summary>
    static void CodeScanning(Transform _canvas, UIMaster _ui)
    {
        // Each mode gets a one-element list of objects to enable: regular code, friend code,
        // camera scan and manual entry.
        GameObject panel = Panel(PanelID.CodeScanning, _canvas, false);
        UI_CodeScanning scanning = panel.AddComponent<UI_CodeScanning>();
        Set(scanning, "codeOptionsAnim", Child("CodeOptions", panel.transform).AddComponent<Animator>());
        Set(scanning, "enableWhenRegularCode", new[] { Child("RegularCode", panel.transform) });
        Set(scanning, "enableWhenFriendCode", new[] { Child("FriendCode", panel.transform) });
        Set(scanning, "howToAnimSmall", Child("HowToSmall", panel.transform));
        Set(scanning, "howToAnimLarge", Child("HowToLarge", panel.transform));
        SuperButton close = Button("Close", panel.transform);
        // Close returns to the previous screen instead of hiding through CloseButton.
        close.onAnimFinish.AddListener(scanning.ReturnToPreviousScreen);
        Set(scanning, "closeButton", close);
        Set(scanning, "codeOptionsFTUEAnim", Child("FTUEOptions", panel.transform).AddComponent<Animator>());
        SuperButton hasToy = Button("HasToy", panel.transform), noToy = Button("NoToy", panel.transform);
        hasToy.onAnimFinish.AddListener(scanning.FTUE_HasAPlushToy);
        noToy.onAnimFinish.AddListener(scanning.FTUE_HasNoPlushToy);
        // The tutorial's two choices, in order: has a toy, then has none.
        Set(scanning, "codeOptionsFTUEButtons", new[] { hasToy, noToy });
        Set(scanning, "ftueBackToCodeOptionsButton", Child("FTUEBack", panel.transform));

        // The camera view and the keypad both start off.
        GameObject camera = Child("Camera", panel.transform, false);
        Set(scanning, "enableWhenCameraScan", new[] { camera });
        Set(scanning, "camTexture", CameraView(camera.transform));
        Set(scanning, "scanSubmitButton", Child("Submit", camera.transform).transform);
        Set(scanning, "scanSubmit43Location", Child("Submit43", camera.transform).transform);

        GameObject keypad = Child("Keypad", panel.transform, false);
        Set(scanning, "enableWhenEnterManually", new[] { keypad });
        Text[] slots = new Text[10];
        // Ten slots, Char0 to Char9, each a Text, kept in displayedChars in that order.
        for (int i = 0; i < slots.Length; i++)
            slots[i] = Child("Char" + i, keypad.transform).AddComponent<Text>();
        Set(scanning, "displayedChars", slots);
        SuperButton confirm = Button("Confirm", keypad.transform);
        // Confirm sends the code typed on the keypad through ScanCodeNow.
        confirm.onAnimFinish.AddListener(scanning.ScanCodeNow);
        Set(scanning, "enterManuallyConfirmButton", confirm);
        Set(_ui, "codeScanning", scanning);
    }

    /// <summary>The camera view: the feed shown on an image, and the scan's text.</summary>
    internal static WebCamTextureToCloudVision CameraView(Transform _parent)
    {
        // The component sits on the same object as the Image it is given, with the scan text as a
        // TextMeshPro child.
        GameObject go = Child("CloudVision", _parent);
        WebCamTextureToCloudVision vision = go.AddComponent<WebCamTextureToCloudVision>();
        Set(vision, "apiKey", "SCENE-API-KEY");
        // The feed material comes from Resources; a missing file leaves the field null.
        Set(vision, "mainTargetMaterial", Resources.Load<Material>("CodeScanning/CameraFeed"));
        Set(vision, "targetImages", new[] { go.AddComponent<Image>() });
        Set(vision, "textMesh", Child("ScanText", go.transform).AddComponent<TextMeshProUGUI>());
        return vision;
    }

    /// <summary>The debug menu (Debug panel, on over every screen), its submenus and console.</summary>
    static void DebugMenu(Transform _canvas, UIMaster _ui)
    {
        GameObject panel = Panel(PanelID.Debug, _canvas, false);
        UI_Debug debug = panel.AddComponent<UI_Debug>();
        // The menu and both submenus start off, while the DebugButton content stays on.
        GameObject menu = Child("Menu", panel.transform, false);
        Set(debug, "menuHierarchy", menu);
        Set(debug, "debugButtonContentHierarchy", Child("DebugButton", panel.transform));
        Set(debug, "inventoryMenuButton", Child("InventoryButton", menu.transform));
        Set(debug, "cameraMenuButton", Child("CameraButton", menu.transform));
        Set(debug, "minigameMenuButton", Child("MinigameButton", menu.transform));
        Set(debug, "allSubmenus", new[] { Child("Currencies", menu.transform, false), Child("Minigames", menu.transform, false) });
        Set(debug, "playFabIDLabel", Child("PlayFabID", menu.transform).AddComponent<Text>());
        // SkipTutorial is the object listed for use during the tutorial.
        Set(debug, "enableDuringFTUE", new[] { Child("SkipTutorial", menu.transform) });
        Set(debug, "consoleText", Child("Console", menu.transform).AddComponent<Text>());
        Set(_ui, "debugUI", debug);
        // Unlike the other panels, this one is turned on at the end, once all its fields are set.
        panel.SetActive(true);
    }

    /// <summary>
    /// The customise screen (PanelID.Customise): a tab a clothing type (hats first), the paged
    /// list of accessory buttons, the sockets.
    /// </summary>
    static void Customise(Transform _canvas, UIMaster _ui)
    {
        GameObject panel = Panel(PanelID.Customise, _canvas, false);
        UI_Customise customise = panel.AddComponent<UI_Customise>();
        Set(customise, "filtersDefaults", true);

        // The socket prefab is only an Image and a script, given to the screen with a Sockets root
        // to hold its copies.
        UI_ItemSocket socket = Prefab<UI_ItemSocket>("Socket");
        Set(socket, "previewImage", socket.gameObject.AddComponent<Image>());
        Set(customise, "socketPrefab", socket);
        Set(customise, "socketsRoot", Child("Sockets", panel.transform).transform);

        UITabGroup tabs = Child("Tabs", panel.transform).AddComponent<UITabGroup>();
        // Tabs are made in this order, hats first, and each filters clothing by its own type.
        foreach (ClothingTypes type in new[] { ClothingTypes.Hat, ClothingTypes.Accessory, ClothingTypes.Shirt, ClothingTypes.Held, ClothingTypes.Pant, ClothingTypes.Dress })
        {
            GameObject tab = Child(type.ToString(), tabs.transform);
            tab.AddComponent<UITab>();
            UI_InventoryFilter filter = tab.AddComponent<UI_InventoryFilter>();
            Set(filter, "filterData", new ExposedFilterData { ItemTypeFilter = ItemTypes.Clothing, ClothingTypesFilter = type });
            Set(filter, "associatedMenu", customise);
        }
        Set(customise, "tabs", tabs);

        UI_AccessoryButton button = Prefab<UI_AccessoryButton>("AccessoryButton");
        Set(button, "icon", button.gameObject.AddComponent<Image>());
        Set(button, "selectedHierarchy", Child("Selected", button.transform));
        // The accessory button prefab, an icon with a Selected marker, fills the paged list.
        Set(customise, "pages", Pages(button.gameObject, panel.transform));
        // Apply and Quit both go through UI_Customise's own methods; this panel gets no
        // CloseButton.
        Button("Apply", panel.transform).onAnimFinish.AddListener(customise.Apply);
        Button("Quit", panel.transform).onAnimFinish.AddListener(customise.Quit);

        Set(_ui, "customiseScreen", customise);
    }
}
