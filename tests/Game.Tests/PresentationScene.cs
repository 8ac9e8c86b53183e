using System;
using UnityEngine;
using UnityEngine.UI;
using Zoo;
using static BaseScene;
using static Scene;

/// <summary>
/// What the presentation tests need beyond the Base scene, built as the scenes hold it: the world
/// camera rig (PinchZoom) and the fingers that drive it, a house's room with its pet and the
/// customise screen that dresses it, and the effect pools.
/// </summary>
public static class PresentationScene
{
    // ---- the camera ----

    /// <summary>
    /// The world's camera rig, as the world scenes hold it: PinchZoom and its ShakeEffect on the
    /// root (pan and yaw), a tilt pivot, the zoom along the pivot's z, the shake offset and the
    /// camera 50 units behind the pivot looking at it, so a larger zoom is closer. Outdoors the
    /// camera sees in perspective; indoors it is orthographic. Pan limits ±10, zoom 12..30 from
    /// 20, yaw -60..-20 from -40.
    /// </summary>
    public static PinchZoom CameraRig(bool _orthographic = false, Transform _parent = null)
    {
        GameObject rig = Child("PinchZoom", _parent, false);
        PinchZoom pinch = rig.AddComponent<PinchZoom>();
        Transform tilt = Child("Tilt", rig.transform).transform;
        Transform zoom = Child("Zoom", tilt).transform;
        Transform shake = Child("Shake", zoom).transform;
        Camera cam = Child("Camera", shake).AddComponent<Camera>();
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

    /// <summary>The rig's zoom: the orthographic size, or the zoom pivot's distance.</summary>
    public static float Zoom(PinchZoom _pinch)
    {
        return _pinch.ChildCamera.orthographic ? _pinch.ChildCamera.orthographicSize : _pinch.ChildCamera.transform.parent.parent.localPosition.z;
    }

    /// <summary>The fingers on the screen now (none: all lifted), then a frame.</summary>
    public static void Fingers(params Vector2[] _positions)
    {
        Touch[] touches = new Touch[_positions.Length];
        for (int i = 0; i < touches.Length; i++)
            touches[i] = new Touch { fingerId = i, position = _positions[i] };
        UnityEngine.Input.SetTouches(touches);
        EngineHost.Step();
    }

    /// <summary>
    /// A gesture as a hand makes it: the first finger lands, then the others, then all move in
    /// _steps frames from _from to _to and lift.
    /// </summary>
    public static void Drag(Vector2[] _from, Vector2[] _to, int _steps = 4)
    {
        Fingers(_from[0]);
        Fingers(_from);
        for (int s = 1; s <= _steps; s++)
        {
            Vector2[] now = new Vector2[_from.Length];
            for (int i = 0; i < now.Length; i++)
                now[i] = _from[i] + (_to[i] - _from[i]) * ((float)s / _steps);
            Fingers(now);
        }
        Fingers();
    }

    // ---- the room and the customise screen ----

    /// <summary>The tint of the room's light with the lights off.</summary>
    public static readonly Color LightsOffTint = new Color(0.3f, 0.3f, 0.4f, 1f);

    /// <summary>
    /// Enters the room of house _houseId (level 1) with the pet living there, as the house's
    /// popup does: the Interior scene with the room, its camera and the accessory room, the pet
    /// prefabs dressable (a locator a clothing type) and the customise screen. Runs until the pet
    /// stands in the room.
    /// </summary>
    public static PlacementManagerIndoor EnterRoom(int _houseId, InventoryItem_Hatchimal _pet)
    {
        CustomiseScreen();
        PetPrefabs();
        EngineHost.RegisterScene("Interior", BuildRoom);
        PlacementManagerIndoor.HouseData.Init(_houseId, 1, _pet.InstanceId);
        SceneHandlingManager.SwitchToScene(SceneHandlingManager.Scenes.Interior);
        Xunit.Assert.True(EngineHost.RunUntil(() => GameMaster.PlacementManagerIndoor != null && GameMaster.PlacementManagerIndoor.HasAssignedHatchimal
            && !PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen), 10f), "the room did not load");
        EngineHost.Run(0.5f);
        return GameMaster.PlacementManagerIndoor;
    }

