using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zoo;
using static BaseScene;

/// <summary>
/// The world, built in code as the scene files would hold it: the Outdoor scene (the camera rig,
/// the island with its plots, the giggle tree and the placement manager), the Interior scene (a
/// house's room), the world's screens in the Base scene's canvas (the build menu's tabs, pages and
/// trash, the item popup, the landscape overlays, the giggle tree screen and the world's popups),
/// the items' prefabs (Resources/PlacementItems/...) and the prefabs that the databases name.
/// </summary>
public static class WorldScenes
{
    /// <summary>Layers of the scenes: the landscape surface and the selectable items.</summary>
    internal const int LandscapeLayer = 9, SelectableLayer = 11;

    /// <summary>The tint of a room's light with the lights off.</summary>
    internal static readonly Color LightsOffTint = new Color(0.3f, 0.3f, 0.4f, 1f);

    /// <summary>Where the trash of the build menu is on the screen.</summary>
    internal static Vector3 TrashScreenPoint => new Vector3(Screen.width - 150f, 150f, 0f);

    // ---- Outdoor ----

    internal static void BuildOutdoor()
    {
        // Everything under one root: Set3DWorldVisibility hides the top ancestor of the manager.
        GameObject root = new GameObject("Outdoor");
        OutdoorMaster master = Add<OutdoorMaster>(root);
        master.pinchZoom = CameraRig(false, root.transform);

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
        Set(pm, "accessoryArtPrefab", AccessoryRoomPrefab());
        master.placementManagerLandscape = pm;
    }

