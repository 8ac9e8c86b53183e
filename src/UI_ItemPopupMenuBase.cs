/*
 * A single shared popup menu for a selected landscape object: a house, the giggle tree, a plot or
 * a hatchimal. Each Show method stores its selection and calls Show, which records popupType,
 * enables or bumps the panel, closes the inventory picker and snaps the camera. The Show method
 * then toggles buttons and labels for the object's upgrade state. While the popup is open, Update
 * and the generic button handlers switch on popupType to refresh timers, skip costs and coins, or
 * to route presses. Hide clears the selection for the current type, stops ambient sound, disables
 * the panel and resets popupType to None, which stops all of this.
 */
using ClockStone;
using Newtonsoft.Json;
using System;
using UnityEngine;

using UnityEngine.UI;

public class UI_ItemPopupMenuBase : MonoBehaviour
{
    /// <summary>
    /// Show checks PanelID.BuildingMenuPopup by its literal name while enabling and disabling use
    /// this constant, so the two must stay equal.
    /// </summary>
    const PanelID myPanelID = PanelID.BuildingMenuPopup;

    /// <summary>
    /// Every dispatch switch in this class keys on this value. None means closed, and Hide returns
    /// early on it.
    /// </summary>
    public enum PopupTypes
    {
        None = -1,
        House = 0,
        Hatchimal = 1,
        GiggleTree = 2,
        Plot = 3,
    }

    [SerializeField] private Animator panelAnim;
    [Header("Common")]
    [SerializeField] UILocLabelBase titleLabel;                                         // The label for showing the thing's name
    [SerializeField] UILocLabelBase timeLabel;                                          // The label for showing the time remaining
    [SerializeField] UILocLabelBase subtitleLabel;                                      // The label for inserting specific info, for example: upgrade level
    [SerializeField] UILocLabelBase unlockGigTreeLevelLabel;                            // The label for showing giggle tree level required.
    [SerializeField] GameObject subtitleHierarchy;                                      // The whole subtitle hierarchy, because we have some items that don't have a subtitle
    [SerializeField] GameObject timeHierarchy;                                          // The whole time hierarchy
    /// <summary>
    /// After SetRarity runs with all three assigned, exactly one of these three is active.
    /// </summary>
    [SerializeField] GameObject commonHierarchy;
    [SerializeField] GameObject rareHierarchy;
    [SerializeField] GameObject ultraRareHierarchy;

    [SerializeField] GameObject unlockComingSoonHierarchy;                              // Locked but no giggle tree level to unlock it yet.
    [Header("Upgradable")]
    // Buttons
    [SerializeField] GameObject upgradeButton;                                          // The button for opening the upgrade panel
    [SerializeField] GameObject upgradeMaxHierarchy;                                    // Max up level message
    [SerializeField] GameObject unlockButton;                                           // The button for unlocking an item directly
    [SerializeField] GameObject skipButton;                                             // The button for skipping the upgrade
    [SerializeField] GameObject collectButton;                                          // The button for collecting coin
    [SerializeField] GameObject enterHouseButton;                                       // The button for entering the house
    [SerializeField] GameObject hatchimalButton;                                        // The button for opening the hatchimal assignment up
    [SerializeField] GameObject customizeHatchimalButton;                               // The button for opening the hatchimal customizer menu
    [SerializeField] GameObject glitterBombButton;                                      // The button for opening the glittering up

    [Header("Audio")]
    [SerializeField] string[] glitterStartSounds;
    [SerializeField] string[] glitterStopSounds;
    AudioObject ambientsound = null;

    PopupTypes popupType = PopupTypes.None;                                             // Which type of popup this is

