using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zoo;
using static Scene;

/// <summary>
/// The presentation jobs: dressing a pet, the world camera, item icons, 3D flyouts, effects and
/// the climate tint.
/// </summary>
public class PresentationTests : GameTest
{
    static readonly Vector2 left = new Vector2(440f, 900f), right = new Vector2(640f, 900f);

    static Vector2 V(float _x, float _y) => new Vector2(_x, _y);

    /// <summary>The camera's turn about the vertical, -180..180.</summary>
    static float Yaw(PinchZoom _cam) => _cam.transform.localEulerAngles.y > 180f ? _cam.transform.localEulerAngles.y - 360f : _cam.transform.localEulerAngles.y;

    /// <summary>Items given on the server (as a paid purchase would), then the inventory refreshed.</summary>
    static List<InventoryItem> Own(params string[] _itemIds)
    {
        Give(_itemIds);
        return new List<string>(_itemIds).ConvertAll(id => { GameMaster.InventoryManager.FindItemWithDefaultID(id, out InventoryItem found); return found; });
    }

    /// <summary>The pet's clothing slots as the server holds them: hat, accessory, dress, shirt, pants, held.</summary>
    static string ServerClothes(InventoryItem _pet)
    {
        Dictionary<string, string> data = Server.Inventory.Find(i => i.ItemInstanceId == _pet.InstanceId).CustomData;
        return data != null && data.ContainsKey("hatAccDress") ? data["hatAccDress"] + "|" + data["shirtPantHeld"] : "|||||";
    }

