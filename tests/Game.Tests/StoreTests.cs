using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

/// <summary>The store jobs: buying with coins or gems, buying with real money, and opening the store on a tab.</summary>
public class StoreTests : GameTest
{
    static UI_Store OpenStore(UI_Store.Tabs _tab)
    {
        Boot.NewWorld();
        EconomyScene.Build();
        UIMaster.StoreScreen.OpenOnTab(_tab);
        EngineHost.Step();
        return UIMaster.StoreScreen;
    }

    [Fact]
    public void BuyingTwoTreesTakesTheirCoinsAndGivesThemAndXP()
    {
        UI_Store store = OpenStore(UI_Store.Tabs.Decor);

        // Trees (50 coins) can be bought by the amount: two of them.
        EconomyScene.ButtonFor("S1_Forest_Tree").Purchase();
        store.IncrementPurchase();
        store.AcceptPurchasePressed();
        EconomyScene.RunUntilIdle();

        Assert.Equal(400, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.True(GameMaster.InventoryManager.FindItemWithDefaultID("S1_Forest_Tree", out InventoryItem tree));
        Assert.Equal(2, tree.AmountOwned);
        Assert.Equal(25, PlayerProfileManager.CurrentXP);
        Assert.Equal(100, GoalSystem.FindGoal("SpendCoins_1").CurrentAmount);
        Assert.Equal(Popup.PopupIDs.PurchaseSuccessful, ShownPopup().popupId);
        Assert.Equal(400, Server.VirtualCurrency["CO"]);
        Assert.Equal(2, Server.Inventory.Single(i => i.ItemId == "S1_Forest_Tree").RemainingUses);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheNextPageButtonTurnsToTheTabsFurtherItems()
    {
        UI_Store store = OpenStore(UI_Store.Tabs.Decor);
        UI_ScrollPages pages = Get<UI_ScrollPages>(store, "pages");
        Assert.Null(EconomyScene.ButtonFor("S1_Forest_Swing"));

        // The page changes as the page's turning-off animation ends.
        Get<UnityEngine.UI.Button>(pages, "nextPageButton").onClick.Invoke();
        EngineHost.Run(1f);

        Assert.Equal(1, pages.PageNo);
        Assert.NotNull(EconomyScene.ButtonFor("S1_Forest_Swing"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AnItemWithNoAmountChoiceIsBoughtThroughTheConfirmPopupAndGivesXPForItsPrice()
    {
        UI_Store store = OpenStore(UI_Store.Tabs.Hatchimals);

        // The egg (50 gems), shown on its tab, has no model to preview: a popup asks to confirm.
        Assert.True(Get<UI_ScrollPages>(store, "pages").gameObject.activeInHierarchy);
        EconomyScene.ButtonFor("egg_mystery").Purchase();
        Assert.Equal(Popup.PopupIDs.YesNo, ShownPopup().popupId);
        TapPopup();
        EconomyScene.RunUntilIdle();

        Assert.Equal(10, CurrencyManager.GetItemCount(Currency.Gems));
        Assert.Equal(10, Server.VirtualCurrency["GE"]);
        Assert.True(GameMaster.InventoryManager.FindItemWithDefaultID("egg_mystery", out _));
        Assert.Equal(12, PlayerProfileManager.CurrentXP);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>The Gems tab's button for a real-money product, tapped; the parental gate opens.</summary>
    static void TapProduct(string _productId)
    {
        OpenStore(UI_Store.Tabs.Gems);
        UI_ScrollPages page = Get<UI_ScrollPages>(Get<GameObject[]>(UIMaster.StoreScreen, "showWhenGems")[0].GetComponent<UI_IAP_Page>(), "scrollPage");
        page.GetRootsOnPage<UI_StoreIAPButton>().Single(b => b.itemData.ItemId == _productId).Purchase();
    }

    [Fact]
    public void BuyingGemsForMoneyPassesTheGateAndEndsUnpaid()
    {
        TapProduct("gems_tiny");
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.ParentalGate));
        EnterYear(System.DateTime.Now.Year - 30);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.ParentalGate));
        Assert.Equal(LocIDs.Store_PurchaseConfirmation_Body, PopupMessage());
        // The store's price is the catalog's: 99 US cents.
        Assert.Contains(" $0.99 ", Text(Get<UILocLabelBase>(ShownPopup(), "messageText")));
        TapPopup();
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));

        // The store takes no payment: the purchase fails and nothing is given.
        EconomyScene.RunUntilIdle();
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(60, CurrencyManager.GetItemCount(Currency.Gems));
        Assert.Equal(60, Server.VirtualCurrency["GE"]);
        Assert.Empty(Server.Inventory);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void APaidPurchaseWhoseReceiptIsRefusedShowsAnErrorAndGivesNothing()
    {
        TapProduct("gems_tiny");
        EnterYear(System.DateTime.Now.Year - 30);
        TapPopup();

        // Paid: the receipt goes to the server, which can't validate it.
        Assert.Equal(UnityEngine.Purchasing.PurchaseProcessingResult.Complete, UnityEngine.Purchasing.UnityPurchasing.TestCompletePurchase("gems_tiny"));
        EconomyScene.RunUntilIdle();

        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(Popup.PopupIDs.NetworkError, ShownPopup().popupId);
        Assert.Equal(60, CurrencyManager.GetItemCount(Currency.Gems));
        Assert.Equal(60, Server.VirtualCurrency["GE"]);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Rewards));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void APaidPurchaseWhoseReceiptIsValidatedGivesItsGemsAndShowsThem()
    {
        TapProduct("gems_tiny");
        EnterYear(System.DateTime.Now.Year - 30);
        TapPopup();

        // Paid, and the server takes the receipt: the pack's gems come in with the inventory refresh.
        PlayFab.Server.PlayFabServerStandIn.TestAcceptNextReceipt();
        UnityEngine.Purchasing.UnityPurchasing.TestCompletePurchase("gems_tiny");
        EconomyScene.RunUntilIdle();

        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(110, Server.VirtualCurrency["GE"]);
        Assert.Equal(110, CurrencyManager.GetItemCount(Currency.Gems));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Rewards));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void NotEnoughCoinsIsRefusedBeforeTheServerAndLeadsToTheGemsTab()
    {
        UI_Store store = OpenStore(UI_Store.Tabs.Buildings);

        // A second house (300 each, 500 coins) is more than the coins: the amount goes back to one.
        EconomyScene.ButtonFor("S1_Forest_House").Purchase();
        store.IncrementPurchase();
        store.AcceptPurchasePressed();
        EconomyScene.RunUntilIdle();
        Assert.Equal(200, Server.VirtualCurrency["CO"]);
        TapPopup();

        // Another one is refused here, and the popup's button goes to the Gems tab.
        EconomyScene.ButtonFor("S1_Forest_House").Purchase();
        store.AcceptPurchasePressed();
        EconomyScene.RunUntilIdle();
        Assert.Equal(LocIDs.Popup_NoMoney_Description, PopupMessage());
        TapPopup();

        Assert.Equal(200, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(200, Server.VirtualCurrency["CO"]);
        Assert.Equal(1, Server.Inventory.Single(i => i.ItemId == "S1_Forest_House").RemainingUses);
        Assert.Equal(UI_Store.Tabs.Gems.ToString(), Get<UITabGroup>(store, "tabs").SelectedTab.name);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheGemsButtonOpensTheStoreOnTheGemsTab()
    {
        Boot.NewWorld();
        EconomyScene.Build();
        // Bought the first-purchase pack: its tab is hidden, on any day.
        PlayerDataManager.HatchPlayerData.playerPrefs.purchasedFPP = true;

        UIMaster.CurrencyBar.OnGemsPressed();
        EngineHost.Step();

        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Store));
        Assert.Equal(UI_Store.Tabs.Gems.ToString(), Get<UITabGroup>(UIMaster.StoreScreen, "tabs").SelectedTab.name);
        Assert.True(Get<GameObject[]>(UIMaster.StoreScreen, "showWhenGems")[0].activeSelf);

        // Its Close leaves it for the main menu.
        Find(UIMaster.StoreScreen, "Close").GetComponent<SuperButton>().onClick.Invoke();
        EngineHost.Run(0.5f);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Store));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheCurrencyButtonsLeaveTheStoreShutOverTheGoals()
    {
        Boot.NewWorld();
        EconomyScene.Build();
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Goals);

        UIMaster.CurrencyBar.OnCoinsPressed();
        UIMaster.CurrencyBar.OnGemsPressed();

        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Store));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Goals));
        Assert.Equal(0, Debug.ErrorCount);
    }
}
