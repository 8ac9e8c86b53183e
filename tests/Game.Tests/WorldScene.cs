using System;
using System.IO;
using System.Linq;
using PlayFab.Server;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Scene;

/// <summary>
/// The world tests' steps on the start's Outdoor and Interior scenes (start/WorldScenes.cs): a new
/// world with the tutorial finished, the player's drags, holds and taps, and what the tests read.
/// </summary>
public static class WorldScene
{
    // ---- the steps of the tests ----

    /// <summary>
    /// A new world loaded outdoors, with the tutorial finished (as the debug menu's skip does) and
    /// these catalog items owned.
    /// </summary>
    public static void NewWorld(params string[] _itemIds)
    {
        Boot.NewWorld();
        GameMaster.FTUEManager.CompleteAllChapters(true);
        Give(_itemIds);
        LookAt(FirstPlotCentre);
    }

    /// <summary>The middle of the first plot, the one a new world has unlocked.</summary>
    public static readonly Vector3 FirstPlotCentre = new Vector3(-6f, 0f, -5f);

    /// <summary>The camera moved over this point, as the game's own focusing does.</summary>
    public static void LookAt(Vector3 _world)
    {
        GameMaster.PinchZoom.StartSnappingTo(_world);
        Assert.True(EngineHost.RunUntil(() => !GameMaster.PinchZoom.IsSnapping(), 5f), "the camera did not get there");
    }

    /// <summary>
    /// Time away, before the next launch: the world's outdoor last recorded time in the server's
    /// file moved back by _away (the stand-in reads its file again at launch).
    /// </summary>
    public static void SetTimeAway(string _worldId, TimeSpan _away)
    {
        JObject file = JObject.Parse(File.ReadAllText(PlayFabServerStandIn.FilePath));
        JToken player = file["Players"].First(p => (string)p["WorldId"] == _worldId);
        long then = (long)(DateTime.UtcNow - _away - PlayFabManager.EpochTime).TotalMilliseconds;
        player["Outdoor"]["customData"]["LastRecordedTime"] = then.ToString();
        File.WriteAllText(PlayFabServerStandIn.FilePath, file.ToString());
    }

    /// <summary>An owned one of these catalog items that is not placed yet.</summary>
    public static InventoryItem Unplaced(string _itemId) =>
        GameMaster.InventoryManager.FilterItems(new InventoryFilter()).First(i => i.ItemInfo.ItemId == _itemId && i.AmountUnplaced > 0);

    public static InventoryItem Owned(string _itemId) => GameMaster.InventoryManager.GetItemInstanceFromCatalog(_itemId);

    /// <summary>
    /// Opens the build menu on the item's tab, puts a finger on the item's button, drags it to the
    /// ground point and lets go there.
    /// </summary>
    public static PlacementItem DragFromBuildMenu(InventoryItem _item, Vector3 _ground, UI_InvSelection.Tabs _tab)
    {
        if (UIMaster.InvSelection.IsInventoryOn)
            UIMaster.InvSelection.SelectTab((int)_tab);
        else
            UIMaster.InvSelection.OpenOnTab(_tab);
        EngineHost.Step();
        UI_DraggableButton button = UIMaster.InvSelection.GetComponentsInChildren<UI_DraggableButton>().First(b => b.invItem == _item);
        // The press reaches the button (the event system) before the world's scripts see it.
        UnityEngine.Input.SetMouse(BuildMenuScreenPoint, true);
        button.OnPointerDown(null);
        PlacementItem item = GameMaster.PlacementManager.TouchedPlacementItem;
        EngineHost.Step();
        DragTo(_ground);
        return item;
    }

    /// <summary>
    /// A house from the build menu put down on the ground point, its construction skipped with
    /// gems through its popup, and the build menu closed.
    /// </summary>
    public static PlacementItemLandscapeHouse BuildHouse(InventoryItem _house, Vector3 _ground)
    {
        PlacementItemLandscapeHouse house = (PlacementItemLandscapeHouse)DragFromBuildMenu(_house, _ground, UI_InvSelection.Tabs.Buildings);
        UIMaster.InvSelection.HideInventory();
        Tap(house.transform.position + Vector3.up * 0.5f);
        UIMaster.ItemPopupMenu.SkipPressed();
        TapPopup();
        EngineHost.Run(0.5f);
        Assert.Equal(1, house.Upgrader.CurrentLevel);
        return house;
    }

