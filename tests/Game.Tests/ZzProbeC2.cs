using PlayFab.Server;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ZzProbeC2 : GameTest
{
    readonly ITestOutputHelper output;
    public ZzProbeC2(ITestOutputHelper o) { output = o; }
    [Fact]
    public void Probe()
    {
        Boot.NewWorld();
        string worldId = GameMaster.PlayFabManager.LoginDetails.worldId;
        PlayFabServerStandIn.GrantPaidPurchase(worldId, "S1_Draggle");
        PlayFabServerStandIn.GrantPaidPurchase(worldId, "S1_Garden_Hat");
        GameMaster.InventoryManager.RefreshInventory();
        EngineHost.Run(2f);
        Assert.True(GameMaster.InventoryManager.FindItemWithDefaultID("S1_Draggle", out InventoryItem pet));
        Assert.True(GameMaster.InventoryManager.FindItemWithDefaultID("S1_Garden_Hat", out InventoryItem hat));
        output.WriteLine($"pet {pet.GetType().Name} {pet.InstanceId} hat {hat.InstanceId} errors {Debug.ErrorCount}");
        PlacementManagerIndoor room = PresentationScene.EnterRoom(7, (InventoryItem_Hatchimal)pet);
        output.WriteLine($"room {room} assigned {room?.HasAssignedHatchimal} errors {Debug.ErrorCount}");
        UIMaster.MainMenu.ShowAccessoryCustomization();
        EngineHost.Step();
        output.WriteLine($"customise {PanelManager.Instance.IsScreenEnabled(PanelID.Customise)} errors {Debug.ErrorCount}");
        UIMaster.CustomiseScreen.SelectTab(0);
        EngineHost.Step();
        var b = PresentationScene.AccessoryButton("S1_Garden_Hat");
        output.WriteLine($"button {b} errors {Debug.ErrorCount}");
        b.Pickup();
        EngineHost.Step();
        UIMaster.CustomiseScreen.Apply();
        EngineHost.Run(1f);
        output.WriteLine($"after apply customise {PanelManager.Instance.IsScreenEnabled(PanelID.Customise)} errors {Debug.ErrorCount}");
        bool pushed = false;
        GameMaster.PlayFabManager.PushAllEvents(r => pushed = true);
        EngineHost.RunUntil(() => pushed, 5f);
        var sp = PlayFabServerStandIn.FindPlayer(worldId).Inventory.Find(i => i.ItemInstanceId == pet.InstanceId);
        output.WriteLine($"server {string.Join(",", sp.CustomData ?? new System.Collections.Generic.Dictionary<string,string>())} errors {Debug.ErrorCount}");
    }
}
