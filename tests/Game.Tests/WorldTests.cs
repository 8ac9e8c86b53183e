/*
 * Drives the game's world through xUnit facts: each test starts from WorldScene.NewWorld with the
 * item IDs it needs, then acts as a player would by dragging from the build menu, holding, tapping
 * and pressing popup buttons. Client state is checked on the placement managers, CurrencyManager
 * and the QueuedEvents list. Where a test also checks the server, it calls Sync() and reads the
 * same facts back from the Server player. The two restart tests end the run with EngineHost.Quit,
 * reset it and resume, so their later asserts can only pass on what was kept across the restart.
 * Every test ends by requiring that Debug.ErrorCount is still zero.
 */
using System.Linq;
using PlayFab.Server;
using UnityEngine;
using Xunit;
using Zoo;
using static Scene;

/// <summary>The world jobs: load, place, move/store/sell, tap, houses, rooms, plots and the tree, pets.</summary>
public class WorldTests : GameTest
{
    /// <summary>Ground points over cells of the first plot (Plot_01: the grid's columns 0-3, rows 0-5).</summary>
    static readonly Vector3 OnFirstPlot = WorldScene.Ground(3, 4), ElsewhereOnFirstPlot = WorldScene.Ground(1, 1);

    /// <summary>
    /// Places a tree, then restarts and resumes. It checks that exactly one placed item comes back
    /// on the same cell with none left to place, that the tree's upgrader keeps its InstanceID, and
    /// that the plots load as Plot_01 unlocked, Plot_02 available and Plot_03 locked.
    /// </summary>
    [Fact]
    public void LoadsTheSavedOutdoorWorld()
    {
        WorldScene.NewWorld("S1_Forest_Tree");
        PlacementItem placed = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Tree"), OnFirstPlot, UI_InvSelection.Tabs.Decor);
        Vector2Int cell = WorldScene.GridPos(placed);
        // Read before the quit, so the comparison after Boot.Resume shows whether the ID lasted
        // through the restart.
        string treeUpgrader = OutdoorMaster.instance.giggleTree.Upgrader.InstanceID;
        EngineHost.Quit();

        EngineHost.Reset();
        Boot.Resume();

        // Assert.Single also fails if the reload had produced a duplicate of the tree.
        PlacementItem loaded = Assert.Single(GameMaster.PlacementManager.AllPlacedItems);
        Assert.Equal("S1_Forest_Tree", loaded.InvItem.ItemInfo.ItemId);
        Assert.Equal(cell, WorldScene.GridPos(loaded));
        Assert.Equal(Landscape.GridStates.Occupied, WorldScene.CellUnder(loaded));
        Assert.Equal(0, loaded.InvItem.AmountUnplaced);
        Assert.Equal(treeUpgrader, OutdoorMaster.instance.giggleTree.Upgrader.InstanceID);
        Assert.Equal(PlacementItemLandscapePlot.PlotStates.Unlocked, WorldScene.Outdoor.GetPlotUnlockedStatus(Landscape.GridPlotIDs.Plot_01));
        Assert.Equal(PlacementItemLandscapePlot.PlotStates.Available, WorldScene.Outdoor.GetPlotUnlockedStatus(Landscape.GridPlotIDs.Plot_02));
        Assert.Equal(PlacementItemLandscapePlot.PlotStates.Locked, WorldScene.Outdoor.GetPlotUnlockedStatus(Landscape.GridPlotIDs.Plot_03));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Covers one drop from the build menu and all of its effects: the inventory count, the menu
    /// button, the grid cell, the queued events and the server's record.
    /// </summary>
    [Fact]
    public void PlacesAnItemFromTheBuildMenu()
    {
        WorldScene.NewWorld("S1_Forest_Tree");
        InventoryItem tree = WorldScene.Owned("S1_Forest_Tree");

        PlacementItemLandscape placed = (PlacementItemLandscape)WorldScene.DragFromBuildMenu(tree, OnFirstPlot, UI_InvSelection.Tabs.Decor);

        Assert.Contains(placed, GameMaster.PlacementManager.AllPlacedItems);
        Assert.Equal(0, tree.AmountUnplaced);
        // With none left to place, its button leaves the build menu.
        Assert.DoesNotContain(UIMaster.InvSelection.GetComponentsInChildren<UI_DraggableButton>(), b => b.invItem == tree);
        Assert.Equal(Landscape.GridStates.Occupied, WorldScene.CellUnder(placed));
        // Achievement and goal progress events are filtered out, so the comparison sees only the
        // placement events. These must be exactly PlaceItem followed by MoveItem, in that order.
        Assert.Equal(new[] { PlayFabEventTypes.PlaceItem, PlayFabEventTypes.MoveItem }, QueuedEvents.Select(e => e.eventType).Where(t => t != PlayFabEventTypes.ProgressAchievement && t != PlayFabEventTypes.ProgressGoal));
        Sync();
        ServerPlayer server = Server;
        // The server keys outdoor items by the WorldInstanceID as a string. Field "b" holds the
        // inventory InstanceId, and "d" holds the grid cell in the string form that HatchiConvert
        // parses back.
        var saved = server.Outdoor.allItems[placed.WorldInstanceID.ToString()];
        Assert.Equal(tree.InstanceId, saved["b"]);
        Assert.Equal(WorldScene.GridPos(placed), HatchiConvert.StringToVector2Int(saved["d"]));
        // PlacedCounts holds 1 for this inventory entry after a single placement.
        Assert.Equal(1, server.PlacedCounts[tree.InstanceId]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Moves a placed tree to another cell of the same plot. The old cell must be freed and the new
    /// one occupied, a MoveItem must be queued, and the server's "d" must follow.
    /// </summary>
    [Fact]
    public void MovesAPlacedItem()
    {
        WorldScene.NewWorld("S1_Forest_Tree");
        PlacementItem tree = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Tree"), OnFirstPlot, UI_InvSelection.Tabs.Decor);
        UIMaster.InvSelection.HideInventory();
        // Syncing before the move means the later server check can only pass if the move itself
        // reached the server, not just the placement.
        Sync();
        Vector2Int from = WorldScene.GridPos(tree);

        WorldScene.HoldAndDrag(tree, ElsewhereOnFirstPlot);

        Vector2Int to = WorldScene.GridPos(tree);
        Assert.NotEqual(from, to);
        // The old cell is read straight from the island by its coordinates, because CellUnder only
        // looks at where the tree now stands.
        Assert.Equal(Landscape.GridStates.Free, WorldScene.Island.GetGridState(from.x, from.y));
        Assert.Equal(Landscape.GridStates.Occupied, WorldScene.CellUnder(tree));
        Assert.Contains(QueuedEvents, e => e.eventType == PlayFabEventTypes.MoveItem);
        Sync();
        Assert.Equal(to, HatchiConvert.StringToVector2Int(Server.Outdoor.allItems[tree.WorldInstanceID.ToString()]["d"]));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Holds the tree, touches the build menu's screen point and releases. The tree must be
    /// destroyed, counted as unplaced again and removed from the server.
    /// </summary>
    [Fact]
    public void StoresAPlacedItemBackInTheBuildMenu()
    {
        WorldScene.NewWorld("S1_Forest_Tree");
        InventoryItem owned = WorldScene.Owned("S1_Forest_Tree");
        PlacementItem tree = WorldScene.DragFromBuildMenu(owned, OnFirstPlot, UI_InvSelection.Tabs.Decor);
        Sync();

        WorldScene.Hold(tree);
        WorldScene.Touch(WorldScene.BuildMenuScreenPoint);
        WorldScene.Release();

        // The test compares with == rather than Assert.Null, so the check goes through the type's
        // own equality operator and not a plain reference test.
        Assert.True(tree == null);
        Assert.Empty(GameMaster.PlacementManager.AllPlacedItems);
        Assert.Equal(1, owned.AmountUnplaced);
        Assert.Contains(QueuedEvents, e => e.eventType == PlayFabEventTypes.RemoveItem);
        Sync();
        Assert.Empty(Server.Outdoor.allItems);
        // The server drops the PlacedCounts key entirely rather than keeping a count of zero.
        Assert.False(Server.PlacedCounts.ContainsKey(owned.InstanceId));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Drops a held tree on the trash. After the sell popup is confirmed, the item is gone from the
    /// inventory and the world on both sides, and both coin balances have risen by the same amount.
    /// </summary>
    [Fact]
    public void SellsAPlacedItemInTheTrash()
    {
        WorldScene.NewWorld("S1_Forest_Tree");
        InventoryItem owned = WorldScene.Owned("S1_Forest_Tree");
        PlacementItem tree = WorldScene.DragFromBuildMenu(owned, OnFirstPlot, UI_InvSelection.Tabs.Decor);
        Sync();
        int coins = CurrencyManager.GetItemCount(Currency.Coins);

        WorldScene.Hold(tree);
        WorldScene.Touch(WorldScene.TrashScreenPoint);
        WorldScene.Release();
        Assert.IsType<PopupSellItem>(ShownPopup());
        // The popup promises three quarters of the price of 50, and the server pays that.
        Assert.EndsWith(" 37 Coins", Text(Get<UILocLabelBase>(ShownPopup(), "messageText")));
        TapPopup();
        EngineHost.Run(0.5f);

        Assert.Empty(GameMaster.PlacementManager.AllPlacedItems);
        Assert.Null(WorldScene.Owned("S1_Forest_Tree"));
        Assert.Equal(coins + 37, CurrencyManager.GetItemCount(Currency.Coins));
        Sync();
        Assert.DoesNotContain(Server.Inventory, i => i.ItemId == "S1_Forest_Tree");
        // "CO" is the server's key for the balance that the client counts as Currency.Coins.
        Assert.Equal(coins + 37, Server.VirtualCurrency["CO"]);
        Assert.Empty(Server.Outdoor.allItems);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// One long flow: construction paid in coins, a gems skip, a pet moving in, a trip inside and
    /// back out, and finally storing the house.
    /// </summary>
    [Fact]
    public void BuildsAHousePutsAPetInItAndGoesInside()
    {
        WorldScene.NewWorld("S1_Forest_House", "S1_Draggle");
        int coins = CurrencyManager.GetItemCount(Currency.Coins);

        // Placing a house starts its construction, paid in coins; the gems skip finishes it.
        PlacementItemLandscapeHouse house = (PlacementItemLandscapeHouse)WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_House"), WorldScene.Ground(2, 2), UI_InvSelection.Tabs.Buildings);
        UIMaster.InvSelection.HideInventory();
        Assert.True(house.IsConstructing);
        // The 100 coins leave the balance as soon as the house is placed, before any popup is
        // touched.
        Assert.Equal(coins - 100, CurrencyManager.GetItemCount(Currency.Coins));
        WorldScene.Tap(house.transform.position + Vector3.up * 0.5f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.BuildingMenuPopup));
        // The skip shows a confirmation popup. TapPopup accepts it, and the half second run comes
        // before level 1 and the end of construction are checked.
        UIMaster.ItemPopupMenu.SkipPressed();
        TapPopup();
        EngineHost.Run(0.5f);
        Assert.Equal(1, house.Upgrader.CurrentLevel);
        Assert.False(house.IsConstructing);

        // The pet dragged from the build menu onto the house moves in.
        InventoryItem pet = WorldScene.Owned("S1_Draggle");
        WorldScene.DragFromBuildMenu(pet, house.transform.position + Vector3.up * 0.5f, UI_InvSelection.Tabs.Hatchimals);
        Assert.Equal(pet, house.MyHatchimal.InvItem);
        Assert.Contains(QueuedEvents, e => e.eventType == PlayFabEventTypes.HatchimalPlacedInHouse);
        Sync();
        ServerPlayer server = Server;
        Assert.Equal(pet.InstanceId, server.Outdoor.allItems[house.WorldInstanceID.ToString()]["hatchiId"]);
        Assert.Equal(1, server.Upgrades[house.Upgrader.InstanceID].CurrentLevel);
        // The server still has coins less 100, so the gems skip took no coins.
        Assert.Equal(coins - 100, server.VirtualCurrency["CO"]);

        // In through the house's popup, and out again through the main menu.
        int houseId = house.WorldInstanceID;
        UIMaster.InvSelection.HideInventory();
        WorldScene.Tap(house.transform.position + Vector3.up * 0.5f);
        UIMaster.ItemPopupMenu.GoInsidePressed();
        // RunToMainMenu carries the scene change through. The interior must then hold this house's
        // instance id and its assigned pet.
        Boot.RunToMainMenu();
        Assert.Equal(SceneHandlingManager.Scenes.Interior, SceneHandlingManager.CurrentScene);
        Assert.Equal(houseId, PlacementManagerIndoor.HouseData.houseInstanceId);
        Assert.Equal(pet, GameMaster.PlacementManagerIndoor.AssignedHatchimal.InvItem);
        UIMaster.MainMenu.LoadOutdoorScene();
        Boot.RunToMainMenu();
        Assert.Equal(SceneHandlingManager.Scenes.Outdoor, SceneHandlingManager.CurrentScene);
        // The house is fetched again by houseId, captured before going inside, because the test
        // now checks the object registered in the outdoor scene it has returned to.
        house = (PlacementItemLandscapeHouse)GameMaster.PlacementManager.GetRegisteredItem(houseId);
        Assert.Equal(pet, house.MyHatchimal.InvItem);

        // The house stored back in the build menu (confirmed) takes its pet back to the inventory too.
        WorldScene.Hold(house);
        WorldScene.Touch(WorldScene.BuildMenuScreenPoint);
        WorldScene.Release();
        TapPopup();
        Assert.Empty(GameMaster.PlacementManager.AllPlacedItems);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// A tap that falls on the UI must not select the tree, while a plain tap must select it and
    /// fill the Explorer achievement on both the client and the server.
    /// </summary>
    [Fact]
    public void TapsAPlacedItem()
    {
        WorldScene.NewWorld("S1_Forest_Tree");
        PlacementItem tree = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Tree"), OnFirstPlot, UI_InvSelection.Tabs.Decor);
        UIMaster.InvSelection.HideInventory();
        Sync();

        // A tap on the main menu over the tree stays with the UI.
        UnityEngine.UI.GraphicRaycaster.UnderPointer = UIMaster.MainMenu.gameObject;
        WorldScene.Tap(tree.transform.position + Vector3.up * 0.5f);
        UnityEngine.UI.GraphicRaycaster.UnderPointer = null;
        Assert.Null(GameMaster.PlacementManager.SelectedPlacementItem);

        WorldScene.Tap(tree.transform.position + Vector3.up * 0.5f);

        Assert.Equal(tree, GameMaster.PlacementManager.SelectedPlacementItem);
        Assert.Equal(1f, GameMaster.AchievementManager.GetAchievement(AchievementTypes.Explorer).Progress);
        Sync();
        // The server keys achievements by the enum's integer value written as a string.
        Assert.Equal(1f, Server.Achievements[((int)AchievementTypes.Explorer).ToString()].progress);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Inside a built house, each tap on a placed lamp flips the room's lightsEnabled flag, first
    /// off and then back on.
    /// </summary>
    [Fact]
    public void TappingALampSwitchesTheRoomsLights()
    {
        WorldScene.NewWorld("S1_Forest_House", "S1_Forest_Lamp");
        PlacementItemLandscapeHouse house = WorldScene.BuildHouse(WorldScene.Owned("S1_Forest_House"), WorldScene.Ground(2, 2));
        WorldScene.GoInside(house);
        PlacementItem lamp = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Lamp"), WorldScene.InRoom(-2f, 0f), UI_InvSelection.Tabs.Furniture);
        UIMaster.InvSelection.HideInventory();
        // The lights are expected on once the room has run for a second and a half after the
        // lamp's drop.
        EngineHost.Run(1.5f);
        PlacementManagerIndoor room = GameMaster.PlacementManagerIndoor;
        Assert.True(Get<bool>(room, "lightsEnabled"));

        WorldScene.Tap(lamp.transform.position + Vector3.up * 0.5f);
        Assert.False(Get<bool>(room, "lightsEnabled"));
        // A second of engine time passes between the two taps.
        EngineHost.Run(1f);
        WorldScene.Tap(lamp.transform.position + Vector3.up * 0.5f);
        Assert.True(Get<bool>(room, "lightsEnabled"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Tapping a pet that lives in a house selects it and opens the popup. Its Customise button
    /// leads to the dressing room, and Apply leaves it again.
    /// </summary>
    [Fact]
    public void TappingAPetOpensItsPopup()
    {
        WorldScene.NewWorld("S1_Forest_House", "S1_Draggle");
        PlacementItemLandscapeHouse house = WorldScene.BuildHouse(WorldScene.Owned("S1_Forest_House"), WorldScene.Ground(2, 2));
        WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Draggle"), house.transform.position + Vector3.up * 0.5f, UI_InvSelection.Tabs.Hatchimals);
        UIMaster.InvSelection.HideInventory();
        PlacementItemLandscapeHatchimal pet = house.MyHatchimal;

        WorldScene.Tap(pet.transform.position + Vector3.up * 0.5f);

        Assert.Equal(pet, GameMaster.PlacementManager.SelectedPlacementItem);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.BuildingMenuPopup));

        // Its Customise opens the dressing room, and leaving it brings the island's music back.
        Find(UIMaster.ItemPopupMenu, "customizeHatchimalButton").GetComponent<SuperButton>().onClick.Invoke();
        EngineHost.Run(0.5f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Customise));
        UIMaster.CustomiseScreen.Apply();
        // The music state is a private static field, so it is read by reflection with a null
        // target. After Apply it must be back to Outdoor.
        Assert.Equal(BGMusicManager.Music.Outdoor, typeof(BGMusicManager).GetField("music", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Confirming the house's level-up popup without enough coins must show the no-money
    /// description and leave the upgrader idle.
    /// </summary>
    [Fact]
    public void AHouseUpgradeWithTooFewCoinsSaysSo()
    {
        WorldScene.NewWorld("S1_Forest_House");
        PlacementItemLandscapeHouse house = WorldScene.BuildHouse(WorldScene.Owned("S1_Forest_House"), WorldScene.Ground(2, 2));
        WorldScene.Tap(house.transform.position + Vector3.up * 0.5f);

        // 400 coins left, short of the second level's 500.
        UIMaster.ItemPopupMenu.UpgradePressed();
        TapPopup(Popup.PopupIDs.HouseLevelUp);

        Assert.Equal(LocIDs.Popup_NoMoney_Description, PopupMessage());
        Assert.False(house.Upgrader.IsUpgrading);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Tapping empty ground while a house's popup is open must clear the selection and close the
    /// popup.
    /// </summary>
    [Fact]
    public void TappingTheGroundClosesTheHousePopup()
    {
        WorldScene.NewWorld("S1_Forest_House");
        PlacementItem house = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_House"), OnFirstPlot, UI_InvSelection.Tabs.Buildings);
        UIMaster.InvSelection.HideInventory();
        WorldScene.Tap(house.transform.position + Vector3.up * 0.5f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.BuildingMenuPopup));

        // The point lies 8 units along z from the first plot's centre, away from the house dropped
        // at Ground(3, 4).
        WorldScene.Tap(WorldScene.FirstPlotCentre + new Vector3(0f, 0f, 8f));
        EngineHost.Run(0.5f);

        Assert.Null(GameMaster.PlacementManager.SelectedPlacementItem);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.BuildingMenuPopup));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Unlocks Plot_02 with gems, then upgrades the tree in coins and finishes it with a speed-up.
    /// The tree's level 1 makes Plot_03 available, and the server must agree on both upgrades and
    /// both balances.
    /// </summary>
    [Fact]
    public void UnlocksAPlotAndUpgradesTheGiggleTree()
    {
        WorldScene.NewWorld();
        PlacementItemLandscapePlot plot = WorldScene.Outdoor.GetPlotLocator(Landscape.GridPlotIDs.Plot_02);
        int gems = CurrencyManager.GetItemCount(Currency.Gems);

        // The next plot, paid in gems on its popup, is unlocked at once.
        plot.ShowUnlockPopup();
        Assert.Equal(LocIDs.UnlockPlot_Message, PopupMessage());
        // The named "gemsButton" chooses gem payment, so 10 gems go and the plot is unlocked
        // straight away. Plot_03 stays locked here because it only becomes Available after the
        // tree reaches level 1, as checked below.
        TapPopup(Popup.PopupIDs.UnlockPlot, "gemsButton");
        Assert.Equal(PlacementItemLandscapePlot.PlotStates.Unlocked, WorldScene.Outdoor.GetPlotUnlockedStatus(Landscape.GridPlotIDs.Plot_02));
        Assert.Equal(gems - 10, CurrencyManager.GetItemCount(Currency.Gems));
        Assert.Equal(PlacementItemLandscapePlot.PlotStates.Locked, WorldScene.Outdoor.GetPlotUnlockedStatus(Landscape.GridPlotIDs.Plot_03));

        // The tree's upgrade, started in coins on its screen and finished with the gems skip,
        // raises the plot limit.
        int coins = CurrencyManager.GetItemCount(Currency.Coins);
        PanelManager.Instance.EnableScreen(PanelID.GiggleTree);
        UIMaster.GiggleTree.UpgradePressed();
        LandscapeGiggleTree tree = OutdoorMaster.instance.giggleTree;
        Assert.True(tree.Upgrader.IsUpgrading);
        // The tree's upgrade takes 250 coins as soon as it is pressed, before the speed-up
        // finishes it.
        Assert.Equal(coins - 250, CurrencyManager.GetItemCount(Currency.Coins));
        tree.AttemptUpgradeSpeedUp();
        EngineHost.Run(0.5f);
        Assert.Equal(1, tree.Level);
        Assert.Equal(PlacementItemLandscapePlot.PlotStates.Available, WorldScene.Outdoor.GetPlotUnlockedStatus(Landscape.GridPlotIDs.Plot_03));

        Sync();
        ServerPlayer server = Server;
        Assert.Equal(1, server.Upgrades[plot.Upgrader.InstanceID].CurrentLevel);
        Assert.Equal(1, server.Upgrades[tree.Upgrader.InstanceID].CurrentLevel);
        Assert.Equal(coins - 250, server.VirtualCurrency["CO"]);
        // The gems are compared as whole balances, so the server must have taken the same 10 gems
        // the client did.
        Assert.Equal(CurrencyManager.GetItemCount(Currency.Gems), server.VirtualCurrency["GE"]);
        // The "Plots" custom data is a string that must contain the unlocked plot's upgrader id.
        Assert.Contains(plot.Upgrader.InstanceID, server.Outdoor.customData["Plots"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// A visitor pet must wander and, within the limit, sit in the swing placed at Ground(2, 2).
    /// </summary>
    [Fact]
    public void PetsRoamAndUseTheSwing()
    {
        // Seeding the random generator with 1 makes the visitor's random choices repeat on every
        // run, so the time limit below holds the same way each time.
        Random.InitState(1);
        WorldScene.NewWorld("S1_Forest_Swing");
        VisitorHatchimalOutdoor visitor = Assert.Single(Object.FindObjectsOfType<VisitorHatchimalOutdoor>());
        CharacterRoam roamer = visitor.GetComponent<CharacterRoam>();
        Vector3 start = roamer.transform.position;
        WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Swing"), WorldScene.Ground(2, 2), UI_InvSelection.Tabs.Decor);
        UIMaster.InvSelection.HideInventory();

        // RunUntil returns false if the limit of 90 runs out before the visitor is in the swing,
        // and the assert then fails with the message.
        Assert.True(EngineHost.RunUntil(() => roamer.IsInInteractionObject(), 90f), "the visitor never used the swing");
        // A PreInteractionPosition different from the start shows that the visitor walked before
        // it used the swing.
        Assert.NotEqual(start, roamer.PreInteractionPosition);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void APetsPlayOnTheSwingEarnsCoins()
    {
        Random.InitState(1);
        WorldScene.NewWorld("S1_Forest_Swing");
        WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Swing"), WorldScene.Ground(2, 2), UI_InvSelection.Tabs.Decor);
        UIMaster.InvSelection.HideInventory();
        int coins = CurrencyManager.GetItemCount(Currency.Coins);

        // A play on the swing pays its coins (2, as a large decoration's), which fly to the balance.
        Assert.True(EngineHost.RunUntil(() => CurrencyManager.GetItemCount(Currency.Coins) >= coins + 2, 90f), "the swing earned nothing");
        Sync();
        Assert.Equal(coins + 2, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(coins + 2, Server.VirtualCurrency["CO"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Places a swing, quits, and moves the saved world two hours into the past. On resume, the
    /// visitors popup must report the plays made while away, and the swing must hold their coins.
    /// </summary>
    [Fact]
    public void TimeAwayIsSpentOnTheSwing()
    {
        WorldScene.NewWorld("S1_Forest_Swing");
        WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Swing"), WorldScene.Ground(2, 2), UI_InvSelection.Tabs.Decor);
        string worldId = WorldId;
        EngineHost.Quit();
        // The time is moved while the engine is down, between Quit and Reset, so the resumed boot
        // reads the shifted save.
        WorldScene.SetTimeAway(worldId, System.TimeSpan.FromHours(2));

        EngineHost.Reset();
        Boot.Resume();

        Popup shown = ShownPopup();
        Assert.Equal(Popup.PopupIDs.Visitors, shown.popupId);
        // The popup's first substitute reports 4 plays for the 2 hours. At 2 coins each, 4 × 2 = 8
        // coins must be waiting on the swing's generator.
        Assert.Equal("4", Get<UILocLabelBase>(shown, "messageText").substituteStrings[0]);
        // Each of those plays earned the swing its coins, for the next play to collect.
        Assert.Equal(4 * 2, Assert.Single(GameMaster.PlacementManager.AllPlacedItems).MoneyGenerator.ValueGenerated);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Papers the wall, adds a bed and lays the house's pet on it. It checks the camera, the wall
    /// material, the sleep pose and height, and the room's saved items.
    /// </summary>
    [Fact]
    public void DecoratesTheRoom()
    {
        WorldScene.NewWorld("S1_Forest_House", "S1_Draggle", "S1_Forest_Wallpaper", "S1_Forest_Bed");
        PlacementItemLandscapeHouse house = WorldScene.BuildHouse(WorldScene.Owned("S1_Forest_House"), WorldScene.Ground(2, 2));
        WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Draggle"), house.transform.position + Vector3.up * 0.5f, UI_InvSelection.Tabs.Hatchimals);
        WorldScene.GoInside(house);
        PlacementManagerIndoor room = GameMaster.PlacementManagerIndoor;

        // The build menu's edit view; the drops' shakes leave it where it is.
        UIMaster.InvSelection.OpenOnTab(UI_InvSelection.Tabs.WallPaper);
        EngineHost.Run(1f);
        // After a second on the WallPaper tab, this camera position is the baseline that must be
        // unchanged after the bed's drop.
        Vector3 view = GameMaster.PinchZoom.ChildCamera.transform.position;

        // The wallpaper dragged into the room papers the wall.
        PlacementItem paper = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Wallpaper"), new Vector3(0f, 0f, 1f), UI_InvSelection.Tabs.WallPaper);
        Assert.Equal(paper, room.GetAppliedPaper(PaperingTypes.Wall));
        // The wall mesh must take on the dropped paper's material, compared by material name.
        Assert.Equal(((PlacementItemIndoorPolyvinylChloride)paper).material.name, room.GetComponentInChildren<InteriorRoomArt>().meshWall.sharedMaterial.name);

        // A bed, and the house's pet put on it to sleep.
        PlacementItem bed = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Bed"), WorldScene.InRoom(-2f, 0f), UI_InvSelection.Tabs.Furniture);
        EngineHost.Run(1f);
        Assert.Equal(view, GameMaster.PinchZoom.ChildCamera.transform.position);
        UIMaster.InvSelection.HideInventory();
        EngineHost.Run(1.5f);
        PlacementItemIndoorHatchimal pet = room.AssignedHatchimal;
        // The pet is dragged to the bed's x and z, and it must end up asleep 0.55 above the bed,
        // checked to 2 decimal places.
        WorldScene.HoldAndDrag(pet, WorldScene.InRoom(bed.transform.position.x, bed.transform.position.z));
        EngineHost.Run(1.5f);
        Assert.True(pet.CharacterArt.CharAnim.GetBool(CharacterArt.animHashSleep));
        Assert.Equal(bed.transform.position.y + 0.55f, pet.transform.position.y, 2);

        Sync();
        var saved = Server.Rooms[house.WorldInstanceID.ToString()].allItems;
        // Room items are saved under the house's WorldInstanceID. Only the paper and the bed
        // appear as keys, so the pet is not among them. The keys are sorted as strings, which
        // means the expected order needs the paper's id to sort first.
        Assert.Equal(new[] { paper.WorldInstanceID.ToString(), bed.WorldInstanceID.ToString() }, saved.Keys.OrderBy(k => k));
        Assert.Equal(bed.transform.position, HatchiConvert.StringToVector3(saved[bed.WorldInstanceID.ToString()]["d"]));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// With three houses already placed, trying to pick up a fourth from the build menu must be
    /// refused with a popup that names the limit.
    /// </summary>
    [Fact]
    public void AHouseOverTheGiggleTreesLimitIsRefused()
    {
        WorldScene.NewWorld("S1_Forest_House", "S1_Forest_House", "S1_Forest_House", "S1_Forest_House");
        // The cells (1,1), (3,1) and (1,4) all lie inside Plot_01's columns 0-3 and rows 0-5.
        // WorldScene.Unplaced is asked again on each pass.
        foreach (Vector2Int cell in new[] { new Vector2Int(1, 1), new Vector2Int(3, 1), new Vector2Int(1, 4) })
            WorldScene.DragFromBuildMenu(WorldScene.Unplaced("S1_Forest_House"), WorldScene.Ground(cell.x, cell.y), UI_InvSelection.Tabs.Buildings);

        UI_DraggableButton fourth = UIMaster.InvSelection.GetComponentsInChildren<UI_DraggableButton>().First(b => b.invItem == WorldScene.Unplaced("S1_Forest_House"));
        // The pointer is pressed at the build menu's point and the button's OnPointerDown is
        // called with no event data. One engine step then runs before anything is checked.
        UnityEngine.Input.SetMouse(WorldScene.BuildMenuScreenPoint, true);
        fourth.OnPointerDown(null);
        EngineHost.Step();

        Assert.Null(GameMaster.PlacementManager.TouchedPlacementItem);
        Assert.Equal(3, GameMaster.PlacementManager.AllPlacedItems.Count);
        Assert.Equal(Popup.PopupIDs.Default, ShownPopup().popupId);
        // The popup's first substitute is "3", matching the three houses already placed.
        Assert.Equal("3", Get<UILocLabelBase>(ShownPopup(), "messageText").substituteStrings[0]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Three houses at 100 coins each bring the balance down to 200, so it started at 500, which
    /// also fits the 400 left after one house elsewhere. The tree's upgrade costs 250, so pressing
    /// it must show a YesNo popup, take no coins and queue no start event for the tree.
    /// </summary>
    [Fact]
    public void TheGiggleTreeUpgradeNeedsItsCoins()
    {
        WorldScene.NewWorld("S1_Forest_House", "S1_Forest_House", "S1_Forest_House");
        foreach (Vector2Int cell in new[] { new Vector2Int(1, 1), new Vector2Int(3, 1), new Vector2Int(1, 4) })
            WorldScene.DragFromBuildMenu(WorldScene.Unplaced("S1_Forest_House"), WorldScene.Ground(cell.x, cell.y), UI_InvSelection.Tabs.Buildings);
        Assert.Equal(200, CurrencyManager.GetItemCount(Currency.Coins));

        PanelManager.Instance.EnableScreen(PanelID.GiggleTree);
        UIMaster.GiggleTree.UpgradePressed();

        Assert.False(OutdoorMaster.instance.giggleTree.Upgrader.IsUpgrading);
        Assert.Equal(200, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(Popup.PopupIDs.YesNo, ShownPopup().popupId);
        Assert.DoesNotContain(QueuedEvents, e => e.eventType == PlayFabEventTypes.UpgradeBuildingStarted && e.data["instanceId"] == OutdoorMaster.instance.giggleTree.Upgrader.InstanceID);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Unlocks Plot_02 in coins, so it builds over time and shows a progress bar. A minigame and a
    /// return outdoors must leave exactly one bar, not two.
    /// </summary>
    [Fact]
    public void APlotBuildingInCoinsKeepsOneProgressBarAfterAMinigame()
    {
        WorldScene.NewWorld();
        WorldScene.Outdoor.GetPlotLocator(Landscape.GridPlotIDs.Plot_02).ShowUnlockPopup();
        // With no button named, TapPopup does not take the gem route used in the other plot test,
        // so the plot's unlock runs with a progress bar.
        TapPopup(Popup.PopupIDs.UnlockPlot);
        EngineHost.Run(0.5f);
        Assert.Single(UIMaster.UILandscapeInterface.GetComponentsInChildren<UILandscapeItemProgressBar>());

        // The bar leaves with the world and comes back once with it.
        MinigameScene.Load<MinigameDanceParty>(MinigameTypes.DanceParty);
        Assert.Empty(UIMaster.UILandscapeInterface.GetComponentsInChildren<UILandscapeItemProgressBar>());
        UIMaster.MainMenu.LoadOutdoorScene();
        Boot.RunToMainMenu();
        Assert.Single(UIMaster.UILandscapeInterface.GetComponentsInChildren<UILandscapeItemProgressBar>());
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Asking to unlock Plot_03 while the tree is still at level 0 must show the default popup with
    /// "2" as the limit. It must start no upgrade and take no coins.
    /// </summary>
    [Fact]
    public void APlotPastTheGiggleTreesLimitStaysLocked()
    {
        WorldScene.NewWorld();
        PlacementItemLandscapePlot plot = WorldScene.Outdoor.GetPlotLocator(Landscape.GridPlotIDs.Plot_03);
        int coins = CurrencyManager.GetItemCount(Currency.Coins);

        // The plot is selected and its popup's unlock pressed, rather than calling ShowUnlockPopup
        // as the other plot tests do.
        GameMaster.PlacementManager.SelectItem(plot);
        UIMaster.ItemPopupMenu.UnlockPressed();

        Assert.Equal(Popup.PopupIDs.Default, ShownPopup().popupId);
        Assert.Equal("2", Get<UILocLabelBase>(ShownPopup(), "messageText").substituteStrings[0]);
        Assert.False(plot.Upgrader.IsUpgrading);
        Assert.Equal(PlacementItemLandscapePlot.PlotStates.Locked, WorldScene.Outdoor.GetPlotUnlockedStatus(Landscape.GridPlotIDs.Plot_03));
        Assert.Equal(coins, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Dragging the second tree onto the first tree's cell must send it back home. Both cells stay
    /// occupied and the server keeps the home cell.
    /// </summary>
    [Fact]
    public void ADropOnAnOccupiedCellPutsTheItemBack()
    {
        WorldScene.NewWorld("S1_Forest_Tree", "S1_Forest_Tree");
        PlacementItem first = WorldScene.DragFromBuildMenu(WorldScene.Unplaced("S1_Forest_Tree"), OnFirstPlot, UI_InvSelection.Tabs.Decor);
        PlacementItem second = WorldScene.DragFromBuildMenu(WorldScene.Unplaced("S1_Forest_Tree"), ElsewhereOnFirstPlot, UI_InvSelection.Tabs.Decor);
        UIMaster.InvSelection.HideInventory();
        Sync();
        // The home cell is read after Sync, so the server check at the end compares against what
        // was already saved.
        Vector2Int home = WorldScene.GridPos(second);

        WorldScene.HoldAndDrag(second, OnFirstPlot);

        Assert.Equal(home, WorldScene.GridPos(second));
        Assert.Equal(Landscape.GridStates.Occupied, WorldScene.CellUnder(second));
        Assert.Equal(Landscape.GridStates.Occupied, WorldScene.CellUnder(first));
        Sync();
        Assert.Equal(home, HatchiConvert.StringToVector2Int(Server.Outdoor.allItems[second.WorldInstanceID.ToString()]["d"]));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Dropping a pet on a house still under construction must be refused. The pet stays unplaced,
    /// and no move-in event is queued.
    /// </summary>
    [Fact]
    public void APetCannotMoveIntoAHouseBeingBuilt()
    {
        WorldScene.NewWorld("S1_Forest_House", "S1_Draggle");
        PlacementItemLandscapeHouse house = (PlacementItemLandscapeHouse)WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_House"), WorldScene.Ground(2, 2), UI_InvSelection.Tabs.Buildings);
        InventoryItem pet = WorldScene.Owned("S1_Draggle");

        WorldScene.DragFromBuildMenu(pet, house.transform.position + Vector3.up * 0.5f, UI_InvSelection.Tabs.Hatchimals);

        Assert.True(house.IsConstructing);
        Assert.Null(house.MyHatchimal);
        Assert.Equal(1, pet.AmountUnplaced);
        Assert.DoesNotContain(GameMaster.PlacementManager.AllPlacedItems, i => i.InvItem == pet);
        Assert.DoesNotContain(QueuedEvents, e => e.eventType == PlayFabEventTypes.HatchimalPlacedInHouse);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>
    /// Furnishes a room, leaves for the outdoor scene and goes back in. The paper, bed and lamp
    /// must load with the same ids, positions and wall material.
    /// </summary>
    [Fact]
    public void ARoomIsLoadedWithItsFurnitureAndPaper()
    {
        WorldScene.NewWorld("S1_Forest_House", "S1_Forest_Wallpaper", "S1_Forest_Bed", "S1_Forest_Lamp");
        PlacementItemLandscapeHouse house = WorldScene.BuildHouse(WorldScene.Owned("S1_Forest_House"), WorldScene.Ground(2, 2));
        WorldScene.GoInside(house);
        PlacementItem paper = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Wallpaper"), new Vector3(0f, 0f, 1f), UI_InvSelection.Tabs.WallPaper);
        PlacementItem bed = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Bed"), WorldScene.InRoom(-2f, 0f), UI_InvSelection.Tabs.Furniture);
        EngineHost.Run(1.5f);
        // A lamp let go over the bed stands on it.
        PlacementItem lamp = WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_Lamp"), WorldScene.InRoom(-2f, 0f), UI_InvSelection.Tabs.Furniture);
        EngineHost.Run(1.5f);
        Vector3 bedAt = bed.transform.position, lampAt = lamp.transform.position;
        Assert.Equal(bedAt.y + 0.55f, lampAt.y, 2);
        // Only ids and positions are kept across the trip outdoors, since the items are looked up
        // again by id once the room is reloaded.
        int paperId = paper.WorldInstanceID, bedId = bed.WorldInstanceID, lampId = lamp.WorldInstanceID, houseId = house.WorldInstanceID;
        UIMaster.MainMenu.LoadOutdoorScene();
        Boot.RunToMainMenu();

        WorldScene.GoInside((PlacementItemLandscapeHouse)GameMaster.PlacementManager.GetRegisteredItem(houseId));

        PlacementManagerIndoor room = GameMaster.PlacementManagerIndoor;
        Assert.Equal(paperId, room.GetAppliedPaper(PaperingTypes.Wall).WorldInstanceID);
        Assert.Equal(room.GetAppliedPaper(PaperingTypes.Wall).material.name, room.GetComponentInChildren<InteriorRoomArt>().meshWall.sharedMaterial.name);
        Assert.Equal(bedAt, room.GetRegisteredItem(bedId).transform.position);
        Assert.Equal(lampAt, room.GetRegisteredItem(lampId).transform.position);
        // Exactly three items must load: the paper, the bed and the lamp.
        Assert.Equal(3, room.AllPlacedItems.Count);
        Assert.Equal(0, Debug.ErrorCount);
    }
}
