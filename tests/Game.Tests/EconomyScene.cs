using System.Linq;
using UnityEngine;
using static BaseScene;
using static Scene;

/// <summary>
/// What the store and progression tests need around the Base scene's store, goals and level
/// screens: quicker coins, a building with its upgrader and money generator, and the player's
/// steps on the store.
/// </summary>
public static class EconomyScene
{
    /// <summary>The coins that buildings drop collecting themselves after a second instead of five.</summary>
    public static void Build()
    {
        Set(GameMaster.Flyout3DManager, "defaultFlyoutInfo", new FlyoutData { lifetime = 1f });
    }

    /// <summary>
    /// A building placed in the world, as far as its upgrade and coins go: its upgrader (a house's,
    /// or another kind's) and a house's money generator, which the pets' interaction point gives
    /// coins, loaded as the item's save data names them.
    /// </summary>
    public static PlacementItemLandscape Building(UpgradeTypes _upgrade = UpgradeTypes.House, string _upgraderId = "house-upgrader", string _generatorId = "house-coins")
    {
        GameObject go = Child("Building", null, false);
        Set(Add<ItemUpgrade>(go), "upgradeType", _upgrade);
        Set(Add<MoneyGenerator>(go), "_type", GenerateCurrencyTypes.House);
        Add<RoamingInteractionObject>(go);
        PlacementItemLandscape building = Add<PlacementItemLandscape>(go);
        go.SetActive(true);
        building.Upgrader.Init(_upgraderId);
        building.MoneyGenerator.Init(_generatorId);
        return building;
    }

    // ---- the player's taps ----

    /// <summary>The store button showing this catalog item on the current page, or null.</summary>
    public static UI_StoreButton ButtonFor(string _itemId)
    {
        UI_ScrollPages pages = Get<UI_ScrollPages>(UIMaster.StoreScreen, "pages");
        return pages.GetRootsOnPage<UI_StoreButton>()?.FirstOrDefault(b => b.itemData != null && b.itemData.ItemId == _itemId);
    }

    /// <summary>Runs frames until the server's answer is in and the spinner is gone.</summary>
    public static void RunUntilIdle()
    {
        EngineHost.Step();
        EngineHost.RunUntil(() => !PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker), 5f);
        EngineHost.Step();
    }
}
