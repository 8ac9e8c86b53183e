using System.Linq;
using PlayFab.Server;
using UnityEngine;
using Zoo;
using Xunit;
using static Scene;

/// <summary>
/// The progression jobs: coins from a money generator, upgrading a building and speeding it up,
/// goals and their chapters, and XP and levels.
/// </summary>
public class ProgressionTests : GameTest
{
    /// <summary>A new world past its tutorial, with the economy screens.</summary>
    static void World()
    {
        Boot.NewWorld();
        EconomyScene.Build();
        GameMaster.FTUEManager.CompleteAllChapters(true);
        EngineHost.Run(0.5f);
    }

    [Fact]
    public void CollectingAHousesCoinsFliesThemToTheBalance()
    {
        World();
        PlacementItemLandscape house = EconomyScene.Building();
        // Pets played at the house while the player was away: it made coins.
        RoamingInteractionObject point = house.GetComponent<RoamingInteractionObject>();
        for (int i = 0; i < 100 && house.MoneyGenerator.ValueGenerated == 0; i++)
            point.InteractComplete(true);
        int made = house.MoneyGenerator.ValueGenerated;
        Assert.True(made > 0);

        house.CollectMoney();
        Assert.Equal(0, house.MoneyGenerator.ValueGenerated);
        EngineHost.Run(2f);
        Sync();

        Assert.Equal(500 + made, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(made, PlayerProfileManager.CurrentXP);
        Assert.Equal(made, GoalSystem.FindGoal("CollectCoins_1").CurrentAmount);
        Assert.Equal(made, PlayerDataManager.HatchPlayerData.achievements[AchievementTypes.CoinCollector].Progress);
        Assert.Equal(500 + made, Server.VirtualCurrency["CO"]);
        Assert.Equal(made, Server.Level.xp);
        Assert.True(Server.MoneyGenerators.ContainsKey("house-coins"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AFullHouseHoldsItsLimitAndDropsItAsACoinInTheWorld()
    {
        World();
        PlacementItemLandscape house = EconomyScene.Building();
        RoamingInteractionObject point = house.GetComponent<RoamingInteractionObject>();
        // Many visits: the house holds no more than its level's limit (50).
        for (int i = 0; i < 300; i++)
            point.InteractComplete(true);
        Assert.Equal(house.MoneyGenerator.MaxHold, house.MoneyGenerator.ValueGenerated);
        Assert.True(house.MoneyGenerator.ShouldShowCollect);

        // The coins drop as a coin in the world, which collects itself after a while.
        house.CollectMoney();
        Assert.Single(Object.FindObjectsOfType<Flyout3D>());
        EngineHost.Run(3f);
        Sync();

        int limit = house.MoneyGenerator.MaxHold;
        Assert.Equal(0, house.MoneyGenerator.ValueGenerated);
        Assert.Equal(500 + limit, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(500 + limit, Server.VirtualCurrency["CO"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void UpgradingWithCoinsAndSpeedingUpWithGemsRaisesTheLevel()
    {
        World();
        ItemUpgrade tree = EconomyScene.Building(UpgradeTypes.GiggleTree, "tree-upgrader").Upgrader;

        // Level 1 of the giggle tree: 250 coins and 5 minutes, skipped for 4 gems.
        Assert.Equal(ItemUpgrade.UpgradeResults.Started, tree.AttemptUpgrade(Currency.Coins));
        Assert.Equal(ItemUpgrade.UpgradeState.Upgrading, tree.GetUpgradeState());
        Assert.Equal(250, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(4, tree.GetExpectedGemCost());
        tree.AttemptSpeedUp();
        EconomyScene.RunUntilIdle();
        EngineHost.Run(2f);
        Sync();

        Assert.Equal(1, tree.CurrentLevel);
        Assert.Equal(ItemUpgrade.UpgradeState.None, tree.GetUpgradeState());
        Assert.Equal(56, CurrencyManager.GetItemCount(Currency.Gems));
        Assert.Equal(10, PlayerProfileManager.CurrentXP);
        Assert.Equal(1, Server.Upgrades["tree-upgrader"].CurrentLevel);
        Assert.False(Server.Upgrades["tree-upgrader"].IsUpgrading);
        Assert.Equal(250, Server.VirtualCurrency["CO"]);
        Assert.Equal(56, Server.VirtualCurrency["GE"]);
        Assert.Equal(10, Server.Level.xp);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AFinishedUpgradeWaitsForATapThatRaisesTheLevel()
    {
        World();
        ItemUpgrade house = EconomyScene.Building().Upgrader;
        int finishedTo = 0;
        house.OnUpgradeFinished += _level => finishedTo = _level;
        Assert.Equal(ItemUpgrade.UpgradeResults.Started, house.AttemptUpgrade(Currency.Coins));
        Sync();

        // A minute on (the house's first level takes one): the upgrade is done and waits.
        PlayerDataManager.GetUpgradeSaveData("house-upgrader").UpgradeTime -= 61000;
        EngineHost.Step();
        Assert.Equal(1, finishedTo);
        Assert.Equal(ItemUpgrade.UpgradeState.AwaitingTap, house.GetUpgradeState());
        Assert.Equal(0, house.CurrentLevel);

        house.UpgradeComplete();
        EngineHost.Run(2f);
        Sync();

        Assert.Equal(1, house.CurrentLevel);
        Assert.Equal(ItemUpgrade.UpgradeState.None, house.GetUpgradeState());
        Assert.Equal(2, PlayerProfileManager.CurrentXP);
        Assert.Equal(1, Server.Upgrades["house-upgrader"].CurrentLevel);
        Assert.Equal(400, Server.VirtualCurrency["CO"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void UpgradesAreRefusedWhenShortRunningOrAtTheTop()
    {
        World();
        ItemUpgrade plot = EconomyScene.Building(UpgradeTypes.Plot01, "plot-upgrader").Upgrader;
        ItemUpgrade tree = EconomyScene.Building(UpgradeTypes.GiggleTree, "tree-upgrader").Upgrader;
        ItemUpgrade house = EconomyScene.Building().Upgrader;

        // The plot has one level: once it is done there is no more.
        Assert.Equal(ItemUpgrade.UpgradeResults.Started, plot.AttemptUpgrade(Currency.Coins));
        Assert.Equal(ItemUpgrade.UpgradeResults.AlreadyInProgress, plot.AttemptUpgrade(Currency.Coins));
        plot.AttemptSpeedUp();
        EconomyScene.RunUntilIdle();
        Assert.Equal(ItemUpgrade.UpgradeResults.AlreadyMax, plot.AttemptUpgrade(Currency.Coins));

        // The giggle tree's level is paid in coins only; skipping it needs the gems.
        Assert.Equal(ItemUpgrade.UpgradeResults.InvalidUpgradePurchaseType, tree.AttemptUpgrade(Currency.Gems));
        Assert.Equal(ItemUpgrade.UpgradeResults.Started, tree.AttemptUpgrade(Currency.Coins));
        CurrencyManager.AddItem(Currency.Gems, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, -60);
        tree.AttemptSpeedUp();
        Assert.Equal(LocIDs.Popup_NoGems_Description, PopupMessage());
        Assert.True(tree.IsUpgrading);

        // 150 coins left, less the 100 spent elsewhere, are short of the house's 100.
        CurrencyManager.AddItem(Currency.Coins, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, -100);
        Assert.Equal(ItemUpgrade.UpgradeResults.NotEnoughMoney, house.AttemptUpgrade(Currency.Coins));
        Assert.False(house.IsUpgrading);
        Assert.Equal(50, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>The goal cards of the goals screen.</summary>
    static UI_Goal[] GoalCards()
    {
        return UIMaster.Goals.GetComponentsInChildren<UI_Goal>().Where(g => g.gameObject.activeSelf).ToArray();
    }

    /// <summary>
    /// Opens the goals screen, skips every unfinished goal of the chapter with gems, and back on the
    /// main menu claims the chapter from the popup that comes up.
    /// </summary>
    static void SkipAndClaimChapter()
    {
        UIMaster.MainMenu.OnGoalsButtonPressed();
        EngineHost.Run(0.5f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Goals));
        while (GoalCards().Any(g => !Get<Goal>(g, "goal").IsCompleted))
        {
            Get<GameObject>(GoalCards().First(g => !Get<Goal>(g, "goal").IsCompleted), "skipButtonHierarchy").GetComponent<SuperButton>().onClick.Invoke();
            TapPopup(_button: "gemsButton");
            EngineHost.Step();
        }
        Assert.All(GoalCards(), g => Assert.True(Get<Goal>(g, "goal").IsCompleted));
        PanelManager.Instance.NavigateBack();
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.GoalCompletedPopup));
        UIMaster.GoalCompletedPopup.Claim();
        EconomyScene.RunUntilIdle();
    }

    [Fact]
    public void SkippingEveryGoalCompletesTheChapterWhichIsClaimedForItsRewards()
    {
        World();

        // 2 + 3 + 3 + 3 gems; the chapter gives 100 coins, 5 gems and 50 XP.
        SkipAndClaimChapter();
        EngineHost.Run(1f);

        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.GoalCompletedPopup));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Rewards));
        Assert.Empty(GoalSystem.ActiveGoalChapters);
        Assert.Equal("RebuildHatchtopia", GoalSystem.ClaimedGoalChapters.Single().storyId);
        Assert.Equal(600, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(54, CurrencyManager.GetItemCount(Currency.Gems));
        Assert.Equal(50, PlayerProfileManager.CurrentXP);
        Assert.Equal(1, Server.Goals.claimedChapters.Single().chapter);
        Assert.Equal(600, Server.VirtualCurrency["CO"]);
        Assert.Equal(54, Server.VirtualCurrency["GE"]);
        Assert.Equal(50, Server.Level.xp);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>The goals screen's card of this goal.</summary>
    static UI_Goal GoalCard(string _goalId)
    {
        return GoalCards().Single(g => Get<Goal>(g, "goal").goalId == _goalId);
    }

    [Fact]
    public void AGoalsButtonGoesWhereTheGoalIsDoneOnceTheTutorialIsOver()
    {
        Boot.NewWorld();
        EconomyScene.Build();

        // During the tutorial the goals screen closes and nothing else opens.
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Goals);
        GoalCard("PlaceOutdoor_1").OnMainButtonPressed();
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Goals));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Store));

        // After it, a goal to place outdoor items opens the store on its Decor tab.
        GameMaster.FTUEManager.CompleteAllChapters(true);
        EngineHost.Run(0.5f);
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Goals);
        Get<SuperButton>(GoalCard("PlaceOutdoor_1"), "mainButton").onClick.Invoke();
        EngineHost.Step();
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Goals));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Store));
        Assert.Equal(UI_Store.Tabs.Decor.ToString(), Get<UITabGroup>(UIMaster.StoreScreen, "tabs").SelectedTab.name);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void GoalsProgressByTypeAndCategoryAndTheirPopupsShowInTurn()
    {
        World();
        ItemData tree = GameMaster.InventoryManager.GetItemDefaults("S1_Forest_Tree");
        ItemData bed = GameMaster.InventoryManager.GetItemDefaults("S1_Forest_Bed");

        // Placing outdoors counts for the outdoor goal, indoors not; spending gems not for coins.
        GoalSystem.ProgressGoalsByItem(tree, 1, Goal.GoalTypes.PlaceItemCategory);
        GoalSystem.ProgressGoalsByItem(bed, 1, Goal.GoalTypes.PlaceItemCategory);
        GoalSystem.ProgressGoals(Goal.GoalTypes.SpendGems, 5);
        Assert.Equal(1, GoalSystem.FindGoal("PlaceOutdoor_1").CurrentAmount);
        Assert.Equal(0, GoalSystem.FindGoal("SpendCoins_1").CurrentAmount);

        // Two goals done: one popup shows, the next when its animation ends.
        GoalSystem.ProgressGoalsByItem(tree, 1, Goal.GoalTypes.PlaceItemCategory);
        GoalSystem.ProgressGoals(Goal.GoalTypes.TapItems, 5);
        Assert.True(GoalSystem.FindGoal("TapItems_1").IsCompleted);
        Assert.True(UIMaster.GoalPopups.gameObject.activeSelf);
        EngineHost.Run(2.5f);
        Assert.True(UIMaster.GoalPopups.gameObject.activeSelf);
        EngineHost.Run(2f);
        Assert.False(UIMaster.GoalPopups.gameObject.activeSelf);

        Sync();
        GoalRecord[] saved = Server.Goals.activeChapters.Single().goals.ToArray();
        Assert.Equal(2, saved.Single(g => g.goalId == "PlaceOutdoor_1").currentAmount);
        Assert.Equal(5, saved.Single(g => g.goalId == "TapItems_1").currentAmount);
        Assert.Equal(0, saved.Single(g => g.goalId == "SpendCoins_1").currentAmount);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheLevelAfterAClaimedChapterOpensTheNextChapter()
    {
        World();
        SkipAndClaimChapter();
        UIMaster.RewardScreen.ClaimReward();
        EngineHost.Run(0.5f);
        Assert.Empty(GoalSystem.ActiveGoalChapters);

        // Chapter 2 needs level 1 (shown as 2): 50 XP more, then the level-up popup's close.
        GameMaster.PlayerProfileManager.AddXP(50, CurrencyManager.CurrencyModifyReasons.StorePurchase);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.PlayerLevelUp));
        UIMaster.PlayerLevelUp.CloseAndSyncGoals();
        EconomyScene.RunUntilIdle();

        GoalChapter chapter = GoalSystem.ActiveGoalChapters.Single();
        Assert.Equal(2, chapter.chapter);
        Assert.Equal(new[] { "BuildingCollect_1", "UnlockPlots_1", "GiggleTree_1" }, chapter.goals.Select(g => g.goalId));
        Assert.Equal(2, Server.Goals.activeChapters.Single().chapter);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.PlayerLevelUp));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>XP up to the next level, and the level-up popup closed, which brings the chapters it opens.</summary>
    static void LevelUp()
    {
        GameMaster.PlayerProfileManager.AddXP(PlayerProfileManager.RequiredXP - PlayerProfileManager.CurrentXP, CurrencyManager.CurrencyModifyReasons.StorePurchase);
        UIMaster.PlayerLevelUp.CloseAndSyncGoals();
        EconomyScene.RunUntilIdle();
        EngineHost.Run(2f);
    }

    [Fact]
    public void GoalsMetByTheWorldOrTheLevelAsTheirChapterStartsAreClaimedOnTheServer()
    {
        // The giggle tree raised to level 1 before chapter 2 opens.
        WorldScene.NewWorld();
        EconomyScene.Build();
        PanelManager.Instance.EnableScreen(PanelID.GiggleTree);
        UIMaster.GiggleTree.UpgradePressed();
        OutdoorMaster.instance.giggleTree.AttemptUpgradeSpeedUp();
        EngineHost.Run(2f);
        SkipAndClaimChapter();
        UIMaster.RewardScreen.ClaimReward();

        // Chapter 2: the first plot is unlocked and the tree is at level 1 as it starts.
        LevelUp();
        Assert.True(GoalSystem.FindGoal("UnlockPlots_1").IsCompleted);
        Assert.True(GoalSystem.FindGoal("GiggleTree_1").IsCompleted);
        SkipAndClaimChapter();
        UIMaster.RewardScreen.ClaimReward();
        Assert.Equal(2, Server.Goals.claimedChapters.Last().chapter);

        // Chapter 3 needs level 2, which is its level goal.
        LevelUp();
        Assert.True(GoalSystem.FindGoal("PlayerLevel_1").IsCompleted);
        SkipAndClaimChapter();

        Assert.Equal(new[] { 1, 2, 3 }, Server.Goals.claimedChapters.Select(c => c.chapter));
        Assert.Empty(GoalSystem.ActiveGoalChapters);
        Assert.Equal(3, GoalSystem.ClaimedGoalChapters.Count);
        Assert.Equal(CurrencyManager.GetItemCount(Currency.Gems), Server.VirtualCurrency["GE"]);
        Assert.Equal(CurrencyManager.GetItemCount(Currency.Coins), Server.VirtualCurrency["CO"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void GainingXPLevelsUpAndShowsWhatTheLevelUnlocks()
    {
        World();

        // Level 1 (shown as 2) takes 100 XP; the rest carries over.
        GameMaster.PlayerProfileManager.AddXP(120, CurrencyManager.CurrencyModifyReasons.StorePurchase);

        Assert.Equal(1, PlayerProfileManager.CurrentLevel);
        Assert.Equal(20, PlayerProfileManager.CurrentXP);
        Assert.Equal(250, PlayerProfileManager.RequiredXP);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.PlayerLevelUp));
        UI_ScrollPages unlocked = Get<UI_ScrollPages>(UIMaster.PlayerLevelUp, "scrollPage");
        Assert.Equal(new[] { "S1_Forest_Swing" }, unlocked.GetRootsOnPage<UI_ButtonBase>().Select(b => b.itemData.ItemId));

        UIMaster.PlayerLevelUp.CloseAndSyncGoals();
        EconomyScene.RunUntilIdle();
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.PlayerLevelUp));
        Assert.Equal(1, Server.Level.level);
        Assert.Equal(20, Server.Level.xp);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void XPCarriesOverSeveralLevelsAndStopsAtTheTop()
    {
        World();

        // 100 + 250 of 400 XP make two levels; the popup lists what both unlock.
        GameMaster.PlayerProfileManager.AddXP(400, CurrencyManager.CurrencyModifyReasons.StorePurchase);
        Assert.Equal(2, PlayerProfileManager.CurrentLevel);
        Assert.Equal(50, PlayerProfileManager.CurrentXP);
        UI_ScrollPages unlocked = Get<UI_ScrollPages>(UIMaster.PlayerLevelUp, "scrollPage");
        Assert.Equal(new[] { "S1_Forest_Shirt", "S1_Forest_Swing" }, unlocked.GetRootsOnPage<UI_ButtonBase>().Select(b => b.itemData.ItemId).OrderBy(id => id));

        // The track has five levels: XP past the last one raises no more.
        GameMaster.PlayerProfileManager.AddXP(10000, CurrencyManager.CurrencyModifyReasons.StorePurchase);
        Assert.Equal(5, PlayerProfileManager.CurrentLevel);
        Assert.True(PlayerProfileManager.IsMaxLevel);
        Assert.Equal(1f, PlayerProfileManager.XPRatio);
        Sync();
        Assert.Equal(5, Server.Level.level);
        Assert.Equal(PlayerProfileManager.CurrentXP, Server.Level.xp);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheLevelScreenShowsTheXPAndTheNextLevelsItems()
    {
        World();
        GameMaster.PlayerProfileManager.AddXP(30, CurrencyManager.CurrencyModifyReasons.StorePurchase);

        PanelManager.Instance.EnableScreen(PanelID.PlayerLevel);

        UI_PlayerLevel screen = PanelManager.Instance.panels[(int)PanelID.PlayerLevel].GetComponent<UI_PlayerLevel>();
        Assert.Equal("1", Get<TMPro.TMP_Text>(screen, "currentLevelText").text);
        Assert.Equal("2", Get<TMPro.TMP_Text>(screen, "nextLevelText").text);
        Assert.Equal("30/100", Get<TMPro.TMP_Text>(screen, "XPText").text);
        Transform items = Get<Transform>(screen, "availItemsParent");
        Assert.Equal(new[] { "S1_Forest_Swing" }, items.GetComponentsInChildren<UI_ButtonBase>().Select(b => b.itemData.ItemId));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Currency));

        // After a relaunch the top bar's level bar starts at the kept XP, and more XP fills on from there.
        Sync();
        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Resume();
        UnityEngine.UI.Image bar = Find(UIMaster.CurrencyBar, "LevelBar").GetComponent<UnityEngine.UI.Image>();
        Assert.Equal(0.3f, bar.fillAmount, 3);
        GameMaster.PlayerProfileManager.AddXP(1, CurrencyManager.CurrencyModifyReasons.StorePurchase);
        EngineHost.Step();
        Assert.InRange(bar.fillAmount, 0.3f, 0.31f);
        Assert.Equal(0, Debug.ErrorCount);
    }
}