    /// <summary>
    /// The world's camera rig: PinchZoom and its ShakeEffect on the root (pan and yaw), a tilt
    /// pivot, the zoom along the pivot's z, the shake offset, the view that a room places and the
    /// camera 50 units behind it looking at the pivot, so a larger zoom is closer. Outdoors the
    /// camera sees in perspective; indoors it is orthographic. Pan limits ±10, zoom 12..30 from
    /// 20, yaw -60..-20 from -40.
    /// </summary>
    internal static PinchZoom CameraRig(bool _orthographic, Transform _parent = null)
    {
        GameObject rig = Child("PinchZoom", _parent, false);
        PinchZoom pinch = rig.AddComponent<PinchZoom>();
        Transform tilt = Child("Tilt", rig.transform).transform;
        Transform zoom = Child("Zoom", tilt).transform;
        Transform shake = Child("Shake", zoom).transform;
        // A room places the camera's parent (PlacementManagerIndoor), which sits under the shake.
        Camera cam = Child("Camera", Child("View", shake).transform).AddComponent<Camera>();
        cam.transform.localPosition = new Vector3(0f, 0f, -50f);
        cam.orthographic = _orthographic;
        rig.GetComponent<ShakeEffect>().shakeTransform = shake;
        Set(pinch, "childCamera", cam);
        Set(pinch, "zoomTransform", zoom);
        Set(pinch, "rotateTransform", tilt);
        Set(pinch, "zoomPivotTiltCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        Set(pinch, "minZoomPivotTilt", 45f);
        Set(pinch, "maxZoomPivotTilt", 45f);
        Set(pinch, "startingRot", -40f);
        rig.transform.localEulerAngles = new Vector3(0f, -40f, 0f);
        Set(pinch, "defaultPanningLimits", new PinchZoom.CameraLimits { left = -10f, right = 10f, top = 10f, bottom = -10f });
        rig.SetActive(true);
        return pinch;
    }

    // ---- Interior ----

    /// <summary>
    /// The room of a house: the orthographic camera rig, then the manager with one room art a house
    /// level (the floor on layer 10, the back wall on layer 12), the room where a pet is dressed,
    /// and the tint of the lights off.
    /// </summary>
    internal static void BuildInterior()
    {
        GameObject root = new GameObject("Interior");
        // The rig wakes once the scene is built, with the room's zoom.
        PinchZoom pinch = CameraRig(true, root.transform);
        Set(pinch, "minZoom", 5f);
        Set(pinch, "maxZoom", 6f);
        Set(pinch, "defaultZoom", 6f);

        GameObject pmGo = Child("PlacementManager", root.transform);
        PlacementManagerIndoor pm = Add<PlacementManagerIndoor>(pmGo);
        Set(pm, "placementPFX", Add<ParticleSystem>(Child("PlacementPFX", root.transform)));
        Set(pm, "aoCardMaterial", Resources.Load<Material>("World/AOCard"));
        Set(pm, "lightsOffTint", LightsOffTint);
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
        Set(pm, "accessoryArtPrefab", AccessoryRoomPrefab());
    }

    /// <summary>The room where a pet is dressed, with its preview.</summary>
    static AccessoryRoom AccessoryRoomPrefab()
    {
        AccessoryRoom accessoryRoom = BaseScene.Prefab<AccessoryRoom>("AccessoryRoom");
        accessoryRoom.hatchimalPreview = Child("Preview", accessoryRoom.transform).AddComponent<UI_3DPreview>();
        return accessoryRoom;
    }

    static InteriorRoomArt RoomArtPrefab()
    {
        return Prefab("Room", go =>
        {
            InteriorRoomArt art = Add<InteriorRoomArt>(go);
            GameObject floor = Child("Floor", go.transform);
            floor.layer = (int)Layers.Interior_Location_Floor;
            art.colliderItemPlane = Add<BoxCollider>(floor);
            // The plane that items are carried on, above the floor, so that an item let go over
            // another falls onto it.
            art.colliderItemPlane.center = new Vector3(0f, 1f, -3f);
            art.colliderItemPlane.size = new Vector3(10f, 0.1f, 12f);
            art.meshFloor = (MeshRenderer)Renderer(floor);
            GameObject wall = Child("Wall", go.transform);
            wall.layer = (int)Layers.Interior_Location_Wall;
            art.colliderWall = Add<BoxCollider>(wall);
            art.colliderWall.center = new Vector3(0f, 3f, 3f);
            art.colliderWall.size = new Vector3(10f, 6f, 0.1f);
            art.meshWall = (MeshRenderer)Renderer(wall);
            art.hatchimalPreview = Child("PetPreview", go.transform).AddComponent<UI_3DPreview>();
        }).GetComponent<InteriorRoomArt>();
    }

    // ---- prefabs ----

    /// <summary>
    /// The prefabs that the databases name (pets for the world and the room, visitors, the
    /// building effects), set on the database assets as their files would hold them.
    /// </summary>
    internal static void Assets()
    {
        CharacterDatabase chars = Resources.Load<CharacterDatabase>("Databases/CharacterDatabase");
        Set(chars, "visitorHatchimal", Prefab("Visitor", go =>
        {
            Add<CharacterRoamOutdoor>(go);
            Add<VisitorHatchimalOutdoor>(go);
        }));
        // An outdoor pet's own popup answers a tap before its roamer does.
        Set(chars, "outdoorHatchimal", Prefab("OutdoorPet", go =>
        {
            go.layer = SelectableLayer;
            Add<BoxCollider>(go).center = new Vector3(0f, 0.5f, 0f);
            Set(Add<PlacementItemLandscapeHatchimal>(go), "artContainer", Child("Art", go.transform).transform);
            Add<CharacterRoamOutdoor>(go);
        }));
        Set(chars, "indoorHatchimal", Prefab("IndoorPet", go =>
        {
            go.layer = SelectableLayer;
            Add<BoxCollider>(go).center = new Vector3(0f, 0.5f, 0f);
            PlacementItemIndoorHatchimal pet = Add<PlacementItemIndoorHatchimal>(go);
            Set(pet, "artContainer", Child("Art", go.transform).transform);
            Set(pet, "pfxSleeping", Add<ParticleSystem>(Child("Sleeping", go.transform)));
        }));
        GlobalResourcesDatabase global = Resources.Load<GlobalResourcesDatabase>("Databases/GlobalResources");
        global.glitterBombPFX = Prefab("GlitterBomb", null);
        global.buildingConstructingArtPrefab = Prefab("Constructing", null);
        global.buildingConstructionPFX = Prefab("ConstructionPFX", null);
        global.buildingUpgradingPFX = Prefab("UpgradingPFX", null);
    }

    /// <summary>
    /// An item's prefab (Resources/PlacementItems/...), which no file holds here: the catalog item
    /// whose resource it is gets a plain object with its kind of PlacementItem (or CharacterArt),
    /// an art child, and what its kind needs in the world (a box that taps hit, a house's upgrader,
    /// coin generator and levels, a swing's seat and coin generator, a floor item's top, a paper's
    /// material, a pet's clothing locators and spine bone).
    /// </summary>
    internal static GameObject ItemPrefab(string path)
    {
        // A pet's outdoor art is its resource with "_LOD_A".
        string resource = path.EndsWith("_LOD_A") ? path.Substring(0, path.Length - "_LOD_A".Length) : path;
        ItemData item = DataLoader.ItemDatabase?.GetAllItems().Find(i => i.PlacementData != null && i.PlacementData.ItemObjectResource == resource);
        if (item == null || (resource != path && item.ItemClass != ItemTypes.Character))
            return null;
        GameObject go = new GameObject(path);
        GameObject art = Child("Art", go.transform);
        if (item.ItemClass == ItemTypes.Character)
        {
            CharacterArt character = Add<CharacterArt>(go);
            Set(character, "charAnim", Add<Animator>(go).AddClipEvent("Swing_Entry", 1f, "FinishInteractionAnimation"));
            Transform joints = Child("Joints", go.transform).transform;
            Set(character, "jointsRoot", joints);
            // The spine bone, which the hatching camera looks at, and a locator a clothing type.
            Set(character, "cachedBoneData", new[] { new CharacterArt.BoneData { Name = "c_spine_00_JNT_SKL", Bone = Child("c_spine_00_JNT_SKL", joints).transform } });
            CharacterAccessories accessories = Add<CharacterAccessories>(go);
            ClothingTypes[] types = { ClothingTypes.Hat, ClothingTypes.Accessory, ClothingTypes.Dress, ClothingTypes.Shirt, ClothingTypes.Pant, ClothingTypes.Held };
            Set(accessories, "locatorData", Array.ConvertAll(types, t => new CharacterAccessories.LocatorData { Type = t, Locator = Child("Locator_" + t, go.transform).transform }));
            return go;
        }
        bool paper = item.ItemClass == ItemTypes.Wallpaper || item.ItemClass == ItemTypes.Floorpaper;
        PlacementItem placement = item.ItemClass == ItemTypes.Clothing ? Add<PlacementItemAccessory>(go)
            : item.ItemClass == ItemTypes.Building ? Add<PlacementItemLandscapeHouse>(go)
            : item.PlacementData.ItemCategory == ItemCategories.OutdoorSwing ? Add<PlacementItemLandscapeSwing>(go)
            : item.PlacementData.Environment.HasFlag(EnvironmentTypes.Outdoor) ? Add<PlacementItemLandscape>(go)
            : paper ? Add<PlacementItemIndoorPolyvinylChloride>(go)
            : (PlacementItem)Add<PlacementItemIndoorFloor>(go);
        Set(placement, "artRoot", art);

        // What a tap hits: a box on the art, on the selectable layer (houses move to 14 themselves).
        if (item.ItemClass != ItemTypes.Clothing && !paper)
        {
            Add<BoxCollider>(art).center = new Vector3(0f, 0.5f, 0f);
            art.layer = SelectableLayer;
        }
        if (placement is PlacementItemIndoorFloor)
        {
            // A bed is where a pet dropped on it sleeps: its top is bedding, which a carried pet
            // is put down on.
            if (item.PlacementData.ItemCategory == ItemCategories.IndoorBed)
            {
                Set(placement, "interactionType", PlacementItem.InteractionType.Sleep);
                GameObject bedding = Child("Bedding", go.transform);
                bedding.layer = (int)Layers.Interior_Hatchimal_Bedding;
                BoxCollider beddingBox = Add<BoxCollider>(bedding);
                beddingBox.center = new Vector3(0f, 0.5f, 0f);
                beddingBox.size = new Vector3(1f, 0.1f, 1f);
            }
            // The top of a floor item, where other items land when stacked on it.
            GameObject top = Child("StackSurface", go.transform);
            top.layer = (int)Layers.Interior_Location_Stackable;
            BoxCollider surface = Add<BoxCollider>(top);
            surface.center = new Vector3(0f, 0.5f, 0f);
            surface.size = new Vector3(1f, 0.1f, 1f);
        }
        if (placement is PlacementItemIndoorPolyvinylChloride)
        {
            Set(placement, "paperType", item.ItemClass == ItemTypes.Wallpaper ? PaperingTypes.Wall : PaperingTypes.Floor);
            Set(placement, "artMaterial", Resources.Load<Material>("Papers/" + item.ItemId));
        }
        if (placement is PlacementItemLandscapeSwing)
        {
            // The seat that roaming pets use, and the coins their play on it earns (a swing is no
            // small decoration).
            Add<RoamingInteractionObject>(go);
            Set(Add<MoneyGenerator>(go), "_type", GenerateCurrencyTypes.LargeDecor);
        }
        if (placement is PlacementItemLandscapeHouse house)
        {
            // Built and upgraded by its upgrader, earning coins while a pet lives in it, with its
            // overlay icons.
            Set(Add<ItemUpgrade>(go), "upgradeType", UpgradeTypes.House);
            Set(Add<MoneyGenerator>(go), "_type", GenerateCurrencyTypes.House);
            Add<UILandscapeSubscriber>(go);
            Set(house, "constructingParent", Child("Constructing", go.transform).transform);
            Set(house, "idleRoot", Child("Idle", art.transform));

            // One art object a house level.
            GameObject[] levels = new GameObject[4];
            for (int i = 0; i < levels.Length; i++)
            {
                levels[i] = Child("Level" + (i + 1), art.transform);
                Add<MeshRenderer>(levels[i]).sharedMaterial = Resources.Load<Material>("Houses/Level" + (i + 1));
            }
            Set(house, "upgradeMeshes", levels);
            house.upgradeThumbnailCameraOffsets = Array.ConvertAll(levels, l => new PlacementItem.ThumbnailCameraOffset());
        }
        return go;
    }

    internal static GameObject GiggleTreeArtPrefab(string _path)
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

    internal static void Screens(Transform _canvas, UIMaster _ui)
    {
        // The overlay icons over the landscape.
        GameObject overlays = Panel(PanelID.LandscapeInterface, _canvas, false);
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
        Set(_ui, "landscapeInterface", landscapeInterface);

        // The item popup (house, pet, giggle tree, plot).
        GameObject popupPanel = Panel(PanelID.BuildingMenuPopup, _canvas, false);
        UI_ItemPopupMenuBase popup = Add<UI_ItemPopupMenuBase>(popupPanel);
        // Its buttons, each calling the popup's own method.
        foreach ((string field, Action call) in new (string, Action)[] { ("upgradeButton", popup.UpgradePressed),
            ("unlockButton", popup.UnlockPressed), ("skipButton", popup.SkipPressed), ("collectButton", popup.CollectPressed),
            ("enterHouseButton", popup.GoInsidePressed), ("hatchimalButton", popup.AssignPressed),
            ("customizeHatchimalButton", popup.OnCustomisePressed), ("glitterBombButton", popup.ToggleHouseGlitter) })
        {
            SuperButton button = Button(field, popupPanel.transform);
            button.onAnimFinish.AddListener(() => call());
            Set(popup, field, button.gameObject);
        }
        Wire(popup);
        Set(_ui, "itemPopupMenu", popup);

        // The giggle tree screen.
        GameObject treePanel = Panel(PanelID.GiggleTree, _canvas, false);
        UI_GiggleTree treeScreen = Add<UI_GiggleTree>(treePanel);
        Wire(treeScreen);
        Set(treeScreen, "disableOnMax", new GameObject[0]);
        // The audio database's tree sound plays while the screen is up.
        Set(treeScreen, "ambientSound", "Category_TapOn_OutdoorTree");
        CloseButton(treePanel, PanelID.GiggleTree);
        Set(_ui, "giggleTree", treeScreen);

        // The world's popups.
        Transform popups = _ui.GetComponentInChildren<PopupManager>(true).transform;
        Wire(NewPopup<PopupSellItem>(Popup.PopupIDs.SellItem, popups));
        MessageRow(CoinsOrGemsPopup(Popup.PopupIDs.HouseLevelUp, popups), LocIDs.Upgrade);
        MessageRow(CoinsOrGemsPopup(Popup.PopupIDs.UnlockPlot, popups), LocIDs.UnlockPlot_Message);
        Wire(NewPopup<Popup>(Popup.PopupIDs.Visitors, popups));

        BuildMenu(Get<UI_InvSelection>(_ui, "buildMenu"));
    }

    /// <summary>
    /// The Base scene's build menu (UI_InvSelection) filled: a tab a kind of item, the pages of
    /// draggable buttons, the trash at the bottom right and the dragging icon.
    /// </summary>
    static void BuildMenu(UI_InvSelection _menu)
    {
        GameObject panel = _menu.gameObject;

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
            Set(filter, "filterData", new ExposedFilterData { ItemTypeFilter = type, EnvironmentTypeFilter = env, UnplacedOnly = true });
            Set(filter, "associatedMenu", _menu);
        }
        Set(_menu, "tabs", tabs);
        Set(_menu, "buildingTabs", tabs);

        GameObject button = Child("DraggableButton", Prefabs);
        Add<CanvasGroup>(button);
        UI_DraggableButton draggable = Add<UI_DraggableButton>(button);
        Set(draggable, "mainCanvasGroup", button.GetComponent<CanvasGroup>());
        Wire(draggable);
        Set(_menu, "pages", Pages(button, panel.transform));

        GameObject trash = Child("Trash", panel.transform);
        RectTransform trashRect = Add<RectTransform>(trash);
        trashRect.sizeDelta = new Vector2(200f, 200f);
        trashRect.position = TrashScreenPoint;
        Set(_menu, "trashIcon", Add<UI_HoverableIcon>(trash));
        Set(_menu, "draggingIconParentCanvas", _menu.GetComponentInParent<Canvas>());
        Wire(_menu);
    }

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

    static T Get<T>(object _target, string _field) => (T)Field(_target, _field).GetValue(_target);
}
