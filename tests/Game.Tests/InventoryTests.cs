using System.Collections.Generic;
using System.Linq;
using PlayFab.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

/// <summary>
/// The inventory jobs: a forced consumable (an egg), refreshing the inventory from the server,
/// filtering, and the collection screen, from a new world's main menu.
/// </summary>
public class InventoryTests : GameTest
{
    static bool Busy => PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker);

    static Inventory Inventory => GameMaster.InventoryManager;

    static int Owned(string _itemId) => Inventory.GetDefaultOwnedCount(_itemId.GetHashCode());

    /// <summary>Buys an item through the game's purchase call and refreshes the inventory.</summary>
    static void Buy(string _itemId)
    {
        bool bought = false;
        GameMaster.PlayFabManager.PurchaseItem(_itemId, 1, false, "", r => bought = true, null);
        Assert.True(EngineHost.RunUntil(() => bought, 5f));
        Refresh();
    }

    static void Refresh()
    {
        Inventory.RefreshInventory();
        Assert.True(EngineHost.RunUntil(() => !Busy, 5f));
    }

    [Fact]
    public void ForcedEggIsConsumedAndHatchesAPet()
    {
        Boot.NewWorld();
        Buy("egg_mystery");
        Give("egg_mystery");
        string egg = Inventory.GetItemInstanceFromCatalog("egg_mystery").InstanceId;

        Inventory.CheckForForceConsumeItems();
        Assert.Equal(Popup.PopupIDs.Default, ShownPopup()?.popupId);
        TapPopup();
        Assert.True(EngineHost.RunUntil(() => ShownPopup()?.popupId == Popup.PopupIDs.EggReceieved, 5f));

        // The stack of two is used up; each egg hatches the egg's next pet that the player doesn't own.
        Assert.Null(Inventory.Get(egg));
        Assert.Equal(1, Owned("S1_Draggle"));
        Assert.Equal(1, Owned("S1_Penguala"));
        Assert.Equal(new[] { "S1_Draggle", "S1_Penguala" }, PlayerDataManager.PendingHatchData.redeemedRewards.items.Select(i => i.ItemId));
        Assert.DoesNotContain(Server.Inventory, i => i.ItemId == "egg_mystery");
        Assert.Contains(Server.Inventory, i => i.ItemId == "S1_Draggle");
        Assert.Contains(Server.Inventory, i => i.ItemId == "S1_Penguala");
        Assert.NotNull(Server.Misc.pendingHatchData);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ConsumingAsksOnlyForForcedItemsAndARefusalKeepsTheEgg()
    {
        Boot.NewWorld();

        // A tree is not a forced consumable: nothing is asked.
        Buy("S1_Forest_Tree");
        Inventory.CheckForForceConsumeItems();
        Assert.Null(ShownPopup());

        // The egg is gone from the server (used elsewhere): the consume is refused.
        Buy("egg_mystery");
        string egg = Inventory.GetItemInstanceFromCatalog("egg_mystery").InstanceId;
        Server.Inventory.RemoveAll(i => i.ItemInstanceId == egg);
        Inventory.CheckForForceConsumeItems();
        TapPopup();
        Assert.True(EngineHost.RunUntil(() => ShownPopup()?.popupId == Popup.PopupIDs.NetworkError, 5f));

        Assert.False(Busy);
        Assert.NotNull(Inventory.Get(egg));
        Assert.Equal(0, Owned("S1_Draggle"));
        Assert.Null(PlayerDataManager.PendingHatchData);
    }

    [Fact]
    public void RefreshBringsInWhatTheServerGranted()
    {
        Boot.NewWorld();
        int coins = CurrencyManager.GetItemCount(Currency.Coins);
        int gems = CurrencyManager.GetItemCount(Currency.Gems);

        // The first purchase pack: a house, a tree, 1000 coins and 100 gems.
        PlayFabServerStandIn.GrantPaidPurchase(WorldId, "fpp_01");
        Assert.Equal(0, Owned("S1_Forest_House"));
        Refresh();
        Refresh();

        Assert.Equal(1, Owned("S1_Forest_House"));
        Assert.Equal(1, Owned("S1_Forest_Tree"));
        Assert.Equal(coins + 1000, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(gems + 100, CurrencyManager.GetItemCount(Currency.Gems));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FilterButtonFiltersTheMenu()
    {
        Boot.NewWorld();
        UI_Collection menu = UIMaster.CollectionMenu;
        UI_InventoryFilter buildings = RewardScene.FilterButton(menu, new ExposedFilterData { ItemTypeFilter = ItemTypes.Building });
        PanelManager.Instance.EnableScreen(PanelID.Collections);

        buildings.ApplyFilter();

        Assert.Contains("S1_Forest_House", Listed(menu));
        Assert.Equal(Catalog(i => i.ItemClass == ItemTypes.Building), Listed(menu));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FiltersMatchTypeFlagsLevelsAndUnplacedItems()
    {
        Boot.NewWorld();
        UI_Collection menu = UIMaster.CollectionMenu;
        PanelManager.Instance.EnableScreen(PanelID.Collections);

        // Decor or roads, level 0 only: the swing (level 1) is left out.
        RewardScene.FilterButton(menu, new ExposedFilterData
        {
            ItemTypeFilter = ItemTypes.Decor | ItemTypes.Road,
            UseLevelRange = true,
            LevelRange = new Vector2Int(0, 0),
        }).ApplyFilter();
        Assert.Contains("S1_Forest_Path", Listed(menu));
        Assert.DoesNotContain("S1_Forest_Swing", Listed(menu));
        Assert.Equal(Catalog(i => (i.ItemClass == ItemTypes.Decor || i.ItemClass == ItemTypes.Road) && i.LevelRestriction == 0), Listed(menu));

        // Owned buildings with one left unplaced: the placed house is left out.
        PlayFabServerStandIn.GrantPaidPurchase(WorldId, "fpp_01");
        PlayFabServerStandIn.GrantPaidPurchase(WorldId, "weekend_sale_pack");
        Refresh();
        Inventory.SetItemPlaced(Inventory.GetItemInstanceFromCatalog("S1_Forest_House").InstanceId_Hash);
        UI_InventoryFilter unplaced = RewardScene.FilterButton(menu, new ExposedFilterData { ItemTypeFilter = ItemTypes.Building, UnplacedOnly = true });
        Assert.Equal(new[] { "S1_Polar_House" }, unplaced.FilterItems().Select(i => i.ItemId).ToArray());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void CollectionShowsEveryItemAndWhatIsOwned()
    {
        Boot.NewWorld();
        UI_Collection menu = UIMaster.CollectionMenu;
        PlayFabServerStandIn.GrantPaidPurchase(WorldId, "fpp_01");
        PlayFabServerStandIn.GrantPaidPurchase(WorldId, "fpp_01");
        Refresh();

        PanelManager.Instance.EnableScreen(PanelID.Collections);

        Assert.Equal(DataLoader.ItemDatabase.GetAllItems().Count, Listed(menu).Length);
        UI_CollectionItem tree = Row(menu, "S1_Forest_Tree");
        Assert.True(Find(tree, "Owned").activeSelf);
        Assert.Equal("2", Find(tree, "Count").GetComponent<Text>().text);
        Assert.False(Find(Row(menu, "S1_Rug"), "Owned").activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- helpers ----

    /// <summary>The ids of the catalog items that match, sorted.</summary>
    static string[] Catalog(System.Func<ItemData, bool> _match)
    {
        return DataLoader.ItemDatabase.GetAllItems().Where(_match).Select(i => i.ItemId).OrderBy(id => id, System.StringComparer.Ordinal).ToArray();
    }

    /// <summary>The catalog ids of the rows the menu lists, sorted.</summary>
    static string[] Listed(UI_Collection _menu)
    {
        return Rows(_menu).Select(r => ItemOf(r).ItemId).OrderBy(id => id, System.StringComparer.Ordinal).ToArray();
    }

    static UI_CollectionItem Row(UI_Collection _menu, string _itemId)
    {
        return Rows(_menu).Single(r => ItemOf(r).ItemId == _itemId);
    }

    static List<UI_CollectionItem> Rows(UI_Collection _menu)
    {
        return Get<List<UI_CollectionItem>>(_menu, "activeItems");
    }

    /// <summary>The catalog item a row shows, found by the name on it.</summary>
    static ItemData ItemOf(UI_CollectionItem _row)
    {
        string name = Find(_row, "Name").GetComponent<Text>().text;
        return DataLoader.ItemDatabase.GetAllItems().Single(i => LocManager.instance.Get(i.DisplayName) == name);
    }
}