    /// <summary>
    /// Its prefix reads HousePopup whatever the popup type, and GoInsidePressed is the only caller
    /// here.
    /// </summary>
    DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.Console, "[HousePopup]");

    LandscapeGiggleTree selectedGiggletree;                                             // The giggle tree associated with this popup. MUST NOT BE NULL.
    PlacementItemLandscapeHatchimal selectedHatchimal;                                  //The hatchimal associated with this popup. MUST NOT BE NULL

    [Header("House Specific")]
    [SerializeField] Image assignHatchimalIcon;
    [SerializeField] UILocLabelBase assignHatchimalLabel;                               // The label for showing the hatchimal assigned to the house
    [SerializeField] UILocLabelBase collectCoinsTxt;                                    // The label for showing how many coins we have to collect
    [SerializeField] UILocLabelBase skipCostTxt;                                        // The label for showing how many gems we have to speed up the task
    [SerializeField] UILocLabelBase toggleGlitterTxt;                                   // The label for showing how to enable/disable glitter
    PlacementItemLandscapeHouse selectedHouse;                                          // The house THIS UI refers to. MUST NOT BE NULL!
    PlacementItemLandscapePlot selectedPlot;                                            // The plot associated with this popup
    #region Constructors & Init

    /// <summary>
    /// Only popupType is overwritten here, and earlier selection fields keep their values. When the
    /// panel is already up, because another object was tapped while it was open, the Bump animation
    /// replays instead of the panel being re-enabled.
    /// </summary>
    private void Show(PopupTypes _popupType, Transform _focusTransform)
    {
        popupType = _popupType;

        AudioController.Play("UI_Tick");

        if (PanelManager.Instance.IsScreenEnabled(PanelID.BuildingMenuPopup) == false)
        {
            PanelManager.Instance.EnableScreen(myPanelID);
        }
        else
        {
            // A normalized time of 0 on layer 0 restarts the bump even when it is mid-play.
            panelAnim.Play("Bump", 0, 0.0f);
        }

        // The inventory picker is closed so the two panels are never left open together.
        if (PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection))
        {
            UIMaster.InvSelection.HideInventory();
        }

        GameMaster.PinchZoom.StartSnappingTo(_focusTransform.position);
    }

    /// <summary>
    /// If any of the three hierarchies is unassigned, none are changed, and whatever rarity was
    /// shown last stays visible.
    /// </summary>
    private void SetRarity(RarityTypes _rarity)
    {
        if (commonHierarchy != null && rareHierarchy != null && ultraRareHierarchy != null)
        {
            commonHierarchy.SetActive(_rarity == RarityTypes.Common);
            rareHierarchy.SetActive(_rarity == RarityTypes.Rare);
            ultraRareHierarchy.SetActive(_rarity == RarityTypes.UltraRare);
        }
    }

    /// <summary>
    /// Removes the listeners, nulls it's parent object and hides this actual popup itself
    /// </summary>
    public void Hide()
    {
        // Calls after the first return here, so the panel is disabled and sound is stopped once
        // per show.
        if (popupType == PopupTypes.None)
        {
            return;
        }

        switch (popupType)
        {
            case PopupTypes.House:
                HideHouse();
                break;
            case PopupTypes.GiggleTree:
                HideGiggleTree();
                break;
            case PopupTypes.Plot:
                HidePlot();
                break;
            case PopupTypes.Hatchimal:
                HideHatchimal();
                break;
        }

        // The ambient sound fades out over half a second and is dropped so it is not stopped
        // twice.
        if (ambientsound != null)
        {
            ambientsound.Stop(0.5f);
            ambientsound = null;
        }

        PanelManager.Instance.DisableScreen(myPanelID);

        // This is reset last so that Update and the button dispatchers do nothing until the next
        // Show.
        popupType = PopupTypes.None;
    }


    /// <summary>
    /// Runs every frame while the component is active. The hatchimal branch does no work, and None
    /// matches no branch.
    /// </summary>
    private void Update()
    {
        switch (popupType)
        {
            case PopupTypes.House:
                UpdateHouse();
                break;
            case PopupTypes.GiggleTree:
                UpdateGiggleTree();
                break;
            case PopupTypes.Plot:
                UpdatePlot();
                break;
            case PopupTypes.Hatchimal:
                UpdateHatchimal();
                break;
        }
    }

    #endregion
    #region Button & Func Generic - BTN Events

    /// <summary>
    /// For traffic control
    /// </summary>
    public void SkipPressed()
    {
        // Hatchimal popups have no skip, so in that state, or when closed, a press does nothing.
        switch (popupType)
        {
            case PopupTypes.House:
                SkipHousePressed();
                break;
            case PopupTypes.GiggleTree:
                SkipGiggleTreePressed();
                break;
            case PopupTypes.Plot:
                SkipPlotPressed();
                break;
        }
    }
    /// <summary>
    /// For traffic control
    /// </summary>
    public void UpgradePressed()
    {
        // Only houses and the giggle tree upgrade from here, while plots go through UnlockPressed.
        switch (popupType)
        {
            case PopupTypes.House:
                UpgradeHousePressed();
                break;
            case PopupTypes.GiggleTree:
                UpgradeGiggleTreePressed();
                break;
        }
    }
    /// <summary>
    /// For traffic control
    /// </summary>
    public void UnlockPressed()
    {
        switch (popupType)
        {
            case PopupTypes.Plot:
                UnlockPlotPressed();
                break;
        }
    }

    /// <summary>
    /// True only once GameMaster.FTUEManager reports completion. The Show and Update methods test
    /// that flag directly rather than through this property.
    /// </summary>
    public bool ShouldShowTimer
    {
        get
        {
            return GameMaster.FTUEManager.IsFTUECompleted;
        }
    }
    #endregion
    #region GiggleTree
    /// <summary>
    /// Shows the giggle tree menu
    /// </summary>
    /// <param name="_selectedGiggleTree">The selected giggletree.</param>
    public void ShowGiggleTreePopup(LandscapeGiggleTree _selectedGiggleTree)
    {
        selectedGiggletree = _selectedGiggleTree;

        Show(PopupTypes.GiggleTree, selectedGiggletree.transform);

        if (titleLabel != null)
        {
            // The title is a fixed string and is not looked up through LocManager.
            titleLabel.SetTextDirectly("Giggling Tree");
        }

        if (subtitleHierarchy.activeSelf == false)
        {
            subtitleHierarchy.SetActive(true);
        }

        subtitleLabel.gameObject.SetActive(true);
        subtitleLabel.SetTextDirectly(LocManager.instance.Get(LocIDs.Level) + " " + selectedGiggletree.Upgrader.DisplayLevel);

        // This only ever hides the time row. UpdateGiggleTree turns it on once it sees a running,
        // unfinished upgrade.
        if (timeHierarchy.activeSelf)
        {
            timeHierarchy.SetActive(GameMaster.FTUEManager.IsFTUECompleted && selectedGiggletree.Upgrader.IsUpgrading);
        }

        // The upgrade button shows when idle and below max, and skip shows while upgrading and
        // unfinished. For example, an upgrade that is running but already finished shows neither
        // button.
        upgradeButton.SetActive(selectedGiggletree.Upgrader.IsUpgrading == false && selectedGiggletree.Upgrader.IsMaxLevel == false);
        upgradeMaxHierarchy.SetActive(selectedGiggletree.Upgrader.IsMaxLevel);
        unlockButton.SetActive(false);
        skipButton.SetActive(selectedGiggletree.Upgrader.IsUpgrading && selectedGiggletree.Upgrader.IsFinished == false);
        collectButton.SetActive(false);
        enterHouseButton.SetActive(false);
        customizeHatchimalButton.SetActive(false);
        hatchimalButton.SetActive(false);
        glitterBombButton.SetActive(false);

        // The giggle tree always uses the ultra rare frame.
        SetRarity(RarityTypes.UltraRare);
    }

    private void HideGiggleTree()
    {
        if (selectedGiggletree != null)
        {
            selectedGiggletree = null;
        }
    }

    private void UpdateGiggleTree()
    {
        // The refresh runs only while an upgrade is running and unfinished. Once it finishes, the
        // time and gem cost stay as last written.
        if (selectedGiggletree != null && selectedGiggletree.Upgrader.IsUpgrading && selectedGiggletree.Upgrader.IsFinished == false)
        {
            // UpgradeTimeRemaining is read as seconds. For example, 3725 becomes 1 h 2 min 5 s
            // before HatchiUtils formats it.
            TimeSpan span = TimeSpan.FromSeconds(selectedGiggletree.Upgrader.UpgradeTimeRemaining);
            timeLabel.SetTextDirectly(HatchiUtils.ToStringDynamic(span));

            if (timeHierarchy.activeSelf == false)
            {
                timeHierarchy.SetActive(GameMaster.FTUEManager.IsFTUECompleted && selectedGiggletree.Upgrader.IsUpgrading);
            }

            skipCostTxt.SetTextDirectly(selectedGiggletree.Upgrader.GetExpectedGemCost().ToString());
        }
    }

    /// <summary>
    /// Opens the separate GiggleTree panel and closes this popup, so the upgrade itself is not
    /// started from here.
    /// </summary>
    private void UpgradeGiggleTreePressed()
    {
        if (selectedGiggletree == null)
        {
            throw new UnityException("Selected Giggle Tree has become null since opening the panel!");
        }

        PanelManager.Instance.EnableScreen(PanelID.GiggleTree);
        Hide();
    }

    public void SkipGiggleTreePressed()
    {
        // Yes runs the upgrader's AttemptSpeedUp and no does nothing. The gem cost in the message
        // is read at press time, not when the player answers.
        Popup.PopupInfoYesNo info = new Popup.PopupInfoYesNo(selectedGiggletree.Upgrader.AttemptSpeedUp, null)
        {
            popupId = Popup.PopupIDs.YesNo,
            titleLabelsID = LocIDs.Speed_Up_Build_Title,
            messageLabelsID = LocIDs.Speed_Up_Build_Desc,
            messageSubstrings = new string[]
            {
                        selectedGiggletree.Upgrader.GetExpectedGemCost().ToString()
            }
        };

        UIMaster.PopupManager.PopupOrQueue(info);
    }

    /// <summary>
    /// Ignores its argument and only closes the popup.
    /// </summary>
    public void UpgradeGiggleTree(PopupReturnData _coinData = null)
    {
        Hide();
    }

    /// <summary>
    /// Called when the giggle tree associated with our popup has finished upgrading
    /// </summary>
    /// <param name="_giggleTree"></param>
    public void OnGiggleTreeUpgradeComplete(LandscapeGiggleTree _giggleTree)
    {
        // Completion of any other tree is ignored, so one object's completion does not close a
        // popup open for another.
        if (_giggleTree == selectedGiggletree)
        {
            Hide();
        }
    }
    #endregion
    #region Hatchimal

    /// <summary>
    /// Shows the hatchimal menu
    /// </summary>
    /// <param name="_selectedHatchimal">The selected hatchimal.</param>
    public void ShowHatchimal(PlacementItemLandscapeHatchimal _selectedHatchimal)
    {
        selectedHatchimal = _selectedHatchimal;

        Show(PopupTypes.Hatchimal, _selectedHatchimal.transform);

        // The title and the subtitle below both show the hatchimal's localized display name.
        titleLabel.SetTextDirectly(LocManager.instance.Get(selectedHatchimal.InvItem.ItemInfo.DisplayName));

        if (subtitleHierarchy.activeSelf == false)
        {
            subtitleHierarchy.SetActive(true);
        }

        subtitleLabel.gameObject.SetActive(true);
        subtitleLabel.SetTextDirectly(LocManager.instance.Get(selectedHatchimal.InvItem.ItemInfo.DisplayName));

        if (timeHierarchy.activeSelf)
        {
            timeHierarchy.SetActive(false);
        }

        upgradeButton.SetActive(false);
        upgradeMaxHierarchy.SetActive(false);
        unlockButton.SetActive(false);
        skipButton.SetActive(false);
        collectButton.SetActive(false);
        // Enter house is offered only while the hatchimal's house is not under construction.
        enterHouseButton.SetActive(!selectedHatchimal.MyHouse.IsConstructing);
        customizeHatchimalButton.SetActive(true);
        hatchimalButton.SetActive(false);
        glitterBombButton.SetActive(false);
    }

    private void HideHatchimal()
    {
        if (selectedHatchimal != null)
        {
            selectedHatchimal = null;
        }
    }

    private void UpdateHatchimal()
    {

    }

    /// <summary>
    /// Called when we click the customise button
    /// </summary>
    public void OnCustomisePressed()
    {
        if (selectedHatchimal == null)
        {
            throw new UnityException("Selected Hatchimal has become null since opening the popup menu!");
        }

        // Opens the accessory editor with the hatchimal's inventory item as
        // InventoryItem_Hatchimal, then closes this popup.
        GameMaster.PlacementManager.ShowAccessoryEditor(((PlacementItemLandscapeHatchimal)selectedHatchimal).InvItem as InventoryItem_Hatchimal);
        Hide();
    }

    /// <summary>
    /// Called when we press the house button
    /// </summary>
    public void OnEnterHousePressed()
    {
        // Both checks throw instead of quietly returning, unlike GoInsidePressed, which only logs.
        if (selectedHatchimal == null)
        {
            throw new UnityException("Selected Hatchimal has become null since opening the panel!");
        }

        if (selectedHatchimal.MyHouse == null)
        {
            throw new UnityException("Selected Hatchimal's house is null!");
        }

        PlacementItemLandscapeHouse house = selectedHatchimal.MyHouse;

        //We remember the house we were last in
        PlacementManagerIndoor.HouseData.Init(house.WorldInstanceID,
            house.Upgrader.CurrentLevel, selectedHatchimal.InvItem.InstanceId);

        // Here the scene load is requested before Hide, while GoInsidePressed hides first.
        GameMaster.SceneHandlingManager.LoadScene(SceneHandlingManager.Scenes.Interior, null, SceneHandlingManager.Scenes.Outdoor);

        Hide();
    }
    #endregion
    #region House
    //Utility
    public Transform GetCoinCollectTransform
    {
        get
        {
            return collectCoinsTxt.transform;
        }
    }
    UpgradeLevelData[] levelData;
    /// <summary>
    /// The array is fetched once for UpgradeTypes.GiggleTree and cached. If it comes back null, it
    /// is fetched again on the next read.
    /// </summary>
    private UpgradeLevelData[] LevelData
    {
        get
        {
            if (levelData == null)
            {
                levelData = TitleDataManager.GetUpgradeData(UpgradeTypes.GiggleTree).LevelData;
            }
            return levelData;
        }
    }
    /// <summary>
    /// Shows the house menu
    /// </summary>
    /// <param name="_selectedHouse">The selected house.</param>
    public void ShowHousePopup(PlacementItemLandscapeHouse _selectedHouse)
    {
        selectedHouse = _selectedHouse;

        Show(PopupTypes.House, selectedHouse.transform);

        if (titleLabel != null)
        {
            titleLabel.SetTextDirectly(LocManager.instance.Get(selectedHouse.InvItem.ItemInfo.DisplayName));
        }

        if (subtitleHierarchy.activeSelf == false)
        {
            subtitleHierarchy.SetActive(true);
        }

        subtitleLabel.gameObject.SetActive(true);
        string subtitle = String.Empty;

        // The level word is skipped at level 0. Level 0 shows DisplayLevel alone, and level 2
        // shows the localized Level text, a space, then DisplayLevel.
        if (selectedHouse.Upgrader.CurrentLevel != 0)
        {
            subtitle += LocManager.instance.Get(LocIDs.Level) + " ";
        }

        subtitle += selectedHouse.Upgrader.DisplayLevel;

        subtitleLabel.SetTextDirectly(subtitle);

        if (timeHierarchy.activeSelf)
        {
            timeHierarchy.SetActive(GameMaster.FTUEManager.IsFTUECompleted && selectedHouse.Upgrader.IsUpgrading);
        }

        // Button visibility keys on UpgradeState, while the timer keys on Upgrader.IsUpgrading. In
        // any state other than None, only skip is offered, and upgrade, collect, enter and assign
        // are hidden.
        upgradeButton.SetActive(selectedHouse.UpgradeState == ItemUpgrade.UpgradeState.None && selectedHouse.Upgrader.IsMaxLevel == false);
        upgradeMaxHierarchy.SetActive(selectedHouse.Upgrader.IsMaxLevel);
        unlockButton.SetActive(false);
        skipButton.SetActive(selectedHouse.UpgradeState != ItemUpgrade.UpgradeState.None);
        collectButton.SetActive(selectedHouse.UpgradeState == ItemUpgrade.UpgradeState.None);
        enterHouseButton.SetActive(selectedHouse.UpgradeState == ItemUpgrade.UpgradeState.None);
        customizeHatchimalButton.SetActive(false);
        hatchimalButton.SetActive(selectedHouse.UpgradeState == ItemUpgrade.UpgradeState.None);
        glitterBombButton.SetActive(false);

        // With a hatchimal assigned, its name and icon are shown. Otherwise the assign prompt
        // shows and the override is cleared, so the Image falls back to its own sprite.
        if (selectedHouse.MyHatchimal != null)
        {
            ItemData hatchimal = selectedHouse.MyHatchimal.InvItem.ItemInfo;

            assignHatchimalLabel.SetNewLocID(hatchimal.DisplayName, true);
            assignHatchimalIcon.overrideSprite = ResourceManager.GetIconSprite(hatchimal.ItemId, -1);
        }
        else
        {
            assignHatchimalLabel.SetNewLocID(LocIDs.House_AssignHatchimal, true);
            assignHatchimalIcon.overrideSprite = null;
        }

        SetRarity(selectedHouse.InvItem.ItemInfo.Rarity);
    }

    private void HideHouse()
    {
        if (selectedHouse != null)
        {
            selectedHouse = null;
        }
    }

    private void UpdateHouse()
    {
        // The two branches never run together: during an upgrade the coin count is not refreshed,
        // and afterwards the time and skip cost are not.
        if (selectedHouse != null)
        {
            // update the timer
            if (selectedHouse.Upgrader.IsUpgrading && selectedHouse.Upgrader.IsFinished == false)
            {
                TimeSpan span = TimeSpan.FromSeconds(selectedHouse.Upgrader.UpgradeTimeRemaining);
                timeLabel.SetTextDirectly(HatchiUtils.ToStringDynamic(span));

                if (timeHierarchy.activeSelf == false)
                {
                    timeHierarchy.SetActive(GameMaster.FTUEManager.IsFTUECompleted && selectedHouse.Upgrader.IsUpgrading);
                }

                skipCostTxt.SetTextDirectly(selectedHouse.Upgrader.GetExpectedGemCost().ToString());
            }
            else // update the collect coin text
            {
                collectCoinsTxt.SetTextDirectly(selectedHouse.MoneyGenerator.ValueGenerated.ToString());
            }
        }
    }

    public void AssignPressed()
    {
        // The picker opens before Hide runs, and Hide does not touch the picker.
        UIMaster.InvSelection.OpenOnTab(UI_InvSelection.Tabs.Hatchimals);
        Hide();
    }

    /// <summary>
    /// Confirm callback for the house level-up popup. The house upgraded is read from the returned
    /// data, not from selectedHouse.
    /// </summary>
    private void UpgradeHouse(PopupReturnData _upgradeData = null)
    {
        PopupHouseLevelUp.ReturnData data = (PopupHouseLevelUp.ReturnData)_upgradeData;

        // As the giggle tree does, too few coins are told.
        if (data.house.AttemptUpgrade() == ItemUpgrade.UpgradeResults.NotEnoughMoney)
        {
            UI_Store.NotEnoughCoinsPopup();
        }

        // Hide runs whatever the upgrade result, including after the not-enough-coins popup.
        Hide();
    }

    /// <summary>
    /// Called when the house associated with our popup has finished upgrading
    /// </summary>
    /// <param name="_house"></param>
    public void OnHouseUpgradeComplete(PlacementItemLandscapeHouse _house)
    {
        // Completion of other houses is ignored.
        if (_house == selectedHouse)
        {
            Hide();
        }
    }

    public void CollectPressed()
    {
        if (selectedHouse == null)
        {
            throw new UnityException("Selected House has become null since opening the panel!");
        }

        // The popup stays open, and UpdateHouse shows the new coin count on the next frame.
        selectedHouse.CollectMoney(false);
    }

    public void GoInsidePressed()
    {
        if (selectedHatchimal == null && selectedHouse == null)
        {
            logger.LogError("Can't enter house when both selected hatchimal and selected house is null");
            return;
        }

        // The hatchimal's house is used only while this is a hatchimal popup. Otherwise
        // selectedHouse is used, which may still hold a house from an earlier popup.
        if (selectedHatchimal != null && popupType == PopupTypes.Hatchimal)
        {
            PlacementManagerIndoor.SetSelectedHouseData(selectedHatchimal.MyHouse);
        }
        else if (selectedHouse != null)
        {
            PlacementManagerIndoor.SetSelectedHouseData(selectedHouse);
        }

        // Hide runs before the scene load here, the opposite order to OnEnterHousePressed.
        Hide();
        GameMaster.SceneHandlingManager.LoadScene(SceneHandlingManager.Scenes.Interior, null, SceneHandlingManager.Scenes.Outdoor);
    }

    public void SkipHousePressed()
    {
        Popup.PopupInfoYesNo info = new Popup.PopupInfoYesNo(selectedHouse.Upgrader.AttemptSpeedUp, null)
        {
            popupId = Popup.PopupIDs.YesNo,
            titleLabelsID = LocIDs.Speed_Up_Build_Title,
            messageLabelsID = GameMaster.FTUEManager.IsFTUECompleted ? LocIDs.Speed_Up_Build_Desc : LocIDs.Speed_Up_With_Desc,
            messageSubstrings = new string[]
            {
                        selectedHouse.Upgrader.GetExpectedGemCost().ToString()
            }
        };

        UIMaster.PopupManager.PopupOrQueue(info);
    }

    /// <summary>
    /// Pops up a level up screen for the house
    /// </summary>
    private void UpgradeHousePressed()
    {
        if (selectedHouse == null)
        {
            throw new UnityException("Selected House has become null since opening the panel!");
        }

        // Passes the coin cost from the upgrader, -1, UpgradeHouse as the confirm callback, null,
        // and the house. The title uses the house's display name.
        Popup.PopupInfoHouseLevelUp info = new Popup.PopupInfoHouseLevelUp(
            Popup.PopupIDs.HouseLevelUp,
            selectedHouse.Upgrader.UpgradeCost.GetCost(Currency.Coins).Value,
            -1,
            UpgradeHouse,
            null,
            selectedHouse)
        {
            titleLabelsID = selectedHouse.InvItem.ItemInfo.DisplayName
        };

        UIMaster.PopupManager.PopupOrQueue(info);
    }

    public void ToggleHouseGlitter()
    {
        selectedHouse.ToggleGlitter(glitterStartSounds, glitterStopSounds);
        // The label is set after the toggle, so it offers the opposite of the new state: with
        // glitter now on, it shows TurnGlitterOff.
        toggleGlitterTxt.SetNewLocID(selectedHouse.IsGlitterOn ? LocIDs.TurnGlitterOff : LocIDs.TurnGlitterOn, true);
    }
    #endregion
    #region Plot

    /// <summary>
    /// Shows the plot menu
    /// </summary>
    /// <param name="_selectedPlot">The selected plot.</param>
    public void ShowPlot(PlacementItemLandscapePlot _selectedPlot)
    {
        selectedPlot = _selectedPlot;

        Show(PopupTypes.Plot, _selectedPlot.transform);

        if (titleLabel != null)
        {
            titleLabel.SetTextDirectly(LocManager.instance.Get(LocIDs.UnlockPlot_Title));
        }

        // Both branches run only when the level label is assigned. Without it, the coming-soon
        // hierarchy keeps its previous state, and UnlockPlotPressed reads that state.
        if (unlockGigTreeLevelLabel != null)
        {
            int levelNeeded = 0;

            // When a level is found it is shown, for example 4, and coming-soon is hidden.
            // Otherwise coming-soon replaces the number.
            if (GameMaster.PlacementManagerLandscape.GetUnlockPlotLevel(selectedPlot.plotId, out levelNeeded, true))
            {
                unlockGigTreeLevelLabel.SetTextDirectly(levelNeeded.ToString());
                unlockGigTreeLevelLabel.gameObject.SetActive(true);
                unlockComingSoonHierarchy.SetActive(false);
            }
            else
            {
                unlockGigTreeLevelLabel.gameObject.SetActive(false);
                unlockComingSoonHierarchy.SetActive(true);
            }
        }

        if (subtitleHierarchy.activeSelf == false)
        {
            subtitleHierarchy.SetActive(true);
        }

        if (timeHierarchy.activeSelf)
        {
            timeHierarchy.SetActive(GameMaster.FTUEManager.IsFTUECompleted && selectedPlot.Upgrader.IsUpgrading);
        }

        // The fixed Unlocking subtitle appears only while the plot is upgrading.
        if (selectedPlot.Upgrader.IsUpgrading)
        {
            subtitleLabel.gameObject.SetActive(true);
            subtitleLabel.SetTextDirectly("Unlocking");
        }
        else
        {
            subtitleLabel.gameObject.SetActive(false);
        }

        upgradeButton.SetActive(false);
        upgradeMaxHierarchy.SetActive(false);
        // Unlock shows when the plot is idle and below max. Skip shows while it is upgrading and
        // unfinished.
        unlockButton.SetActive(selectedPlot.Upgrader.IsUpgrading == false && selectedPlot.Upgrader.IsMaxLevel == false);
        skipButton.SetActive(selectedPlot.Upgrader.IsUpgrading && selectedPlot.Upgrader.IsFinished == false);
        collectButton.SetActive(false);
        enterHouseButton.SetActive(false);
        customizeHatchimalButton.SetActive(false);
        hatchimalButton.SetActive(false);
        glitterBombButton.SetActive(false);
    }

    private void HidePlot()
    {
        if (selectedPlot != null)
        {
            selectedPlot = null;
        }
    }

    private void UpdatePlot()
    {
        if (selectedPlot != null)
        {
            // Unlike the other updates, this one also hides the subtitle row once the unlock stops
            // running or finishes, so the Unlocking text goes away without reopening the popup.
            if (selectedPlot.Upgrader.IsUpgrading && selectedPlot.Upgrader.IsFinished == false)
            {
                if (subtitleHierarchy.activeSelf == false)
                {
                    subtitleHierarchy.SetActive(true);
                }

                TimeSpan span = TimeSpan.FromSeconds(selectedPlot.Upgrader.UpgradeTimeRemaining);
                timeLabel.SetTextDirectly(HatchiUtils.ToStringDynamic(span));

                if (timeHierarchy.activeSelf == false)
                {
                    timeHierarchy.SetActive(GameMaster.FTUEManager.IsFTUECompleted && selectedPlot.Upgrader.IsUpgrading);
                }

                skipCostTxt.SetTextDirectly(selectedPlot.Upgrader.GetExpectedGemCost().ToString());
            }
            else
            {
                if (subtitleHierarchy.activeSelf)
                {
                    subtitleHierarchy.SetActive(false);
                }
            }
        }
    }

    private void UnlockPlotPressed()
    {
        // A plot still showing coming-soon has no unlock level, so the press does nothing. This
        // check comes before the null check.
        if (unlockComingSoonHierarchy.activeSelf)
        {
            return;
        }

        if (selectedPlot == null)
        {
            throw new UnityException("Selected Plot has become null since opening the panel!");
        }

        // The plot shows its own unlock popup, and this menu stays open.
        selectedPlot.ShowUnlockPopup();
    }

    /// <summary>
    /// Called when the player advances past confirm skip for plot. Pops up the yes/no for confirming that they actually want to skip
    /// </summary>
    public void SkipPlotPressed()
    {
        // The same yes/no speed-up flow as the giggle tree, always with Speed_Up_Build_Desc, while
        // the house switches text on completion.
        Popup.PopupInfoYesNo info = new Popup.PopupInfoYesNo(selectedPlot.Upgrader.AttemptSpeedUp, null)
        {
            popupId = Popup.PopupIDs.YesNo,
            titleLabelsID = LocIDs.Speed_Up_Build_Title,
            messageLabelsID = LocIDs.Speed_Up_Build_Desc,
            messageSubstrings = new string[]
            {
                        selectedPlot.Upgrader.GetExpectedGemCost().ToString()
            }
        };

        UIMaster.PopupManager.PopupOrQueue(info);
    }
    #endregion
}
