using Zoo;
using UnityEngine;

/// <summary>
/// The presentation tests' steps: the fingers that drive the camera, entering a house's room with
/// its pet, the customise screen's tabs and buttons, and the flyouts in the world.
/// </summary>
public static class PresentationScene
{
    // ---- the camera ----

    /// <summary>The rig's zoom: the orthographic size, or the zoom pivot's distance.</summary>
    public static float Zoom(PinchZoom _pinch)
    {
        return _pinch.ChildCamera.orthographic ? _pinch.ChildCamera.orthographicSize : Scene.Get<Transform>(_pinch, "zoomTransform").localPosition.z;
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
    public static Color LightsOffTint => WorldScenes.LightsOffTint;

    /// <summary>
    /// Enters the room of house _houseId (level 1) with the pet living there, as the house's
    /// popup does: the Interior scene loaded. Runs until the pet stands in the room.
    /// </summary>
    public static PlacementManagerIndoor EnterRoom(int _houseId, InventoryItem_Hatchimal _pet)
    {
        PlacementManagerIndoor.HouseData.Init(_houseId, 1, _pet.InstanceId);
        SceneHandlingManager.SwitchToScene(SceneHandlingManager.Scenes.Interior);
        Xunit.Assert.True(EngineHost.RunUntil(() => GameMaster.PlacementManager is PlacementManagerIndoor room && room.HasAssignedHatchimal
            && !PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen), 10f), "the room did not load");
        EngineHost.Run(0.5f);
        return GameMaster.PlacementManagerIndoor;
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

    // ---- flyouts ----

    /// <summary>The 3D flyouts waiting in the world.</summary>
    public static Flyout3D[] ActiveFlyouts()
    {
        return GameMaster.Flyout3DManager.GetComponentsInChildren<Flyout3D>();
    }
}