    /// <summary>The Interior scene: the camera (orthographic) first, then the placement manager.</summary>
    static void BuildRoom()
    {
        GameObject root = new GameObject("Interior");
        CameraRig(true, root.transform);

        GameObject pmGo = Child("PlacementManager", root.transform);
        pmGo.SetActive(false);
        PlacementManagerIndoor pm = pmGo.AddComponent<PlacementManagerIndoor>();
        PinchZoom.CameraLimits limits = new PinchZoom.CameraLimits { left = -2f, right = 2f, top = 1f, bottom = -1f };
        pm.levels = new[] { new PlacementManagerIndoor.IndoorSceneLevel { interiorArt = RoomArt(), pinchZoomLimitsView = limits, pinchZoomLimitsEdit = limits } };
        pm.zoomTime = 0.5f;
        pm.viewOrth = 20f;
        pm.editOrth = 14f;
        Set(pm, "aoCardMaterial", Resources.Load<Material>("Rooms/AOCard"));
        Set(pm, "lightsOffTint", LightsOffTint);
        Set(pm, "placementPFX", pmGo.AddComponent<ParticleSystem>());
        AccessoryRoom accessoryRoom = Child("AccessoryRoom", Prefabs).AddComponent<AccessoryRoom>();
        accessoryRoom.hatchimalPreview = Child("Preview", accessoryRoom.transform).AddComponent<UI_3DPreview>();
        Set(pm, "accessoryArtPrefab", accessoryRoom);
        pmGo.SetActive(true);
    }

    /// <summary>A room's art: the wall and floor, their colliders, and the pet's preview spot.</summary>
    static InteriorRoomArt RoomArt()
    {
        InteriorRoomArt art = Child("Room", Prefabs).AddComponent<InteriorRoomArt>();
        art.colliderWall = Child("Wall", art.transform).AddComponent<BoxCollider>();
        art.colliderWall.size = new Vector3(6f, 3.5f, 0.1f);
        art.colliderItemPlane = Child("ItemPlane", art.transform).AddComponent<BoxCollider>();
        art.meshWall = art.colliderWall.gameObject.AddComponent<MeshRenderer>();
        art.meshFloor = Child("Floor", art.transform).AddComponent<MeshRenderer>();
        art.hatchimalPreview = Child("PetPreview", art.transform).AddComponent<UI_3DPreview>();
        return art;
    }

    /// <summary>
    /// The pets as their prefabs hold them: the art of each can wear accessories (a locator a
    /// clothing type), and the indoor pet holds the art, a collider and its sleeping effect.
    /// </summary>
    static void PetPrefabs()
    {
        foreach (ItemData item in DataLoader.ItemDatabase.GetAllItems())
        {
            if (item.ItemClass != ItemTypes.Character)
                continue;
            CharacterArt art = ResourceManager.GetCharacterArt(item.PlacementData.ItemObjectResource);
            if (art.GetComponent<CharacterAccessories>())
                continue;
            CharacterAccessories accessories = art.gameObject.AddComponent<CharacterAccessories>();
            ClothingTypes[] types = { ClothingTypes.Hat, ClothingTypes.Accessory, ClothingTypes.Dress, ClothingTypes.Shirt, ClothingTypes.Pant, ClothingTypes.Held };
            Set(accessories, "locatorData", Array.ConvertAll(types, t => new CharacterAccessories.LocatorData { Type = t, Locator = Child("Locator_" + t, art.transform).transform }));
        }

        GameObject pet = Child("IndoorPet", Prefabs);
        pet.AddComponent<BoxCollider>();
        PlacementItemIndoorHatchimal placement = pet.AddComponent<PlacementItemIndoorHatchimal>();
        Set(placement, "artContainer", Child("Art", pet.transform).transform);
        Set(placement, "pfxSleeping", Child("Sleeping", pet.transform).AddComponent<ParticleSystem>());
        Set(DataLoader.CharacterDatabase, "indoorHatchimal", pet);
    }