    /// <summary>In through the house's popup, to the room's main menu.</summary>
    public static void GoInside(PlacementItemLandscapeHouse _house)
    {
        if (UIMaster.InvSelection.IsInventoryOn)
            UIMaster.InvSelection.HideInventory();
        Tap(_house.transform.position + Vector3.up * 0.5f);
        UIMaster.ItemPopupMenu.GoInsidePressed();
        Boot.RunToMainMenu();
        Assert.Equal(SceneHandlingManager.Scenes.Interior, SceneHandlingManager.CurrentScene);
    }

    /// <summary>
    /// A finger held on a placed item until it lifts (0.3 s to leave the tap, then the hold before
    /// a pickup), dragged to the ground point and lifted there.
    /// </summary>
    public static void HoldAndDrag(PlacementItem _item, Vector3 _ground)
    {
        Hold(_item);
        DragTo(_ground);
    }

    /// <summary>A finger held on a placed item until the item is lifted.</summary>
    public static void Hold(PlacementItem _item)
    {
        Touch(ScreenPointOf(_item.transform.position + Vector3.up * 0.5f));
        Assert.True(EngineHost.RunUntil(() => _item.PlacementState == PlacementItem.States.Placing, 3f), "the item was not lifted");
    }

    /// <summary>A short tap on a point of the world.</summary>
    public static void Tap(Vector3 _world)
    {
        Touch(ScreenPointOf(_world));
        Release();
        EngineHost.Step();
    }

    /// <summary>The finger moved over a few frames to the ground point, then lifted.</summary>
    public static void DragTo(Vector3 _ground)
    {
        for (int i = 0; i < 3; i++)
            Touch(ScreenPointOf(_ground));
        Release();
    }

    /// <summary>
    /// A ground point of the island from which a dragged item snaps onto grid cell (x, y), for the
    /// cells left of and below the middle (the snap truncates towards zero).
    /// </summary>
    public static Vector3 Ground(int _x, int _y) => new Vector3(_x - 8.5f, 0f, _y - 7.5f);

    /// <summary>
    /// The point of a room's item plane (the top of its collider, 1.05 above the floor) over the
    /// floor point (x, z): an item carried there is let go over that point.
    /// </summary>
    public static Vector3 InRoom(float _x, float _z) => new Vector3(_x, 1.05f, _z);

    /// <summary>A point of the open build menu (the bottom quarter of the screen).</summary>
    public static Vector3 BuildMenuScreenPoint => new Vector3(Screen.width * 0.5f, 100f, 0f);

    /// <summary>Where the trash of the build menu is on the screen.</summary>
    public static Vector3 TrashScreenPoint => WorldScenes.TrashScreenPoint;

    // ---- what the tests read ----

    public static PlacementManagerLandscape Outdoor => GameMaster.PlacementManagerLandscape;

    public static Landscape Island => GameMaster.PlacementManagerLandscape.GetLandscape(0);

    /// <summary>The grid cell an outdoor item stands on.</summary>
    public static Vector2Int GridPos(PlacementItem _item) => Get<Vector2Int>(_item, "gridPos");

    /// <summary>The state of the island's cell under an outdoor item.</summary>
    public static Landscape.GridStates CellUnder(PlacementItem _item) => Island.GetGridState(GridPos(_item).x, GridPos(_item).y);

    /// <summary>The screen point whose ray from the world camera meets the ground at this point.</summary>
    public static Vector3 ScreenPointOf(Vector3 _world)
    {
        Vector3 p = GameMaster.PinchZoom.ChildCamera.WorldToScreenPoint(_world);
        return new Vector3(p.x, p.y, 0f);
    }

    /// <summary>A finger put down (or moved) at the screen point, then a frame.</summary>
    public static void Touch(Vector3 _screen)
    {
        UnityEngine.Input.SetMouse(_screen, true);
        EngineHost.Step();
    }

    /// <summary>The finger lifted where it is, then a frame.</summary>
    public static void Release()
    {
        UnityEngine.Input.SetMouse(UnityEngine.Input.mousePosition, false);
        EngineHost.Step();
    }
}
