/*
 * Runs the store: a filtered, paged list of purchasable items, plus the purchase flows behind it.
 * A press opens either an amount preview, for stackable placeable items, or a confirmation popup;
 * real-money items pass the parental gate first. Coin and gem purchases go to PlayFab, whose
 * result updates local currency, inventory, goals and XP. Real-money purchases go through the
 * platform store, then Google receipt validation, then an inventory refresh shown as a reward. The
 * item id, amount and callbacks of the purchase in flight live in fields that these callbacks
 * read, and the spinning blocker covers each request until a result handler hides it.
 */
using Newtonsoft.Json;
using PlayFab.ClientModels;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class UI_Store : UI_FilterableMenu
{
  /// <summary>
  /// Orders store items for the pages. If either item needs a higher level than the player has,
  /// only the level requirement decides; otherwise level, then cost, then theme break ties. At
  /// player level 5, two items that both need level 7 compare equal whatever their cost, while two
  /// level-3 items are ordered by cost.
  /// </summary>
  public class SortStore : IComparer<ItemData>
  {
    public int Compare(ItemData p1, ItemData p2)
    {
      var currentLevel = PlayerProfileManager.CurrentLevel;

      var diffTheme = p1.Theme.CompareTo(p2.Theme);
      var diffLevelReq = p1.LevelRestriction.CompareTo(p2.LevelRestriction);
      var diffCost = p1.ItemValue.CompareTo(p2.ItemValue);

      if (p1.LevelRestriction > currentLevel || p2.LevelRestriction > currentLevel)
        return diffLevelReq;

      if (diffLevelReq != 0)
        return diffLevelReq;

      if (diffCost != 0)
        return diffCost;

      return diffTheme;
    }
  }

  [Header("Weekend IAP")]
  [SerializeField] DisableOnDay weekendStoreDisabler;

  [Header("Purchase Menu")]
  [SerializeField] GameObject previewRoot = null;
  [SerializeField] GameObject amountRoot = null;
  [SerializeField] UILocLabelBase previewName = null;
  [SerializeField] Text previewCost = null;
  [SerializeField] Image previewCostType = null;
  [SerializeField] InputField previewAmount = null;

  [Header("Preview")]
  [SerializeField] UI_3DPreview preview = null;

  [Header("Tab specific")]
  [SerializeField] GameObject[] showWhenIAP = null;
  [SerializeField] GameObject[] showWhenNotIAP = null;
  [SerializeField] GameObject[] showWhenEgg = null;
  [SerializeField] GameObject[] showWhenGems = null;
  [SerializeField] GameObject[] showWhenFPP = null;
  [SerializeField] GameObject[] showWhenWeekend = null;

  [Header("VIP Specific")]
  [SerializeField] GameObject[] showWhenVIP = null;
  [SerializeField] GameObject[] showWhenNotVIP = null;

  public enum Tabs
  {
    Buildings,
    Decor,
    Clothes,
    Furniture,
    Hatchimals,
    Gems,
    FPP,
    WeekendIAP
  }

  /// <summary>
  /// Item id of the purchase in flight, which the result callbacks use to find the item and to
  /// recognise the FPP product.
  /// </summary>
  private string lastPurchasedItem = string.Empty;
  /// <summary>
  /// Units being bought. The preview panel edits it, and AcceptPurchase overwrites it with the
  /// amount passed in.
  /// </summary>
  private int cachedPreviewAmount = 1;
  private SortStore sortFunction;
  private ItemData purchasePreview;
  /// <summary>
  /// Amount times item value, recomputed by UpdatePreview and IncrementPurchase.
  /// PlayFabPurchaseSuccess replaces it with the charged cost before CompletePurchaseEffects reads
  /// it.
  /// </summary>
  private int cachedPreviewCost = 0;
  /// <summary>
  /// Tab index to select on the next OnEnable, where it is reset after use; -1 means none.
  /// </summary>
  internal int selectedTabOverride = -1;
  /// <summary>
  /// Page to open on the next OnEnable. It is applied only when above zero and below the page
  /// count, and reset to 0 either way.
  /// </summary>
  internal int selectedPageOverride = 0;
  /// <summary>
  /// Balance in the currency of the item in the preview panel, so purchasePreview has to be set
  /// before any preview method runs.
  /// </summary>
  private int currency => CurrencyManager.GetItemCount(purchasePreview.PurchaseType);
  /// <summary>
  /// Day of the month of the last weekend-store refresh. It starts at 0, which no day matches, so
  /// the first RefreshWeekendStore always refreshes.
  /// </summary>
  private int lastDayRecorded = 0;

  /// <summary>
  /// AcceptPurchase sets these for each purchase, so a new purchase replaces the callbacks of the
  /// previous one.
  /// </summary>
  private System.Action onPurchaseSuccess;
  private System.Action onPurchaseFailed;

  private List<ItemData> currentItems = new List<ItemData>();
  private GetStoreItemsResult dailyStore;

  protected override void Awake()
  {
    base.Awake();

    // Removing the handler before adding it keeps it registered at most once.
    tabs.TabSelectedEvent -= OnTabSelected;
    tabs.TabSelectedEvent += OnTabSelected;
    sortFunction = new SortStore();

    // Force an update of the preview when dragging inside the input.
    previewAmount.onValueChanged.AddListener((_newVal) => { UpdatePreview(); });
  }

  protected override void OnEnable()
  {
    // Each opening starts with the amount preview hidden and the filters at their defaults.
    previewRoot.SetActive(false);
    FilterDefaults(false);

    base.OnEnable();

    // An override from OpenOnTab or GotoShop wins. Otherwise the tab follows the environment:
    // index 3 (Furniture) indoors and index 1 (Decor) elsewhere.
    if (selectedTabOverride >= 0)
    {
      SelectTab(selectedTabOverride);
      selectedTabOverride = -1;
    }
    else if (GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Indoor)
    {
      tabs.SelectTab(3);
    }
    else
    {
      tabs.SelectTab(1);
    }

    if (selectedPageOverride > 0)
    {
      if (selectedPageOverride < pages.GetNumPages())
      {
        pages.SetPageNumber(selectedPageOverride);
      }
      selectedPageOverride = 0;
    }

    // VIP-only and non-VIP objects are toggled as opposites on each opening.
    bool isVIP = PlayerDataManager.HatchPlayerData.profileData.playerData.vipStatus == VIPStatus.Claimed;
    for (int i = 0; i < showWhenVIP.Length; i++)
    {
      showWhenVIP[i].SetActive(isVIP);
    }
    for (int i = 0; i < showWhenNotVIP.Length; i++)
    {
      showWhenNotVIP[i].SetActive(!isVIP);
    }


    UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Off, UI_MainMenu.Buttons.Currency_Visitors, true);

    // These run after the tab choice above, so an FPP tab chosen but now hidden falls back to the
    // first tab.
    RefreshFPPTab();
    RefreshWeekendStore();
  }

  public void RefreshWeekendStore()
  {
    // Compares the day of the month only: after a refresh on day 14, later calls skip it until the
    // day changes.
    if (lastDayRecorded != System.DateTime.Now.Day)
    {
      weekendStoreDisabler.Refresh();
      lastDayRecorded = System.DateTime.Now.Day;
    }
  }

  void RefreshFPPTab()
  {
    // The FPP tab shows only while FPP has not been bought and the weekend store is visible.
    bool showFPPTab = !PlayerDataManager.HatchPlayerData.playerPrefs.purchasedFPP
     && UI_TimeCountdownManager.IsWeekendStoreVisible();

    tabs.SetTabActive((int)Tabs.FPP, showFPPTab);

    if (!showFPPTab && tabs.SelectedTab == tabs.Tabs[(int)Tabs.FPP])
    {
      // When the FPP tab is hidden while selected the first tab is forced, so a hidden tab cannot
      // stay selected.
      SelectTab(0);
    }
  }

  //STATIC

  private static void NotEnoughPopup(LocIDs _title, LocIDs _desc, PanelID _comingFrom = PanelID.None)
  {
    // Yes sends the player to the gems tab through GotoShop; No has no action.
    Popup.PopupInfoYesNo popup = new Popup.PopupInfoYesNo(_data =>
    {
      GotoShop();
    }, null)
    {
      titleLabelsID = _title,
      messageLabelsID = _desc
    };
    UIMaster.PopupManager.PopupOrQueue(popup);

    // The screen that ran short of currency is closed after the popup is queued.
    if (_comingFrom != PanelID.None)
    {
      PanelManager.Instance.DisableScreen(_comingFrom);
    }
  }

  public static void NotEnoughCoinsPopup(PanelID _comingFrom = PanelID.None)
  {
    NotEnoughPopup(LocIDs.Popup_NoMoney_Title, LocIDs.Popup_NoMoney_Description, _comingFrom);
  }

  public static void NotEnoughGemPopup(PanelID _comingFrom = PanelID.None)
  {
    NotEnoughPopup(LocIDs.Popup_NoGems_Title, LocIDs.Popup_NoGems_Description, _comingFrom);
  }

  static void GotoShop()
  {
    if (PanelManager.Instance.IsScreenEnabled(PanelID.Goals))
    {
      PanelManager.Instance.NavigateBack();
    }

    // Tab 5 is Gems. An open store switches tab directly. A closed store first has any pending
    // Customise changes applied, then gets the index as selectedTabOverride, which its OnEnable
    // consumes.
    if (PanelManager.Instance.IsScreenEnabled(PanelID.Store))
    {
      UIMaster.StoreScreen.SelectTab(5);
    }
    else
    {
      if (PanelManager.Instance.IsScreenEnabled(PanelID.Customise))
      {
        UIMaster.CustomiseScreen.Apply();
      }

      UIMaster.StoreScreen.selectedTabOverride = 5;
      PanelManager.Instance.EnableScreen(PanelID.Store);
    }
  }

  //PUBLIC METHODS

  public void OpenOnTab(Tabs _tab)
  {
    // The override takes effect in OnEnable, so it only changes the tab when enabling actually
    // runs OnEnable; ShowIAPTab selects the tab directly when the store is already shown.
    selectedTabOverride = (int)_tab;
    PanelManager.Instance.EnableScreenInstant(PanelID.Store);
  }

  public void PurchaseItemPressed(ItemData _item)
  {
    // Stackable items with a placement resource get the amount preview; everything else goes
    // straight to a confirmation popup for a single unit.
    if (_item.IsStackable && _item.PlacementData != null && !string.IsNullOrEmpty(_item.PlacementData.ItemObjectResource))
    {
      ShowPurchasePreview(_item);
    }
    else
    {
      CheckShowPurchasePopup(_item);
    }
  }

  void ShowPurchasePreview(ItemData _item)
  {
    previewRoot.SetActive(true);
    purchasePreview = _item;
    previewName.SetTextDirectly(LocManager.instance.Get(_item.DisplayName));
    cachedPreviewAmount = 1;
    // The amount controls are hidden for unlimited resources, so those stay at the amount of 1 set
    // above.
    amountRoot.SetActive(_item.IsStackable && !_item.IsUnlimitedResource);
    preview.SetItemPreview(_item);
    UpdatePreview();
  }

  void CheckShowPurchasePopup(ItemData _item)
  {
    // Coin and gem prices show ItemValue. Real-money prices show the store's cost text and appear
    // only after the parental gate succeeds. Any other currency shows nothing.
    switch (_item.PurchaseType)
    {
      case Currency.Coins:
      case Currency.Gems:
        ShowPurchasePopupNow(_item, _item.ItemValue.ToString());
        break;
      case Currency.RealMoney:
        UIMaster.ParentalGate.Show(() =>
        {
          ShowPurchasePopupNow(_item, GameMaster.IAPManager.GetCostText(_item.ItemId));
        });
        break;
    }
  }

  void ShowPurchasePopupNow(ItemData _item, string _costValue)
  {
    // Confirming buys one unit through AcceptPurchase with no extra callbacks.
    UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfoYesNo(popupReturnData =>
    {
      AcceptPurchase(_item);
    }, null)
    {
      titleLabelsID = LocIDs.Store_PurchaseConfirmation_Title,
      messageLabelsID = LocIDs.Store_PurchaseConfirmation_Body,
      messageSubstrings = new[] { LocManager.instance.Get(_item.DisplayName), _costValue, CurrencyManager.GetLocalisedCurrency(_item.PurchaseType) }
    });
  }

  public void AcceptPurchasePressed()
  {
    // Compares the balance with cachedPreviewCost as last computed by UpdatePreview. Every
    // currency other than gems gets the coins popup.
    if (currency >= cachedPreviewCost)
    {
      AcceptPurchase(purchasePreview, cachedPreviewAmount);
    }
    else
    {
      previewRoot.SetActive(false);
      // The message of the item's own currency.
      if (purchasePreview.PurchaseType == Currency.Gems)
      {
        NotEnoughGemPopup();
      }
      else
      {
        NotEnoughCoinsPopup();
      }
    }
  }

  public void AcceptPurchase(ItemData _item, int _amount = 1, System.Action _success = null, System.Action _failed = null)
  {
    // These fields carry the purchase into the result callbacks, which receive no item argument.
    lastPurchasedItem = _item.ItemId;
    cachedPreviewAmount = _amount;
    onPurchaseSuccess = _success;
    onPurchaseFailed = _failed;
    previewRoot.SetActive(false);

    // Real money is bought through the platform store and then validated with PlayFab. Coins and
    // gems are bought from PlayFab directly with the chosen amount.
    if (_item.PurchaseType == Currency.RealMoney)
    {
      UIMaster.SpinningBlocker.Show();
      IAPManager.BuyProduct(_item.ItemId, IAPPurchaseSuccess, IAPPurchaseFailed);
    }
    else
    {
      UIMaster.SpinningBlocker.Show();
      GameMaster.PlayFabManager.PurchaseItem(_item.ItemId, cachedPreviewAmount, _item.IsConsumable, string.Empty, PlayFabPurchaseSuccess, PlayFabPurchaseFailed);
    }
  }

  void IAPPurchaseSuccess(string _productId, Product _product)
  {
    // The receipt is unwrapped twice: its Payload is itself JSON holding the Google Play data and
    // signature that validation needs.
    var wrapper = JsonConvert.DeserializeObject<IAPManager.IAPReceipt>(_product.receipt);
    var payload = JsonConvert.DeserializeObject<IAPManager.GooglePlayIAPPayload>(wrapper.Payload);
    var itemDef = GameMaster.InventoryManager.GetItemDefaults(_productId);

    var priceString = _product.metadata.localizedPriceString;
    // Keeps only the digits of the localised price, so "$4.99" becomes 499 and "1.234,50 €"
    // becomes 123450.
    var priceNum = uint.Parse(new string(priceString.Where(char.IsDigit).ToArray()));

    GameMaster.PlayFabManager.ValidatePurchase_Google(
        _product.metadata.isoCurrencyCode,
        priceNum,
        payload.json,
        payload.signature,
        _product.definition.type == ProductType.Consumable,
        OnValidatePurchaseSuccess,
        OnValidatePurchaseFailed);
  }

  void OnValidatePurchaseSuccess(ValidatePurchaseResult _result)
  {
    // The FPP product also sets a PlayerPrefs flag, hides its tab and pushes that section before
    // the inventory refresh. If the push fails, the inventory is not refreshed.
    if (lastPurchasedItem == "fpp_01")
    {
      PlayerDataManager.HatchPlayerData.playerPrefs.purchasedFPP = true;
      RefreshFPPTab();
      PlayerDataManager.PushPlayerData(playerDataPushSections: "PlayerPrefs", _doReset: false, _onSuccess: _r =>
      {
        GameMaster.PlayFabManager.RefreshInventory(RefreshInventoryAfterIAPSuccess, RefreshInventoryAfterIAPFailed);
      }, MarkFPPPurchaseFailed);
    }
    else
    {
      GameMaster.PlayFabManager.RefreshInventory(RefreshInventoryAfterIAPSuccess, RefreshInventoryAfterIAPFailed);
    }
  }

  void RefreshInventoryAfterIAPSuccess(GetInventoryResult _r)
  {
    RewardResult rewardResult = new RewardResult();
    // Differences in the fresh inventory and currencies are gathered into one reward before
    // RetrievedInventoryFromPlayFab is given the result.
    GameMaster.InventoryManager.DetermineInventoryDifferencesAsReward(_r.inventory, ref rewardResult);
    CurrencyManager.DetermineDifferenceAsReward(_r.virtualCurrencies, ref rewardResult);
    GameMaster.InventoryManager.RetrievedInventoryFromPlayFab(_r, false);
    UIMaster.SpinningBlocker.Hide();

    // The gathered differences are queued and shown as a ConsumeItem reward, with
    // CheckForForceConsumeItems passed as the shown action.
    RewardManager.QueueReward(RewardReason.ConsumeItem, (RewardRequest)rewardResult);
    RewardManager.ShowNextReward(RewardReason.ConsumeItem, _shownAction: GameMaster.InventoryManager.CheckForForceConsumeItems);
  }

  void RefreshInventoryAfterIAPFailed(HatchiPlayFabError _e)
  {
    UIMaster.SpinningBlocker.Hide();
    HatchiErrorUtils.DisplayError(_e);
    onPurchaseFailed?.Invoke();
  }

  void OnValidatePurchaseFailed(HatchiPlayFabError _e)
  {
    UIMaster.SpinningBlocker.Hide();
    HatchiErrorUtils.DisplayError(_e);
    onPurchaseFailed?.Invoke();
  }

  void IAPPurchaseFailed(string _productId)
  {
    // Here no error is displayed; the blocker is hidden and the failure callback runs.
    UIMaster.SpinningBlocker.Hide();
    onPurchaseFailed?.Invoke();
  }

  void MarkFPPPurchaseFailed(HatchiPlayFabError _e)
  {
    UIMaster.SpinningBlocker.Hide();
    HatchiErrorUtils.DisplayError(_e);
    onPurchaseFailed?.Invoke();
  }

  void PlayFabPurchaseSuccess(HatchiPurchaseItemResult _purchaseResult)
  {
    var item = GameMaster.InventoryManager.GetItemDefaults(lastPurchasedItem);
    // The charged cost is deducted locally under the PlayFabIgnored reason, in the currency of the
    // item found by lastPurchasedItem.
    CurrencyManager.AddItem(item.PurchaseType, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, -_purchaseResult.purchaseCost);

    // A bundle is queued as a reward and added to the account. A single item goes to the inventory
    // with the amount bought, and only that path runs CompletePurchaseEffects.
    if (_purchaseResult.bundleReward != null)
    {
      RewardManager.QueueReward(RewardReason.None, (RewardRequest)_purchaseResult.bundleReward, true);
      _purchaseResult.bundleReward.AddItemsToAccount();
    }
    else if (_purchaseResult.item != null)
    {
      GameMaster.InventoryManager.AddedFromPlayFab(_purchaseResult.item, _purchaseResult.amountPurchased, true);
      var itemDef = GameMaster.InventoryManager.GetItemDefaults(_purchaseResult.item.ItemId);
      // The goals and XP count what was paid, which the popup path never previewed.
      cachedPreviewCost = _purchaseResult.purchaseCost;
      CompletePurchaseEffects(itemDef);
    }

    UIMaster.SpinningBlocker.Hide();
  }

  void CompletePurchaseEffects(ItemData _item)
  {
    // Goal progress counts currency spent; real-money items advance neither goal.
    switch (_item.PurchaseType)
    {
      case Currency.Coins:
        GoalSystem.ProgressGoals(Goal.GoalTypes.SpendCoins, cachedPreviewCost);
        break;
      case Currency.Gems:
        GoalSystem.ProgressGoals(Goal.GoalTypes.SpendGems, cachedPreviewCost);
        break;
    }

    AudioController.Play("UI_Purchase");

    UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo
    {
      popupId = Popup.PopupIDs.PurchaseSuccessful,
      titleLabelsID = LocIDs.Store_PurchaseSuccess_Title,
      messageLabelsID = LocIDs.Store_PurchaseSuccess_Body,
      messageSubstrings = new[] { LocManager.instance.Get(_item.DisplayName), cachedPreviewAmount.ToString() }
    });

    // XP scales with the cost and the cast truncates: a cost of 30 at 0.5 gives 15, and at 0.02 it
    // gives 0.
    int xPGain = (int)(cachedPreviewCost * DataLoader.GlobalSettings.XPPerPurchaseCost);
    GameMaster.PlayerProfileManager.AddXP(xPGain, CurrencyManager.CurrencyModifyReasons.StorePurchase);

    // FilterDefaults rebuilds the list, so the page number is saved and restored around it to keep
    // the player on the same page.
    if (PanelManager.Instance.IsScreenEnabled(PanelID.Store))
    {
      var currentPage = pages.PageNo;
      FilterDefaults(false);
      pages.SetPageNumber(currentPage);
    }

    if (pages.Initted)
      pages.ResetPage(true);

    onPurchaseSuccess?.Invoke();
  }

  void PlayFabPurchaseFailed(HatchiPlayFabError _error)
  {
    UIMaster.SpinningBlocker.Hide();
    HatchiErrorUtils.DisplayGenericCategorizedError(_error);
    DeclinePurchase();
  }

  public void DeclinePurchase()
  {
    previewRoot.SetActive(false);
    AudioController.Play("UI_Off");
  }

  public void IncrementPurchase()
  {
    // The amount wraps around. With ItemValue 50 and a balance of 120, going from 2 to 3 costs
    // 150, which is more than the balance, so the amount returns to 1 and UpdatePreview sets the
    // cost to 50.
    cachedPreviewAmount++;
    cachedPreviewCost = cachedPreviewAmount * (int)purchasePreview.ItemValue;

    if (currency < cachedPreviewCost)
      cachedPreviewAmount = 1;

    UpdatePreview();
  }

  public void DecrementPurchase()
  {
    // At one unit the press does nothing, so the amount never drops below 1.
    if (cachedPreviewAmount <= 1)
      return;

    cachedPreviewAmount--;
    if (cachedPreviewAmount < 1)
    {
      cachedPreviewAmount = currency < (int)purchasePreview.ItemValue ? 1 : currency / (int)purchasePreview.ItemValue;
    }
    UpdatePreview();
  }

  private void UpdatePreview()
  {
    // Setting the text raises the field's onValueChanged listener from Awake, which calls this
    // again. That second pass writes the same text, so it goes no further.
    previewAmount.text = cachedPreviewAmount.ToString();
    cachedPreviewCost = cachedPreviewAmount * (int)purchasePreview.ItemValue;
    previewCost.text = cachedPreviewCost.ToString();
    previewCostType.sprite = CurrencyManager.GetCurrencySprite(purchasePreview.PurchaseType);
    // Red marks an amount the balance cannot cover; AcceptPurchasePressed then refuses it with a
    // not-enough popup.
    previewCost.color = currency < cachedPreviewCost ? Color.red : Color.white;
  }

  public override void SetFilterData(ExposedFilterData _filterData)
  {
    // Whatever filter the caller passes is forced to purchasable items only.
    _filterData.PurchasableOnly = true;
    base.SetFilterData(_filterData);
  }

  protected override IComparer<ItemData> GetSortFunction_Defaults()
  {
    return sortFunction;
  }

  public override void OnRefresh(List<ItemData> _items, bool _fullRefresh)
  {
    base.OnRefresh(_items, _fullRefresh);
    // Kept for GetPagesItemCount and PopulatePagesItem, which build page cells by index.
    currentItems = _items;
    pages.ResetPage(_fullRefresh);
  }

  void OnTabSelected(UITab _tab, int _tabIndex)
  {
    bool isHatchimalTab = _tabIndex == (int)UI_Store.Tabs.Hatchimals;
    bool isGemsTab = _tabIndex == (int)UI_Store.Tabs.Gems;
    bool isFPPTab = _tabIndex == (int)UI_Store.Tabs.FPP;
    bool isWeekendTab = _tabIndex == (int)Tabs.WeekendIAP;
    // Hatchimals, Gems, FPP and WeekendIAP count as IAP tabs: showWhenIAP objects appear on those
    // four tabs and showWhenNotIAP objects on the rest.
    bool isStoreTab = isHatchimalTab || isGemsTab || isFPPTab || isWeekendTab;

    for (int i = 0; i < showWhenEgg.Length; i++)
    {
      showWhenEgg[i].SetActive(isHatchimalTab);
    }

    for (int i = 0; i < showWhenGems.Length; i++)
    {
      showWhenGems[i].SetActive(isGemsTab);
    }

    for (int i = 0; i < showWhenFPP.Length; i++)
    {
      showWhenFPP[i].SetActive(isFPPTab);
    }

    for (int i = 0; i < showWhenIAP.Length; i++)
    {
      showWhenIAP[i].SetActive(isStoreTab);
    }

    for (int i = 0; i < showWhenWeekend.Length; i++)
    {
      showWhenWeekend[i].SetActive(isWeekendTab);
    }

    for (int i = 0; i < showWhenNotIAP.Length; i++)
    {
      showWhenNotIAP[i].SetActive(!isStoreTab);
    }
  }

  void GetDailyStoreSuccess(GetStoreItemsResult _result)
  {
    UIMaster.SpinningBlocker.Hide();
    dailyStore = _result;
    for (int i = 0; i < dailyStore.Store.Count; i++)
    {
    }
  }

  void GetDailyStoreFailed(HatchiPlayFabError _e)
  {
    UIMaster.SpinningBlocker.Hide();
    HatchiErrorUtils.DisplayError(_e);
  }

  public void ShowIAPTab(bool _startOnPremiumPage)
  {
    // Page 1 is chosen when starting on the premium page. It is applied on the next OnEnable if
    // the page count allows.
    selectedPageOverride = _startOnPremiumPage ? 1 : 0;
    if (PanelManager.Instance.IsScreenEnabled(PanelID.Store))
    {
      SelectTab((int)UI_Store.Tabs.Gems);
    }
    else
    {
      OpenOnTab(UI_Store.Tabs.Gems);
    }
  }

  public override void PopulatePagesItem(GameObject _instance, int _itemIndex)
  {
    var btn = _instance.GetComponent<UI_StoreButton>();
    // Each cell gets no callback and the item at the same index in currentItems.
    btn.Init(new UI_ButtonBase.ButtonInitData(null, currentItems[_itemIndex]));
  }

  public override int GetPagesItemCount()
  {
    return currentItems.Count;
  }
}