    /// <summary>
    /// The customise screen (PanelID.Customise): a tab a clothing type (hats first), the paged
    /// list of accessory buttons, the sockets.
    /// </summary>
    static void CustomiseScreen()
    {
        GameObject panel = Panel(PanelID.Customise);
        UI_Customise customise = panel.AddComponent<UI_Customise>();
        Set(customise, "filtersDefaults", true);

        UI_ItemSocket socket = Child("Socket", Prefabs).AddComponent<UI_ItemSocket>();
        Set(socket, "previewImage", socket.gameObject.AddComponent<Image>());
        Set(customise, "socketPrefab", socket);
        Set(customise, "socketsRoot", Child("Sockets", panel.transform).transform);

        UITabGroup tabs = Child("Tabs", panel.transform).AddComponent<UITabGroup>();
        foreach (ClothingTypes type in new[] { ClothingTypes.Hat, ClothingTypes.Accessory, ClothingTypes.Shirt, ClothingTypes.Held, ClothingTypes.Pant, ClothingTypes.Dress })
        {
            GameObject tab = Child(type.ToString(), tabs.transform);
            tab.AddComponent<UITab>();
            UI_InventoryFilter filter = tab.AddComponent<UI_InventoryFilter>();
            Set(filter, "filterData", new ExposedFilterData { ItemTypeFilter = ItemTypes.Clothing, ClothingTypesFilter = type });
            Set(filter, "associatedMenu", customise);
        }
        Set(customise, "tabs", tabs);

        UI_AccessoryButton button = Child("AccessoryButton", Prefabs).AddComponent<UI_AccessoryButton>();
        Set(button, "icon", button.gameObject.AddComponent<Image>());
        Set(button, "selectedHierarchy", Child("Selected", button.transform));
        Set(customise, "pages", Pages(button.gameObject, panel.transform));

        Set(UIMaster.instance, "customiseScreen", customise);
    }

    /// <summary>The customise screen's tab of a clothing type.</summary>
    public static UITab Tab(ClothingTypes _type)
    {
        foreach (UI_InventoryFilter filter in UIMaster.CustomiseScreen.GetComponentsInChildren<UI_InventoryFilter>())
            if (filter.FilterData.ClothingTypesFilter == _type)
                return filter.GetComponent<UITab>();
        return null;
    }

    /// <summary>The accessory button of the customise screen's current page that shows this item (null: the blank one).</summary>
    public static UI_AccessoryButton AccessoryButton(string _itemId)
    {
        foreach (UI_AccessoryButton button in UIMaster.CustomiseScreen.GetComponentsInChildren<UI_AccessoryButton>())
            if (button.itemData?.ItemId == _itemId)
                return button;
        return null;
    }

    // ---- flyouts and effects ----

    /// <summary>The 3D flyouts waiting in the world.</summary>
    public static Flyout3D[] ActiveFlyouts()
    {
        return GameMaster.Flyout3DManager.GetComponentsInChildren<Flyout3D>();
    }

    /// <summary>
    /// FXMaster with a pool of two copies of an effect that follows its target. Its pools are
    /// made in Start, on the next frame.
    /// </summary>
    public static void Effects(FXTypes _type)
    {
        GameObject go = new GameObject("FXMaster");
        go.SetActive(false);
        FXMaster fx = go.AddComponent<FXMaster>();
        FXPoolArray pools = new FXPoolArray();
        pools.Add(new FXPool { fXType = _type, prefab = Child(_type.ToString(), Prefabs), poolSize = 2, followsTarget = true });
        Set(fx, "pools", pools);
        go.SetActive(true);
        EngineHost.Step();
    }
}
