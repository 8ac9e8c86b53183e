/*
 * Drives one landscape plot through its lock, purchase and construction states. Unlock progress
 * lives in an ItemUpgrade component and is mirrored in three floating UI widgets. Init restores
 * the upgrader from JSON save data, and GetSaveData writes the same shape back. OnRegister
 * subscribes the widgets, and Update chooses each frame which one is visible. When the upgrade
 * completes, OnPlotUnlocked updates goals, the landscape manager, analytics and the background
 * art.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlacementItemLandscapePlot : MonoBehaviour, ISelectable
{
    [SerializeField]
    private Transform uiRoot = null;
    /// <summary>
    /// The widgets below are created by OnRegister through this subscriber and stay null until
    /// then.
    /// </summary>
    private UILandscapeSubscriber uiSubscriber = null;
    private UILandscapeItemPlot landscapePlotItem = null;
    private UILandscapeItemAwaitingComplete tickBox = null;
    private UILandscapeItemProgressBar progressBar = null;
    private LandscapePlotBgArt art;

    /// <summary>
    /// Only the upgrader's instance id is persisted; the plot id comes from the serialized field
    /// and costs from TitleDataManager.
    /// </summary>
    [Serializable]
    public class PlotSaveData
    {
        public string upgraderId = string.Empty;
    }

    /// <summary>
    /// Refresh casts these to int for the plot widget, so renumbering or reordering them changes
    /// the value it receives.
    /// </summary>
    public enum PlotStates
    {
        None = -1,
        Locked = 0,
        Available,
        Unlocked,
        Constructing,
    }

    [Header("Landscape Plot Specific")]
    [SerializeField]
    internal Landscape.GridPlotIDs plotId = Landscape.GridPlotIDs.Invalid;

    public PlotUnlockData UnlockCost
    {
        get
        {
            return TitleDataManager.GetPlotCost(plotId);
        }
    }
    public ItemUpgrade Upgrader { get; private set; }

    public bool IsUnlocked
    {
        get
        {
            // Plot_01 counts as unlocked even at upgrade level 0; any other plot needs level 1 or
            // more.
            return Upgrader.CurrentLevel >= 1 || plotId == Landscape.GridPlotIDs.Plot_01;
        }
    }

    public void Init(string _data)
    {
        // Null or empty save data gives null here, so the upgrader is initialised with an empty
        // id.
        PlotSaveData data = !string.IsNullOrEmpty(_data) ? JsonConvert.DeserializeObject<PlotSaveData>(_data) : null;
        Upgrader = GetComponent<ItemUpgrade>();
        uiSubscriber = GetComponent<UILandscapeSubscriber>();
        Upgrader.Init(data != null ? data.upgraderId : string.Empty);
        // A completed upgrade is what this class treats as the plot being unlocked.
        Upgrader.OnUpgradeComplete += OnPlotUnlocked;
        // This only takes effect when OnRegister has already created the widget before Init runs.
        if (landscapePlotItem)
        {
            landscapePlotItem.parentPlotItem = this;
        }

        art = OutdoorMaster.instance.plotData[plotId].plotArt;
        if (art)
        {
            art.Init();
            // Plots that are already unlocked at load call art.Unlock(true), while a fresh unlock
            // in OnPlotUnlocked passes false.
            if (IsUnlocked)
            {
                art.Unlock(true);
            }
        }

        Refresh();
    }

    void OnValidate()
    {
    }

    private void Update()
    {
        if (art)
        {
            art.UpdateArt();
        }

        CalculateUIState();
    }

    public void Refresh()
    {
        if (landscapePlotItem)
        {
            landscapePlotItem.UpdateStateUI((int)GameMaster.PlacementManagerLandscape.GetPlotUnlockedStatus(plotId), true);
        }
    }

    public void OnRegister()
    {
        if (uiSubscriber)
        {
            // Tapping the plot widget or the progress bar selects this plot; tapping the tick box
            // completes the upgrade directly.
            landscapePlotItem = uiSubscriber.Subscribe<UILandscapeItemPlot>(new UILandscapeItemBase.UILandscapeInitData() { OnTouchedDown = () => GameMaster.PlacementManager.SelectItem(this), targetTrans = uiRoot });
            progressBar = uiSubscriber.Subscribe<UILandscapeItemProgressBar>(new UILandscapeItemProgressBar.UILandscapeInitDataProgressBar() { OnTouchedDown = () => GameMaster.PlacementManager.SelectItem(this), targetTrans = uiRoot });
            tickBox = uiSubscriber.Subscribe<UILandscapeItemAwaitingComplete>(new UILandscapeItemAwaitingComplete.UILandscapeInitDataAwaitingComplete() { OnTouchedDown = () => Upgrader.UpgradeComplete(true), targetTrans = uiRoot });
            Refresh();
        }
    }

    public void OnDeregister()
    {
        if (uiSubscriber)
        {
            uiSubscriber.Unsubscribe<UILandscapeItemPlot>();
            uiSubscriber.Unsubscribe<UILandscapeItemProgressBar>();
            uiSubscriber.Unsubscribe<UILandscapeItemAwaitingComplete>();
        }
    }

    public void CalculateUIState()
    {
        if (uiSubscriber)
        {
            // Assumes OnRegister has subscribed all three widgets; hiding them all first means at
            // most one ends up visible.
            landscapePlotItem.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
            tickBox.gameObject.SetActive(false);

            // Example: while upgrading, a fraction of 1 shows only the tick box and 0.4 shows the
            // progress bar; when idle and unlocked, nothing is shown.
            if (Upgrader.IsUpgrading && Upgrader.UpgradeTimeRemainingFraction >= 1f)
            {
                tickBox.gameObject.SetActive(true);
            }
            else if (Upgrader.IsUpgrading)
            {
                progressBar.gameObject.SetActive(true);
                progressBar.UpdateSlider(Upgrader.UpgradeTimeElapsed, Upgrader.UpgradeTimeTotal);
            }
            else
            {
                landscapePlotItem.gameObject.SetActive(!IsUnlocked);
            }
        }
    }

    public void ShowUnlockPopup()
    {
        var state = GameMaster.PlacementManagerLandscape.GetPlotUnlockedStatus(plotId);
        // Available plots offer a coin or a gem purchase, and each button routes to AttemptUnlock
        // with its own currency.
        if (state == PlotStates.Available)
        {
            AudioController.Play("UI_In");
            var popup = new Popup.PopupInfoCoinsGems(Popup.PopupIDs.UnlockPlot, UnlockCost.unlockCoinCost, UnlockCost.unlockGemCost,
                _data =>
                {
                    AttemptUnlock(Currency.Coins);
                },
                _data =>
                {
                    AttemptUnlock(Currency.Gems);
                })
            {
                titleLabelsID = LocIDs.UnlockPlot_Title
            };
            UIMaster.PopupManager.PopupOrQueue(popup);
        }
        else if (state == PlotStates.Locked)
        {
            // Locked plots only explain the requirement: the level from GetUnlockPlotLevel, or a
            // coming-soon message when it returns false. Other states open no popup.
            AudioController.Play("UI_In");
            var level = 0;
            var result = GameMaster.PlacementManagerLandscape.GetUnlockPlotLevel(plotId, out level, true);
            if (result)
            {
                var popup = new Popup.PopupInfo(null)
                {
                    titleLabelsID = LocIDs.UnlockPlot_Title,
                    messageLabelsID = LocIDs.UnlockPlot_Requirement,
                    messageSubstrings = new string[] { level.ToString() },
                };
                UIMaster.PopupManager.PopupOrQueue(popup);
            }
            else
            {
                var popup = new Popup.PopupInfo(null)
                {
                    titleLabelsID = LocIDs.UnlockPlot_Title,
                    messageLabelsID = LocIDs.ComingSoon
                };
                UIMaster.PopupManager.PopupOrQueue(popup);
            }
        }
    }

    public void AttemptUnlock(Currency _type)
    {
        Upgrader.AttemptUpgrade(_type);
    }

    /// <summary>
    /// Runs from Upgrader.OnUpgradeComplete and counts one plot toward UnlockPlots goals before
    /// notifying the manager and sending the Plot_Unlock event with the plot id.
    /// </summary>
    private void OnPlotUnlocked(int _level)
    {
        GoalSystem.ProgressGoals(Goal.GoalTypes.UnlockPlots, 1);
        GameMaster.PlacementManagerLandscape.OnPlotUnlocked(plotId);
        Dictionary<string, string> eventFields;
        eventFields = new Dictionary<string, string>() { { "PlotID", plotId.ToString() } };
        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Plot_Unlock, eventFields);
        if (art)
        {
            art.Unlock(false);
        }
    }

    public bool CanBeSelected()
    {
        return GameMaster.FTUEManager.IsFTUECompleted;
    }

    public void Selected()
    {
        UIMaster.ItemPopupMenu.ShowPlot(this);
    }

    public void Deselected()
    {
        UIMaster.ItemPopupMenu.Hide();
    }

    public string GetSaveData()
    {
        // Mirrors Init: the JSON holds just upgraderId, which Init passes back to Upgrader.Init.
        var data = new PlotSaveData()
        {
            upgraderId = Upgrader.InstanceID
        };
        return JsonConvert.SerializeObject(data);
    }
}