    /// <summary>The Customise button, a tap on the tab and on the item's button (null: the blank one), then Back or Quit.</summary>
    static void Dress(ClothingTypes _tab, string _itemId, bool _apply = true)
    {
        UIMaster.MainMenu.ShowAccessoryCustomization();
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Customise));
        PresentationScene.Tab(_tab).Press();
        PresentationScene.AccessoryButton(_itemId).Pickup();
        if (_apply)
            UIMaster.CustomiseScreen.Apply();
        else
            UIMaster.CustomiseScreen.Quit();
        EngineHost.Run(0.5f);
    }

    /// <summary>The tint the world's shaders multiply by, as the climate (or the room's lights) set it.</summary>
    static Color GlobalTint()
    {
        var globals = (Dictionary<string, object>)typeof(Shader).GetField("globals", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        return (Color)globals["_GlobalTint_Mult"];
    }

    // ---- dressing a pet ----

    [Fact]
    public void DressingThePetPutsTheHatOnItOnTheServer()
    {
        Boot.NewWorld();
        List<InventoryItem> owned = Own("S1_Draggle", "S1_Garden_Hat");
        PlacementManagerIndoor room = PresentationScene.EnterRoom(7, (InventoryItem_Hatchimal)owned[0]);

        // The screen opens on its first tab, the hats; the room camera, settled at the view size,
        // stays there.
        EngineHost.Run(1f);
        Assert.Equal(room.viewOrth, GameMaster.PinchZoom.ChildCamera.orthographicSize);
        UIMaster.MainMenu.ShowAccessoryCustomization();
        EngineHost.Step();
        EngineHost.Step();
        Assert.Equal(room.viewOrth, GameMaster.PinchZoom.ChildCamera.orthographicSize);
        PresentationScene.AccessoryButton("S1_Garden_Hat").Pickup();
        UIMaster.CustomiseScreen.Apply();
        EngineHost.Run(0.5f);

        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Customise));
        Assert.True(room.AssignedHatchimal.gameObject.activeSelf);
        Assert.Equal("S1_Garden_Hat", room.AssignedHatchimal.CharacterAccessories.GetAppliedItem(ClothingTypes.Hat).ItemId);
        Assert.Equal(0, owned[1].AmountUnplaced);
        Sync();
        Assert.Equal(owned[1].InstanceId + "|||||", ServerClothes(owned[0]));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ADressTakesTheShirtOffAndTheBlankButtonTheDress()
    {
        Boot.NewWorld();
        List<InventoryItem> owned = Own("S1_Draggle", "S1_Forest_Shirt", "S1_Forest_Dress");
        PresentationScene.EnterRoom(7, (InventoryItem_Hatchimal)owned[0]);

        Dress(ClothingTypes.Shirt, "S1_Forest_Shirt");
        Dress(ClothingTypes.Dress, "S1_Forest_Dress");
        Sync();
        Assert.Equal("||" + owned[2].InstanceId + "|||", ServerClothes(owned[0]));
        Assert.Equal(1, owned[1].AmountUnplaced);

        Dress(ClothingTypes.Dress, null);
        Sync();
        Assert.Equal("|||||", ServerClothes(owned[0]));
        Assert.Equal(1, owned[2].AmountUnplaced);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void QuittingOrAnItemNotOwnedLeavesThePetAsItWas()
    {
        Boot.NewWorld();
        List<InventoryItem> owned = Own("S1_Draggle", "S1_Garden_Hat");
        PlacementManagerIndoor room = PresentationScene.EnterRoom(7, (InventoryItem_Hatchimal)owned[0]);

        Dress(ClothingTypes.Hat, "S1_Garden_Hat", false);
        Dress(ClothingTypes.Dress, "S1_Forest_Dress");

        Assert.Null(room.AssignedHatchimal.CharacterAccessories.GetEquipedItem(ClothingTypes.Hat));
        Assert.Null(room.AssignedHatchimal.CharacterAccessories.GetEquipedItem(ClothingTypes.Dress));
        Sync();
        Assert.Equal("|||||", ServerClothes(owned[0]));
        Assert.Equal(1, owned[1].AmountUnplaced);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AWornHatIsStillWornAfterARelaunch()
    {
        Boot.NewWorld();
        List<InventoryItem> owned = Own("S1_Draggle", "S1_Garden_Hat");
        PresentationScene.EnterRoom(7, (InventoryItem_Hatchimal)owned[0]);
        Dress(ClothingTypes.Hat, "S1_Garden_Hat");
        EngineHost.Quit();

        EngineHost.Reset();
        Boot.Resume();

        GameMaster.InventoryManager.FindItemWithDefaultID("S1_Garden_Hat", out InventoryItem hat);
        GameMaster.InventoryManager.FindItemWithDefaultID("S1_Draggle", out InventoryItem pet);
        Assert.Equal(0, hat.AmountUnplaced);
        Assert.Equal(hat.InstanceId, ((InventoryItem_Hatchimal)pet).GetAccessory(ClothingTypes.Hat));
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- the camera ----

    static PinchZoom Rig(bool _orthographic = false)
    {
        PinchZoom cam = WorldScenes.CameraRig(_orthographic);
        EngineHost.Step();
        return cam;
    }

    [Fact]
    public void FingersPanZoomAndTwistTheCameraWhichSnapsAndShakes()
    {
        Boot.NewWorld();
        PinchZoom cam = Rig();
        Transform shake = cam.GetComponent<ShakeEffect>().shakeTransform;

        // A finger dragged right moves the view with it: the camera goes left.
        PresentationScene.Drag(new[] { left }, new[] { left + V(200f, 0f) });
        Assert.True(cam.transform.position.x < -0.05f);
        Assert.Equal(0f, cam.transform.position.y);

        // Fingers spread apart zoom in; turned, they turn the camera.
        PresentationScene.Drag(new[] { left, right }, new[] { left - V(50f, 0f), right + V(50f, 0f) });
        Assert.True(PresentationScene.Zoom(cam) > 21f);
        PresentationScene.Drag(new[] { left, right }, new[] { left + V(0f, -20f), right + V(0f, 20f) });
        Assert.True(Yaw(cam) > -39f);

        // Snapping brings a point to the middle of the view and the zoom to its value.
        cam.StartSnappingTo(new Vector3(4f, 0f, 3f), 25f);
        Assert.True(EngineHost.RunUntil(() => !cam.IsSnapping(), 5f));
        Assert.Equal(new Vector3(4f, 0f, 3f), cam.transform.position);
        Assert.Equal(25f, PresentationScene.Zoom(cam));

        // A shake (placing an item) moves the view for a moment, then it settles back.
        cam.ShakeCamera(DataLoader.GlobalResources.PlaceItemShake);
        EngineHost.Run(0.1f);
        Assert.NotEqual(Vector3.zero, shake.localPosition);
        EngineHost.Run(0.5f);
        Assert.Equal(Vector3.zero, shake.localPosition);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void PanZoomAndTwistStopAtTheCameraLimits()
    {
        Boot.NewWorld();
        PinchZoom cam = Rig();

        // A long drag down: the camera, turned -40 degrees, goes forward and left up to the limits.
        PresentationScene.Drag(new[] { left }, new[] { left + V(0f, -100000f) }, 200);
        EngineHost.Run(1f);
        Assert.Equal(-10f, cam.transform.position.x);
        Assert.Equal(10f, cam.transform.position.z);

        // Zoom stays in 12..30, the turn in -60..-20.
        PresentationScene.Drag(new[] { left, right }, new[] { left - V(400f, 0f), right + V(400f, 0f) });
        EngineHost.Run(1f);
        Assert.Equal(30f, PresentationScene.Zoom(cam));
        PresentationScene.Drag(new[] { left - V(400f, 0f), right + V(400f, 0f) }, new[] { left + V(90f, 0f), right - V(90f, 0f) });
        EngineHost.Run(1f);
        Assert.Equal(12f, PresentationScene.Zoom(cam));
        PresentationScene.Drag(new[] { left, right }, new[] { left + V(0f, -200f), right + V(0f, 200f) }, 30);
        Assert.Equal(-20f, Yaw(cam), 3);
        PresentationScene.Drag(new[] { left, right }, new[] { left + V(0f, 200f), right + V(0f, -200f) }, 30);
        Assert.Equal(-60f, Yaw(cam), 3);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TwoFingersPanAsFarAsOne()
    {
        Boot.NewWorld();
        PinchZoom cam = Rig();

        PresentationScene.Drag(new[] { left }, new[] { left + V(200f, 0f) });
        float oneFinger = cam.transform.position.x;
        PresentationScene.Drag(new[] { left, right }, new[] { left + V(200f, 0f), right + V(200f, 0f) });

        Assert.True(oneFinger < -0.05f);
        Assert.Equal(2f * oneFinger, cam.transform.position.x, 4);
    }

    [Fact]
    public void BlockedInputLeavesTheCameraWhereItIs()
    {
        Boot.NewWorld();
        PinchZoom cam = Rig();

        // Placing an item blocks the camera while the finger drags the item.
        PinchZoom.BlockInput();
        PresentationScene.Drag(new[] { left }, new[] { left + V(200f, 0f) });
        Assert.Equal(0f, cam.transform.position.x);

        PinchZoom.UnblockInput();
        PresentationScene.Drag(new[] { left }, new[] { left + V(200f, 0f) });
        Assert.True(cam.transform.position.x < -0.05f);
    }

    [Fact]
    public void RoomCameraZoomsByTheRatioOfTheFingersDistances()
    {
        Boot.NewWorld();
        PinchZoom cam = Rig(true);

        // 200 px apart to 300 px apart: the view shrinks to 2/3, from size 20.
        PresentationScene.Fingers(left);
        PresentationScene.Fingers(left, right);
        PresentationScene.Fingers(left - V(50f, 0f), right + V(50f, 0f));
        Assert.Equal(20f * 2f / 3f, cam.ChildCamera.orthographicSize, 3);

        // Let go, the zoom coasts on and stops at the nearest size, 12.
        PresentationScene.Fingers();
        EngineHost.Run(1f);
        Assert.Equal(12f, cam.ChildCamera.orthographicSize);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- icons, flyouts, effects ----

    [Fact]
    public void ItemIconsAreRenderedAtBootAndServed()
    {
        Boot.NewWorld();

        // One picture an item with art, one a level for a house, kept on disk.
        foreach (string id in new[] { "S1_Draggle", "S1_Garden_Hat", "S1_Forest_Tree", "S1_Forest_House_0", "S1_Forest_House_3" })
            Assert.True(File.Exists(ThumbnailGenerator.GetThumnailPath(id)), id);

        // The pictures serve the item's icon, a house's by its level; other icons come from Resources.
        Sprite pet = ResourceManager.GetIconSprite("S1_Draggle");
        Assert.Same(ThumbnailGenerator.GetThumbnailTexture("S1_Draggle", -1), pet.texture);
        Assert.Same(ThumbnailGenerator.GetThumbnailTexture("S1_Forest_House", 2), ResourceManager.GetIconSprite("S1_Forest_House", 2).texture);
        Sprite fromResources = ResourceManager.GetIconSprite("Icons/S1_Garden_Hat");
        Assert.Same(Resources.Load<Sprite>("Icons/S1_Garden_Hat"), fromResources);
        Assert.NotSame(ThumbnailGenerator.GetThumbnailTexture("S1_Garden_Hat", -1), fromResources.texture);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void IconsAreReadBackFromDiskAndStaleOnesDeleted()
    {
        Boot.NewWorld();
        EngineHost.Quit();
        // A picture changed on disk and one of an item the catalog no longer has.
        File.WriteAllBytes(ThumbnailGenerator.GetThumnailPath("S1_Draggle"), new Texture2D(2, 2, TextureFormat.ARGB32, false).EncodeToPNG());
        string stale = ThumbnailGenerator.GetThumnailPath("S0_Retired");
        File.Copy(ThumbnailGenerator.GetThumnailPath("S1_Clock"), stale);

        EngineHost.Reset();
        Boot.Resume();

        Assert.Equal(2, ResourceManager.GetIconSprite("S1_Draggle").texture.width);
        Assert.False(File.Exists(stale));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void CoinFlyoutsAreCollectedByATapAndAllOfThemOnLeavingTheWorld()
    {
        Boot.NewWorld();
        PinchZoom cam = Rig();
        int coins = CurrencyManager.GetItemCount(Currency.Coins);
        int serverCoins = Server.VirtualCurrency["CO"];

        // Four coins of 10 pop out of a building and land.
        GameMaster.Flyout3DManager.SpawnFlyouts(4, 0, Vector3.zero, null, Currency.Coins, 10, CurrencyManager.CurrencyModifyReasons.BuildingFlyout);
        EngineHost.Run(1f);
        Assert.Equal(4, PresentationScene.ActiveFlyouts().Length);

        // A tap on one collects it: it flies to the bar and its coins count when it arrives.
        Vector3 screen = cam.ChildCamera.WorldToScreenPoint(PresentationScene.ActiveFlyouts()[0].transform.position);
        PresentationScene.Fingers(screen);
        PresentationScene.Fingers();
        EngineHost.Run(1f);
        Assert.Equal(3, PresentationScene.ActiveFlyouts().Length);
        Assert.Equal(coins + 10, CurrencyManager.GetItemCount(Currency.Coins));

        // Leaving the world collects the rest.
        GameMaster.Flyout3DManager.ForceEndAll();
        EngineHost.Run(1f);
        Assert.Empty(PresentationScene.ActiveFlyouts());
        Assert.Equal(coins + 40, CurrencyManager.GetItemCount(Currency.Coins));

        Sync();
        Assert.Equal(serverCoins + 40, Server.VirtualCurrency["CO"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void EffectsComeFromTheirPoolAndFollowTheirTarget()
    {
        Boot.Launch();
        Transform lamp = new GameObject("Lamp").transform;

        // An emitted effect plays where the item is and follows it.
        GameObject first = FXMaster.EmitFX(FXTypes.Decor_Interactions, Vector3.zero, lamp);
        Assert.True(first.activeSelf);
        lamp.position = new Vector3(3f, 0f, 2f);
        EngineHost.Step();
        Assert.Equal(lamp.position, first.transform.position);

        // Two copies take turns; an effect with no pool is not played.
        GameObject second = FXMaster.EmitFX(FXTypes.Decor_Interactions, Vector3.zero, lamp);
        Assert.NotSame(first, second);
        Assert.Same(first, FXMaster.EmitFX(FXTypes.Decor_Interactions, Vector3.zero, lamp));
        Assert.Null(FXMaster.EmitFX(FXTypes.Bubbles, Vector3.zero));
    }

    [Fact]
    public void LightsOffTintTheRoomUntilTheRoomIsLeft()
    {
        Boot.NewWorld();
        PlacementManagerIndoor room = PresentationScene.EnterRoom(7, (InventoryItem_Hatchimal)Own("S1_Draggle")[0]);
        Assert.Equal(Color.white, GlobalTint());

        // A lamp tapped: the room goes dark, and stays so until the world is back in its theme's light.
        room.ToggleLights();
        Assert.Equal(PresentationScene.LightsOffTint, GlobalTint());
        UIMaster.MainMenu.LoadOutdoorScene();
        Assert.True(EngineHost.RunUntil(() => SceneHandlingManager.CurrentScene == SceneHandlingManager.Scenes.Outdoor, 10f));
        Assert.Equal(Color.white, GlobalTint());
        Assert.Equal(0, Debug.ErrorCount);
    }
}
