using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab.Server;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Zoo;
using static BaseScene;
using static Scene;

/// <summary>
/// The Outdoor and Interior scenes, built in code as the scene files would hold them, and what the
/// world needs that the start's Base scene leaves out: the build menu's tabs, pages and trash, the
/// item popup, the landscape overlays, the giggle tree screen, the world's popups, and the prefabs
/// that the databases name. WorldScene.Register() before Boot.NewWorld()
/// makes SceneHandlingManager's loads of "Outdoor" and "Interior" build them; NewWorld() does both
/// and finishes the tutorial. The rest are the player's steps (drags, holds, taps) and what the
/// tests read.
/// </summary>
public static class WorldScene
{
    /// <summary>Layers of the scenes: the landscape surface, the selectable items and the room.</summary>
    public const int LandscapeLayer = 9, SelectableLayer = 11;

    public static void Register()
    {
        EngineHost.RegisterScene("Outdoor", BuildOutdoor);
        EngineHost.RegisterScene("Interior", BuildInterior);
        EngineHost.RegisterPrefabs("GiggleTree", GiggleTreeArtPrefab);
    }

    // ---- the steps of the tests ----

    /// <summary>
    /// A new world loaded outdoors, with the tutorial finished (as the debug menu's skip does) and
    /// these catalog items owned.
    /// </summary>
    public static void NewWorld(params string[] _itemIds)
    {
        Register();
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
    /// Time away, before the next launch: the outdoor world's last recorded time in the server's
    /// file moved back by _away (the stand-in reads its file again at launch).
    /// </summary>
    public static void SetTimeAway(TimeSpan _away)
    {
        JObject file = JObject.Parse(File.ReadAllText(PlayFabServerStandIn.FilePath));
        JToken player = file["Players"].First(p => (string)p["WorldId"] == WorldId);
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

    /// <summary>A point of the open build menu (the bottom quarter of the screen).</summary>
    public static Vector3 BuildMenuScreenPoint => new Vector3(Screen.width * 0.5f, 100f, 0f);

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

    // ---- Outdoor ----

    static void BuildOutdoor()
    {
        AddWorldScreens();

        // Everything under one root: Set3DWorldVisibility hides the top ancestor of the manager.
        GameObject root = new GameObject("Outdoor");
        OutdoorMaster master = Add<OutdoorMaster>(root);

        // The camera rig: yaw on the root, tilt on the pivot, the zoom distance behind the pivot
        // (the zoom moves along +z of a turned-round arm), the camera looking down at the pivot.
        GameObject rig = Child("PinchZoom", root.transform);
        PinchZoom pinch = Add<PinchZoom>(rig);
        Transform tilt = Child("Tilt", rig.transform).transform;
        Transform arm = Child("Arm", tilt).transform;
        arm.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
        Transform zoom = Child("Zoom", arm).transform;
        Camera cam = Add<Camera>(Child("Camera", zoom));
        cam.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
        Set(pinch, "childCamera", cam);
        Set(pinch, "zoomTransform", zoom);
        Set(pinch, "rotateTransform", tilt);
        Set(pinch, "zoomPivotTiltCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        Set(pinch, "minZoomPivotTilt", 40f);
        Set(pinch, "maxZoomPivotTilt", 60f);
        master.pinchZoom = pinch;

        // The landscape: its surface collider is the buildable part of the grid.
        GameObject island = Child("Island_01", root.transform);
        island.layer = LandscapeLayer;
        Add<MeshCollider>(island);
        Landscape landscape = Add<Landscape>(island);
        landscape.landscapeId = Landscape.LandscapeIDs.Island_01;
        GameObject overlay = Child("Overlay", island.transform);
        Set(landscape, "overlayContainer", overlay);
        Set(landscape, "meshFilterBuildable", QuadFilter("Buildable", overlay.transform));
        Set(landscape, "meshFilterNonBuildable", QuadFilter("NonBuildable", overlay.transform));

        // The plots: one object a plot of the grid, in the middle of its cells, each with its
        // upgrader and overlay icons.
        List<string[]> rows = MeldaRia.CSV.PopulateFromCSV(Resources.Load<TextAsset>("Landscapes/Island_01"));
        List<OutdoorMaster.PlotObjects> plots = new List<OutdoorMaster.PlotObjects>();
        foreach (Landscape.GridPlotIDs id in Enum.GetValues(typeof(Landscape.GridPlotIDs)))
        {
            if (id == Landscape.GridPlotIDs.Invalid)
                continue;
            GameObject go = Child(id.ToString(), root.transform);
            go.transform.localScale = new Vector3(2f, 0.2f, 2f);
            List<Vector3> cells = new List<Vector3>();
            for (int y = 0; y < rows.Count; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    if (rows[y][x] == id.ToString())
                        cells.Add(new Vector3(x - 7.5f, 0f, y - 7.5f));
            go.transform.position = cells.Aggregate(Vector3.zero, (a, b) => a + b) / cells.Count;
            go.layer = SelectableLayer;
            Add<BoxCollider>(go);
            Set(Add<ItemUpgrade>(go), "upgradeType", UpgradeTypes.Plot01 + (int)id);
            Add<UILandscapeSubscriber>(go);
            PlacementItemLandscapePlot plot = Add<PlacementItemLandscapePlot>(go);
            Set(plot, "plotId", id);
            Set(plot, "uiRoot", go.transform);
            plots.Add(new OutdoorMaster.PlotObjects { plotId = id, plot = plot });
        }
        Set(master, "plotObjects", plots.ToArray());

        // The giggle tree, in the middle of the island.
        GameObject treeGo = Child("GiggleTree", root.transform);
        treeGo.layer = SelectableLayer;
        Add<BoxCollider>(treeGo);
        Set(Add<ItemUpgrade>(treeGo), "upgradeType", UpgradeTypes.GiggleTree);
        Add<Animator>(treeGo);
        LandscapeGiggleTree tree = Add<LandscapeGiggleTree>(treeGo);
        Set(tree, "anim", treeGo.GetComponent<Animator>());
        Wire(tree);
        master.giggleTree = tree;

        // The placement manager last: it reads the master, the tree and the camera in Awake.
        GameObject pmGo = Child("PlacementManager", root.transform);
        PlacementManagerLandscape pm = Add<PlacementManagerLandscape>(pmGo);
        Set(pm, "placementPFX", Add<ParticleSystem>(Child("PlacementPFX", root.transform)));
        Set(pm, "landscapes", new[] { landscape });
        Set(pm, "highlightArrowPrefab", HighlightArrowsPrefab());
        Set(pm, "gridBlockPrefab", GridBlockPrefab());
        master.placementManagerLandscape = pm;

        SetWorldPrefabs();
    }

    /// <summary>
    /// The room of a house: an orthographic camera in front of it, the manager with one room art a
    /// house level (the floor on layer 10, the back wall on layer 12).
    /// </summary>
    static void BuildInterior()
    {
        AddWorldScreens();

        GameObject root = new GameObject("Interior");
        GameObject rig = Child("PinchZoom", root.transform);
        PinchZoom pinch = Add<PinchZoom>(rig);
        Transform zoom = Child("Zoom", Child("Tilt", rig.transform).transform).transform;
        Camera cam = Add<Camera>(Child("Camera", zoom));
        cam.orthographic = true;
        Set(pinch, "childCamera", cam);
        Set(pinch, "minZoom", 5f);
        Set(pinch, "maxZoom", 6f);
        Set(pinch, "defaultZoom", 6f);

        GameObject pmGo = Child("PlacementManager", root.transform);
        PlacementManagerIndoor pm = Add<PlacementManagerIndoor>(pmGo);
        Set(pm, "placementPFX", Add<ParticleSystem>(Child("PlacementPFX", root.transform)));
        Set(pm, "aoCardMaterial", Resources.Load<Material>("World/AOCard"));
        Set(pm, "defaultWallpaper", "S1_Garden_Wallpaper");
        Set(pm, "defaultFloorpaper", "S1_Floor_Paper_Garden");
        pm.zoomTime = 0.5f;
        pm.viewOrth = 6f;
        pm.editOrth = 5f;
        pm.viewPos = new Vector3(0f, 6f, -10f);
        pm.editPos = new Vector3(0f, 5f, -9f);
        pm.viewRot = pm.editRot = new Vector3(25f, 0f, 0f);
        InteriorRoomArt room = RoomArtPrefab();
        pm.levels = Enumerable.Range(0, 3).Select(i => new PlacementManagerIndoor.IndoorSceneLevel
        {
            interiorArt = room,
            pinchZoomLimitsView = new PinchZoom.CameraLimits(),
            pinchZoomLimitsEdit = new PinchZoom.CameraLimits(),
        }).ToArray();

        SetWorldPrefabs();
    }

    static InteriorRoomArt RoomArtPrefab()
    {
        return Prefab("Room", go =>
        {
            InteriorRoomArt art = Add<InteriorRoomArt>(go);
            GameObject floor = Child("Floor", go.transform);
            floor.layer = (int)Layers.Interior_Location_Floor;
            art.colliderItemPlane = Add<BoxCollider>(floor);
            art.colliderItemPlane.center = new Vector3(0f, -0.05f, 0f);
            art.colliderItemPlane.size = new Vector3(10f, 0.1f, 6f);
            art.meshFloor = (MeshRenderer)Renderer(floor);
            GameObject wall = Child("Wall", go.transform);
            wall.layer = (int)Layers.Interior_Location_Wall;
            art.colliderWall = Add<BoxCollider>(wall);
            art.colliderWall.center = new Vector3(0f, 3f, 3f);
            art.colliderWall.size = new Vector3(10f, 6f, 0.1f);
            art.meshWall = (MeshRenderer)Renderer(wall);
        }).GetComponent<InteriorRoomArt>();
    }

    /// <summary>
    /// The prefabs that the databases name (pets for the world, visitors, the building effects),
    /// set on the loaded databases as their asset files would hold them.
    /// </summary>
    static void SetWorldPrefabs()
    {
        CharacterDatabase chars = DataLoader.CharacterDatabase;
        if (Get<GameObject>(chars, "visitorHatchimal") == null)
        {
            Set(chars, "visitorHatchimal", Prefab("Visitor", go =>
            {
                Add<CharacterRoamOutdoor>(go);
                Add<VisitorHatchimalOutdoor>(go);
            }));
        }
        if (Get<GameObject>(chars, "outdoorHatchimal") == null)
        {
            Set(chars, "outdoorHatchimal", Prefab("OutdoorPet", go =>
            {
                go.layer = SelectableLayer;
                Add<BoxCollider>(go).center = new Vector3(0f, 0.5f, 0f);
                Add<CharacterRoamOutdoor>(go);
                Set(Add<PlacementItemLandscapeHatchimal>(go), "artContainer", Child("Art", go.transform).transform);
            }));
            Set(chars, "indoorHatchimal", Prefab("IndoorPet", go =>
            {
                go.layer = SelectableLayer;
                Add<BoxCollider>(go).center = new Vector3(0f, 0.5f, 0f);
                PlacementItemIndoorHatchimal pet = Add<PlacementItemIndoorHatchimal>(go);
                Set(pet, "artContainer", Child("Art", go.transform).transform);
                Set(pet, "pfxSleeping", Add<ParticleSystem>(Child("Sleeping", go.transform)));
            }));
        }
        GlobalResourcesDatabase global = DataLoader.GlobalResources;
        if (global.glitterBombPFX == null)
        {
            global.glitterBombPFX = Prefab("GlitterBomb", null);
            global.buildingConstructingArtPrefab = Prefab("Constructing", null);
            global.buildingConstructionPFX = Prefab("ConstructionPFX", null);
            global.buildingUpgradingPFX = Prefab("UpgradingPFX", null);
        }
    }

    static GameObject GiggleTreeArtPrefab(string _path)
    {
        GameObject go = new GameObject(_path);
        GiggleTreeArt art = Add<GiggleTreeArt>(go);
        GameObject pfx = Child("PFX", go.transform);
        pfx.SetActive(false);
        Set(art, "pfxPrefab", pfx);
        Set(art, "pfxNode", go.transform);
        return go;
    }

    static LandscapeHighlightArrows HighlightArrowsPrefab()
    {
        return Prefab("HighlightArrows", go =>
        {
            LandscapeHighlightArrows arrows = Add<LandscapeHighlightArrows>(go);
            GameObject grid = Child("Grid", go.transform);
            Set(arrows, "grid", grid.transform);
            Set(arrows, "gridRenderer", Renderer(grid));
            Transform[] four = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                four[i] = Child("Arrow" + i, go.transform).transform;
                Renderer(Child("Art", four[i]));
            }
            Set(arrows, "arrows", four);
        }).GetComponent<LandscapeHighlightArrows>();
    }

    static LandscapeGridBlock GridBlockPrefab()
    {
        return Prefab("GridBlock", go =>
        {
            LandscapeGridBlock block = Add<LandscapeGridBlock>(go);
            block.myMeshFilter = Add<MeshFilter>(go);
            block.myMeshFilter.sharedMesh = Quad;
        }).GetComponent<LandscapeGridBlock>();
    }

    static MeshFilter QuadFilter(string _name, Transform _parent)
    {
        GameObject go = Child(_name, _parent);
        MeshFilter filter = Add<MeshFilter>(go);
        filter.sharedMesh = Quad;
        Renderer(go);
        return filter;
    }

    /// <summary>A flat unit square (one grid cell) around its centre.</summary>
    static Mesh Quad
    {
        get
        {
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, 0.5f) };
            return mesh;
        }
    }

    // ---- the world's screens in the Base scene's canvas ----

    static void AddWorldScreens()
    {
        UIMaster ui = UIMaster.instance;
        if (UIMaster.UILandscapeInterface != null)
            return;

        // The overlay icons over the landscape.
        GameObject overlays = Panel(PanelID.LandscapeInterface);
        UILandscapeInterface landscapeInterface = Add<UILandscapeInterface>(overlays);
        Set(landscapeInterface, "UILandscapeItemPlotPrefab", UIPrefab<UILandscapeItemPlot>());
        Set(landscapeInterface, "UILandscapeItemMoneyGeneratorPrefab", UIPrefab<UILandscapeMoneyGenerator>());
        Set(landscapeInterface, "UILandscapeItemHatchimalPrefab", UIPrefab<UILandscapeItemHatchimal>());
        UILandscapeItemProgressBar bar = UIPrefab<UILandscapeItemProgressBar>();
        UI_ProgressBarStyle style = UIPrefab<UI_ProgressBarStyle>();
        foreach (string field in new[] { "defaultStyle", "constructStyle", "upgradeStyle" })
            Set(bar, field, style);
        Set(landscapeInterface, "UILandscapeItemProgressBarPrefab", bar);
        Set(landscapeInterface, "UILandscapeItemAwaitingCompletePrefab", UIPrefab<UILandscapeItemAwaitingComplete>());
        Set(landscapeInterface, "UILandscapeItemGiggleTreePrefab", UIPrefab<UILandscapeItemGiggleTree>());
        Set(ui, "landscapeInterface", landscapeInterface);

        // The item popup (house, pet, giggle tree, plot).
        GameObject popupPanel = Panel(PanelID.BuildingMenuPopup);
        UI_ItemPopupMenuBase popup = Add<UI_ItemPopupMenuBase>(popupPanel);
        Wire(popup);
        Set(ui, "itemPopupMenu", popup);

        // The giggle tree screen.
        GameObject treePanel = Panel(PanelID.GiggleTree);
        UI_GiggleTree treeScreen = Add<UI_GiggleTree>(treePanel);
        Wire(treeScreen);
        Set(treeScreen, "disableOnMax", new GameObject[0]);
        Set(ui, "giggleTree", treeScreen);

        // The world's popups.
        Wire(AddPopup<PopupSellItem>(Popup.PopupIDs.SellItem));
        Wire(AddPopup<PopupHouseLevelUp>(Popup.PopupIDs.HouseLevelUp));
        Wire(AddPopup<PopupHouseLevelUp>(Popup.PopupIDs.UnlockPlot));
        Wire(AddPopup<Popup>(Popup.PopupIDs.Visitors));

        AddBuildMenu();
    }

    /// <summary>
    /// The Base scene's build menu (UI_InvSelection) filled: a tab a kind of item, the pages of
    /// draggable buttons, the trash at the bottom right and the dragging icon.
    /// </summary>
    static void AddBuildMenu()
    {
        UI_InvSelection menu = UIMaster.InvSelection;
        GameObject panel = menu.gameObject;

        GameObject tabsGo = Child("Tabs", panel.transform);
        UITabGroup tabs = Add<UITabGroup>(tabsGo);
        (ItemTypes type, EnvironmentTypes env)[] tabFilters =
        {
            (ItemTypes.Building, EnvironmentTypes.Outdoor), (ItemTypes.Decor, EnvironmentTypes.Outdoor), (ItemTypes.Decor, EnvironmentTypes.Indoor),
            (ItemTypes.Road, EnvironmentTypes.Outdoor), (ItemTypes.Character, EnvironmentTypes.NA), (ItemTypes.NA, EnvironmentTypes.NA),
            (ItemTypes.Wallpaper, EnvironmentTypes.Indoor), (ItemTypes.Floorpaper, EnvironmentTypes.Indoor),
        };
        foreach (var (type, env) in tabFilters)
        {
            GameObject tabGo = Child("Tab" + type, tabsGo.transform);
            Wire(Add<UITab>(tabGo));
            UI_InventoryFilter filter = Add<UI_InventoryFilter>(tabGo);
            Set(filter, "filterData", new ExposedFilterData { ItemTypeFilter = type, EnvironmentTypeFilter = env });
            Set(filter, "associatedMenu", menu);
        }
        Set(menu, "tabs", tabs);
        Set(menu, "buildingTabs", tabs);

        GameObject button = Child("DraggableButton", Prefabs);
        Add<CanvasGroup>(button);
        UI_DraggableButton draggable = Add<UI_DraggableButton>(button);
        Set(draggable, "mainCanvasGroup", button.GetComponent<CanvasGroup>());
        Wire(draggable);
        Set(menu, "pages", Pages(button, panel.transform));

        GameObject trash = Child("Trash", panel.transform);
        RectTransform trashRect = Add<RectTransform>(trash);
        trashRect.sizeDelta = new Vector2(200f, 200f);
        trashRect.position = TrashScreenPoint;
        Set(menu, "trashIcon", Add<UI_HoverableIcon>(trash));
        Set(menu, "draggingIconParentCanvas", UIMaster.CanvasRectTransform.GetComponent<Canvas>());
        Wire(menu);
    }

    /// <summary>Where the trash of the build menu is on the screen.</summary>
    public static Vector3 TrashScreenPoint => new Vector3(Screen.width - 150f, 150f, 0f);

    // ---- helpers ----

    static T UIPrefab<T>() where T : Component
    {
        GameObject go = Child(typeof(T).Name, Prefabs);
        Add<RectTransform>(go);
        T c = Add<T>(go);
        Wire(c);
        return c;
    }

    /// <summary>An inactive object made by _build, kept as an asset would be (never in the world).</summary>
    static GameObject Prefab(string _name, Action<GameObject> _build)
    {
        GameObject go = Child(_name, Prefabs);
        _build?.Invoke(go);
        return go;
    }

    static Renderer Renderer(GameObject _go)
    {
        MeshRenderer r = Add<MeshRenderer>(_go);
        r.sharedMaterial = Resources.Load<Material>("World/Default");
        return r;
    }
}
