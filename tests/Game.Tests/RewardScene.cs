using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screens of the rewards and inventory jobs, built in code as the scene would hold them and
/// added to the booted Base scene: the rewards screen, achievements, daily login, collection,
/// core-loop overlay and the egg popup. Each builder sets the serialized references its scripts
/// read, registers the panel with PanelManager and hands the screen to UIMaster. BuildMenu,
/// GoalPopups and FlyoutTargets add what these jobs touch on the way and the Base scene lacks.
/// </summary>
public static class RewardScene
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

    public static UIRewards RewardScreen()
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
        Set(rewards, "sbtnClaim", Add<SuperButton>(Child("Claim", panel.transform)));
        Set(rewards, "cardPoolContainer", Child("CardPool", panel.transform).transform);
        Set(rewards, "rewardCardPrefab", cardScript);
        Set(rewards, "rewardCardContainer", Child("Row1", panel.transform).transform);
        Set(rewards, "rewardCardContainer2", Child("Row2", Child("Row2Root", panel.transform).transform).transform);
        Set(rewards, "maxRewardCardPerRow", 4);
        Set(rewards, "chestRoot", Child("Chest", panel.transform).transform);
        Set(UIMaster.instance, "rewardScreen", rewards);
        return rewards;
    }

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
        Set(entryScript, "claimButton", Add<SuperButton>(Child("Claim", entry.transform)));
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

    public static UI_DailyLogin DailyLoginScreen()
    {
        UI_DailyLoginRewardEntry normal = DailyEntry("DailyEntry");
        UI_DailyLoginRewardEntry special = DailyEntry("DailyEntrySpecial");
        GameObject panel = Panel(PanelID.DailyRewards);
        UI_DailyLogin screen = Add<UI_DailyLogin>(panel);
        Set(screen, "rewardPrefab", normal);
        Set(screen, "rewardPrefabSpecial", special);
        Set(screen, "exitButton", Child("Exit", panel.transform));
        Set(screen, "claimButton", Child("Claim", panel.transform));
        Set(screen, "countdownLabel", Label("Countdown", panel.transform));
        Set(screen, "rewardRoots", Enumerable.Range(0, 7).Select(i => Child("Day" + i, panel.transform).transform).ToArray());
        return screen;
    }

    static UI_DailyLoginRewardEntry DailyEntry(string _name)
    {
        GameObject go = Child(_name, Prefabs);
        UI_DailyLoginRewardEntry entry = Add<UI_DailyLoginRewardEntry>(go);
        Set(entry, "icon", Add<Image>(Child("Icon", go.transform)));
        Set(entry, "amountLabel", Label("Amount", go.transform));
        Set(entry, "unclaimedHeirarchy", Child("Unclaimed", go.transform));
        Set(entry, "claimedHeirarchy", Child("Claimed", go.transform));
        Set(entry, "inactiveHeirarchy", Child("Inactive", go.transform));
        return entry;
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
        GameObject go = new GameObject("Filter");
        go.SetActive(false);
        go.transform.SetParent(_menu.transform, false);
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

    /// <summary>The popup that says an egg was received (its id has no popup in the Base scene).</summary>
    public static Popup EggReceivedPopup()
    {
        Transform popups = UIMaster.PopupManager.transform;
        GameObject go = Child("PopupEggReceived", popups);
        go.SetActive(false);
        Popup popup = Add<Popup>(go);
        popup.popupId = Popup.PopupIDs.EggReceieved;
        Set(popup, "titleText", Label("Title", go.transform));
        Set(popup, "messageText", Label("Message", go.transform));
        return popup;
    }

    /// <summary>The goal popups (off until a goal completes): a reward can complete a goal.</summary>
    public static void GoalPopups()
    {
        GameObject go = Child("GoalPopups", UIMaster.CanvasRectTransform);
        go.SetActive(false);
        UI_GoalPopups popups = Add<UI_GoalPopups>(go);
        Set(popups, "anim", Add<Animator>(go));
        Set(popups, "chapterUpdateHierarchy", Child("ChapterUpdate", go.transform));
        Set(popups, "chapterUpdateTitleLabel", Label("ChapterUpdateTitle", go.transform));
        Set(popups, "newChapterHierarchy", Child("NewChapter", go.transform));
        Set(popups, "newChapterTitleLabel", Label("NewChapterTitle", go.transform));
        Set(popups, "newChapterDescriptionLabel", Label("NewChapterDescription", go.transform));
        Set(UIMaster.instance, "goalPopups", popups);
    }

    /// <summary>The build menu, closed: inventory changes ask it whether it is open.</summary>
    public static void BuildMenu()
    {
        Set(UIMaster.instance, "buildMenu", Add<UI_InvSelection>(Panel(PanelID.InventorySelection)));
    }

    /// <summary>
    /// What currency flyouts need and the Base scene does not hold: the UI camera, the currency
    /// bar's coin, gem and XP icons they fly to, and the particle systems of the award effects.
    /// </summary>
    public static void FlyoutTargets()
    {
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

    // ---- the player's taps ----

    /// <summary>The popup showing now, or null.</summary>
    public static Popup ShownPopup()
    {
        return UIMaster.PopupManager.GetComponentsInChildren<Popup>(true).FirstOrDefault(p => p.gameObject.activeSelf);
    }

    /// <summary>Taps the confirm button of the popup showing now.</summary>
    public static void ConfirmPopup()
    {
        Popup popup = ShownPopup();
        if (popup == null)
            throw new InvalidOperationException("No popup is showing.");
        typeof(Popup).GetMethod("Confirm", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(popup, null);
    }

    /// <summary>A tap on the screen (press, a frame, release, a frame).</summary>
    public static void Tap()
    {
        Input.SetMouse(new Vector3(10, 10, 0), true);
        EngineHost.Step();
        Input.SetMouse(new Vector3(10, 10, 0), false);
        EngineHost.Step();
    }

    /// <summary>The object at a path of child names under _root ("Story/Story0/Label").</summary>
    public static GameObject Find(Component _root, string _path)
    {
        Transform t = _root.transform;
        foreach (string name in _path.Split('/'))
            t = t.Cast<Transform>().First(c => c.name == name);
        return t.gameObject;
    }

    // ---- helpers ----

    /// <summary>A screen under the canvas, off, known to PanelManager by its id.</summary>
    static GameObject Panel(PanelID _id)
    {
        GameObject go = Child(_id.ToString(), UIMaster.CanvasRectTransform);
        go.SetActive(false);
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

    static GameObject Child(string _name, Transform _parent)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent, false);
        return go;
    }

    /// <summary>Sets a serialized field, private or inherited, as a scene file does.</summary>
    static void Set(object _target, string _field, object _value)
    {
        for (Type t = _target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(_target, _value);
                return;
            }
        }
        throw new MissingFieldException(_target.GetType().Name, _field);
    }

    static UILocLabelBase Label(string _name, Transform _parent)
    {
        GameObject go = Child(_name, _parent);
        Add<Text>(go);
        return Add<UILocLabelText>(go);
    }
}
