/*
 * Runs a developer debug panel: it opens and closes the menu and its submenus, keeps a rolling
 * console log, and offers buttons that change game state through managers and server calls. Each
 * server action shows the SpinningBlocker before it calls, and both its success and its failure
 * handler hide it again. HatchingMinigame and SkipTutorial share the free-egg request in
 * AttemptFreeEgg and differ only in what they do once the egg is granted.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MeldaRia;

public class UI_Debug : MonoBehaviour {
    
    [Header("Settings")]
    [SerializeField] private bool startVisible = false;

    [Header("Hierarchy")]
    [SerializeField] private GameObject menuHierarchy = null;
    [SerializeField] private GameObject debugButtonContentHierarchy = null;

    [SerializeField] private GameObject inventoryMenuButton = null;
    [SerializeField] private GameObject cameraMenuButton = null;
    [SerializeField] private GameObject minigameMenuButton = null;

    /// <summary>
    /// ToggleSubMenu treats these as a group where at most one is open.
    /// </summary>
    [SerializeField] private GameObject[] allSubmenus = null;

    [SerializeField] private Text playFabIDLabel = null;
    /// <summary>
    /// These are shown only while the FTUE screen is enabled, and this is checked again each time
    /// the menu is shown.
    /// </summary>
    [SerializeField] private GameObject[] enableDuringFTUE = null;

    [Header("Console")]
    [SerializeField] private Text consoleText = null;

    private Color debugButtonVisibleColor;

    /// <summary>
    /// The console keeps at most this many lines; each new line past the limit drops the oldest
    /// one.
    /// </summary>
    [SerializeField] private int maxConsoleEntries = 17;
    private System.Collections.Generic.List<string> consoleStringList = new System.Collections.Generic.List<string>();
    private StringBuilder stringBuilder = new StringBuilder();

    private void Start() {
        // startVisible is set to false before the comparison, so the button content is hidden at
        // start whenever it is active. The toggle writes to the console, so consoleText must
        // already be assigned.
        startVisible = false;
        if (startVisible != debugButtonContentHierarchy.activeSelf) {
            ToggleDebugButtonVisibility();
        }
    }

    /// <summary>
    /// Closes every submenu on each call. When the menu is shown, the minigame and inventory
    /// buttons are hidden while the title screen is active, and the camera button appears only when
    /// PinchZoom exists. The PlayFab id label keeps its old text if there are no login details.
    /// </summary>
    public void ShowDebugMenu(bool _visible) {
        menuHierarchy.SetActive(_visible);
        ToggleSubMenu(null);

        if (_visible) {
            bool canShowOutdoorItems = !UIMaster.TitleScreen.gameObject.activeSelf;
            minigameMenuButton.SetActive(canShowOutdoorItems);
            inventoryMenuButton.SetActive(canShowOutdoorItems);
            cameraMenuButton.SetActive(GameMaster.PinchZoom != null);
            if (GameMaster.PlayFabManager.LoginDetails != null) {
                playFabIDLabel.text = GameMaster.PlayFabManager.LoginDetails.playFabId;
            }

            for (int i = 0; i < enableDuringFTUE.Length; i++) {
                enableDuringFTUE[i].SetActive(PanelManager.Instance.IsScreenEnabled(PanelID.FTUE));
            }
        }
    }

    public void ToggleDebugMenu() {
        ShowDebugMenu(!menuHierarchy.activeSelf);
    }

    /// <summary>
    /// The submenu passed in flips its state and every other submenu closes, so clicking an open
    /// submenu closes it. Passing null closes them all.
    /// </summary>
    public void ToggleSubMenu(GameObject _submenuToShow) {
        for (int i = 0; i < allSubmenus.Length; ++i) {
            GameObject sub = allSubmenus[i];
            if (sub == _submenuToShow) {
                sub.SetActive(!sub.activeSelf);
            } else {
                sub.SetActive(false);
            }
        }
    }

    public void CloseAllSubMenus() {
        ToggleSubMenu(null);
    }

    public void ToggleDebugButtonVisibility() {
        debugButtonContentHierarchy.SetActive(!debugButtonContentHierarchy.activeSelf);
        AddToLog("Button visibility now " + debugButtonContentHierarchy.activeSelf);
    }

    public void ToggleFrameRateCounter() {
    }

    public void ToggleDemoProfile() {
    }

    /// <summary>
    /// Wipes the save for the current account and every PlayerPrefs key, then returns to the menu.
    /// </summary>
    public void DeleteOfflineData() {
        // Force Delete all player data
        SaveDataHandler.DeleteSaveDataImmediate(SaveDataHandler.CurrentUserAccountName);
        PlayerPrefs.DeleteAll();

        SceneHandlingManager.ReturnToMenu();

    }

    public void ReturnToTitleScreen() {
        SceneHandlingManager.ReturnToMenu();
    }

    public void Toggle3DCamera() {
        GameMaster.PinchZoom.gameObject.SetActive(!GameMaster.PinchZoom.gameObject.activeSelf);
    }

    /// <summary>
    /// With the limit of 17, adding an 18th line drops the first one. The whole text is rebuilt on
    /// each call, and every line ends with a newline.
    /// </summary>
    public void AddToLog(string _text, bool _clearLog = false) {


        if (_clearLog) {
            consoleStringList.Clear();
        }
        consoleStringList.Add(_text);
        if (consoleStringList.Count > maxConsoleEntries) {
            consoleStringList.RemoveAt(0);
        }

        stringBuilder.Clear();

        for (int i = 0; i < consoleStringList.Count; i++) {
            stringBuilder.Append(consoleStringList[i]);
            stringBuilder.Append("\n");
        }
        consoleText.text = stringBuilder.ToString();

    }

    /// <summary>
    /// Unlike the other minigame buttons, this one leaves the debug menu open.
    /// </summary>
    public void EggSitting() {
        MinigameManager.LoadAndPlayMinigame(MinigameTypes.EggSitting);
        AddToLog("Egg Sitting loaded");
    }

    public void DanceParty() {
        ShowDebugMenu(false);
        MinigameManager.LoadAndPlayMinigame(MinigameTypes.DanceParty);
        AddToLog("Dance party loaded");
    }

    public void FruitCatching() {
        ShowDebugMenu(false);
        MinigameManager.LoadAndPlayMinigame(MinigameTypes.FruitCatching);
        AddToLog("Fruit Catching loaded");
    }
    
    public void MaxPlayerLevel() {
        GameMaster.PlayerProfileManager.AddXP(999999999, CurrencyManager.CurrencyModifyReasons.Debug);
    }

    /// <summary>
    /// Hatches the free egg: the server grants it once per player, then the hatching minigame
    /// plays it out.
    /// </summary>
    public void HatchingMinigame() {
        ShowDebugMenu(false);
        UIMaster.SpinningBlocker.Show(LocIDs.None);
        AttemptFreeEgg(SpecialCodeRedeemed);
    }

    /// <summary>
    /// Asks the server for the free egg; once it is taken the code screen no longer offers it, as
    /// after the code screen's own free hatch.
    /// </summary>
    private void AttemptFreeEgg(System.Action<AttemptHatchResult> _redeemed) {
        GameMaster.PlayFabManager.AttemptNoCodeHatch(_result => {
            // The flag is set only on success and before the caller's handler runs; a failure goes
            // to SpecialCodeFailed instead.
            PlayerDataManager.HatchPlayerData.miscData.openedFTUEEgg = true;
            _redeemed(_result);
        }, SpecialCodeFailed);
    }

    private void SpecialCodeRedeemed(AttemptHatchResult _result) {
        UIMaster.SpinningBlocker.Hide();

        // The granted rewards go straight into the egg hatch.
        MinigameManager.GoToEggHatch(_result.rewards, false);
    }

    private void SpecialCodeFailed(HatchiPlayFabError _error) {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayGenericCategorizedError(_error);
    }

    /// <summary>
    /// At or below 1073741824 (2^30), adds the larger of the current count and 100: 0 becomes 100
    /// and 500 becomes 1000. Above that, it adds int.MaxValue - current - 1, so the total ends at
    /// 2147483646 and the int sum does not overflow.
    /// </summary>
    public void DoubleCoins() {
        int currentCoins = CurrencyManager.GetItemCount(Currency.Coins);

        int coinsToAdd;
        if (currentCoins > 1073741824f) {
            //Trying to add too many coins
            coinsToAdd = int.MaxValue - currentCoins - 1;
        } else {
            //Add double coins up to cap of 2 billion
            coinsToAdd = Mathf.Max(currentCoins, 100);
        }

        CurrencyManager.AddItem(Currency.Coins, CurrencyManager.CurrencyModifyReasons.Debug, coinsToAdd);

        AddToLog("Added " + coinsToAdd + " coins. Total now = " + CurrencyManager.GetItemCount(Currency.Coins));
    }

    /// <summary>
    /// Same rule as DoubleCoins, applied to gems.
    /// </summary>
    public void DoubleGems() {
        int currentGems = CurrencyManager.GetItemCount(Currency.Gems);

        int gemsToAdd;
        if (currentGems > 1073741824f) {
            //Trying to add too many gems
            gemsToAdd = int.MaxValue - currentGems - 1;
        } else {
            //Add double gems up to cap of 2 billion
            gemsToAdd = Mathf.Max(currentGems, 100);
        }

        CurrencyManager.AddItem(Currency.Gems, CurrencyManager.CurrencyModifyReasons.Debug, gemsToAdd);

        AddToLog("Added " + gemsToAdd + " gems. Total now = " + CurrencyManager.GetItemCount(Currency.Gems));
    }

    public void PlayerLevelUp() {
        GameMaster.PlayerProfileManager.AddXP(PlayerProfileManager.RequiredXP, CurrencyManager.CurrencyModifyReasons.Debug);

        // The level is read after AddXP, so the log shows the new level.
        AddToLog("Player levelled up! Now at level " + PlayerProfileManager.CurrentLevelForDisplaying + ".");
    }

    public void Debug_MaxGiggleTreeLevel() {
        UIMaster.SpinningBlocker.Show(LocIDs.None);
        GameMaster.PlayFabManager.Debug_MaxGiggleTreeLevel(MaxOutGiggleTreeSuccess, MaxOutGiggleTreeFailed);
    }

    private void MaxOutGiggleTreeSuccess(EmptyPlayFabResult _result) {
        UIMaster.SpinningBlocker.Hide();

        // The tree is maxed locally only when the server reports success.
        if (_result.success) {
            OutdoorMaster.instance.giggleTree.Upgrader.ForceMaxLevel();
        }
    }

    private void MaxOutGiggleTreeFailed(HatchiPlayFabError _err) {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayError(_err, null);
    }

    public void AddAllInventoryItems() {
    }


    public void Debug_RewardNextDailyReward() {
        UIMaster.SpinningBlocker.Show(LocIDs.None);
        GameMaster.PlayFabManager.Debug_RewardNextDailyReward(Debug_RewardNextDailyRewardSuccess, Debug_RewardNextDailyRewardFailed);
    }

    private void Debug_RewardNextDailyRewardSuccess(Debug_RewardNextDailyRewardResult _result) {
        UIMaster.SpinningBlocker.Hide();

        // The server's login data replaces the local copy first, so CheckAndGiveDailyReward sees
        // the advanced state.
        PlayerDataManager.HatchPlayerData.miscData.loginData = _result.loginData;

        UI_DailyLogin.CheckAndGiveDailyReward();

    }

    private void Debug_RewardNextDailyRewardFailed(HatchiPlayFabError _error) {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayError(_error);
    }

    public void Debug_ProgressAchievements() {
        // Casts the values 0 to 14 to AchievementTypes, completes one level of each, and saves
        // once after the loop.
        for (int i = 0; i < 15; ++i) {
            AchievementTypes achievementType = (AchievementTypes)i;
            GameMaster.AchievementManager.CompleteAchievementLevel(achievementType);
        }

        GameMaster.instance.Save();
    }

    /// <summary>
    /// Shows the VIPMoment screen, marks the local profile as Claimed and refreshes the currency
    /// bar to match.
    /// </summary>
    private void Debug_BecomeVIPSuccess(EmptyPlayFabResult _result) {
        UIMaster.SpinningBlocker.Hide();

        PanelManager.Instance.EnableScreen(PanelID.VIPMoment);
        PlayerDataManager.HatchPlayerData.profileData.playerData.vipStatus = VIPStatus.Claimed;
        UIMaster.CurrencyBar.UpdateVIPState();

    }

    private void Debug_BecomeVIPFailed(HatchiPlayFabError _error) {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayError(_error);
    }

    public void PushAllEvents() {
        UIMaster.SpinningBlocker.Show(LocIDs.None);
        GameMaster.PlayFabManager.PushAllEvents(PushEventsSuccess, PushEventsFailed);
    }

    private void PushEventsSuccess(ProcessEventsResult _result) {
        UIMaster.SpinningBlocker.Hide();

        // If the result or its results array is null, the count prints as empty.
        AddToLog("Push all Events Succeeded: " + _result?.results?.Length +" Events.");

    }

    private void PushEventsFailed(HatchiPlayFabError _error) {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayError(_error);

    }



    /// <summary>
    /// Takes the tutorial's free egg straight into the inventory, without the hatching minigame,
    /// and finishes the tutorial.
    /// </summary>
    public void SkipTutorial() {
        UIMaster.SpinningBlocker.Show(LocIDs.None);
        AttemptFreeEgg(SkipTutorialCodeRedeemed);
    }


    private void SkipTutorialCodeRedeemed(AttemptHatchResult _result) {

        // The rewards go straight into the account with no hatching minigame, and then the pending
        // hatch is cleared on the server.
        _result.rewards.AddItemsToAccount();

        GameMaster.PlayFabManager.ClearPendingEggHatch(OnClearPendingEggHatchSuccess, OnClearPendingEggHatchFailed);

    }

    private void OnClearPendingEggHatchSuccess(EmptyPlayFabResult _result) {
        MinigameManager.ClearPendingEggHatchSuccess(_result);

        FinishSkipTutorial();
    }

    private void OnClearPendingEggHatchFailed(HatchiPlayFabError _error) {
        MinigameManager.ClearPendingEggHatchFailed(_error);
        // The failure handler also finishes the tutorial, so the skip completes whether or not the
        // server clears the hatch.
        FinishSkipTutorial();
    }

    private void FinishSkipTutorial() {
        GameMaster.FTUEManager.CompleteAllChapters(true);
    }

    public void Toggle3DUI() {
        // The new state is the inverse of what PanelManager reports for the landscape interface,
        // not of the object's activeSelf.
        UIMaster.UILandscapeInterface.gameObject.SetActive(!PanelManager.Instance.IsScreenEnabled(PanelID.LandscapeInterface));
    }

}
