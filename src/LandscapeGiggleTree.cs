/*
 * Links a landscape tree to its ItemUpgrade component. Init reads the saved upgrade ID from JSON,
 * subscribes to the upgrade events, loads the art for the current level and shows either the level
 * indicator or the upgrade progress bar. The upgrade-started event swaps the indicator for a
 * progress bar with looping audio and particles. The upgrade-complete event swaps them back,
 * advances goals and reloads the art. OnEnable repeats the same UI choice once Init has run,
 * OnDisable removes both UI elements, and GetSaveData writes the upgrade ID back out.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LandscapeGiggleTree : LandscapeSelectableItem
{
    [Serializable]
    public class GiggleTreeSaveData
    {
        public string upgradeId;

        public GiggleTreeSaveData()
        {

        }
    }

    public enum GiggleTreeState
    {
        None,
        Upgrading,
    }

    [Header("Giggle Tree Specific")]
    [SerializeField] Transform artContainer;
    [SerializeField] Animator anim;
    /// <summary>
    /// The hash is computed once per instance, which avoids a string lookup on every selection.
    /// </summary>
    private readonly int animHashSelected = Animator.StringToHash("Selected");

    [SerializeField] GameObject upgradingPFX;

    GiggleTreeArt myGiggleTreeArt;
    string myGiggleTreeArtPrefabName;

    UILandscapeItemProgressBar myProgressBar;
    UILandscapeItemGiggleTree myGiggleTreeIndicator;
    ClockStone.AudioObject upgradingAudio;

    ItemUpgrade upgrader;
    public ItemUpgrade Upgrader
    {
        get
        {
            return upgrader;
        }
    }

    public int Level
    {
        get
        {
            return GetItemUpgrade().CurrentLevel;
        }
    }

    float touchedDownTime;
    Vector3 selectedTouchPos;

    /// <summary>
    /// Stays false until Init finishes. This stops OnEnable from touching the upgrader and UI
    /// before the save data has been applied.
    /// </summary>
    bool initialized = false;
    UpgradeLevelData[] levelData;
    /// <summary>
    /// Fetched from title data on first use and cached after that.
    /// </summary>
    UpgradeLevelData[] LevelData
    {
        get
        {
            if (levelData == null)
                levelData = TitleDataManager.GetUpgradeData(UpgradeTypes.GiggleTree).LevelData;
            return levelData;
        }
    }

    private void OnEnable()
    {
        if (!initialized)
        {
            return;
        }
        if (GetItemUpgrade().IsUpgrading)
        {
            StartProgressBar();
        }
        else
        {
            ShowGiggleTreeUI();
            RemoveProgressBar();
        }
    }

    private void OnDisable()
    {
        RemoveProgressBar();
        RemoveGiggleTreeUI();

    }

    private void Update()
    {
        if (upgrader && upgrader.IsUpgrading && myProgressBar)
        {
            myProgressBar.UpdateSlider(upgrader.UpgradeTimeElapsed, upgrader.UpgradeTimeTotal);
        }
    }

    /// <summary>
    /// Looks the component up lazily. Unity's null check also triggers a fresh lookup if the cached
    /// component has been destroyed.
    /// </summary>
    private ItemUpgrade GetItemUpgrade()
    {
        if (!upgrader)
        {
            upgrader = GetComponent<ItemUpgrade>();
        }
        return upgrader;
    }

    public void Init(string _saveData)
    {
        // A null or empty save string restores the upgrader with a null ID.
        GiggleTreeSaveData saveDataObject = !string.IsNullOrEmpty(_saveData) ? JsonConvert.DeserializeObject<GiggleTreeSaveData>(_saveData) : null;
        ItemUpgrade iUpgrade = GetItemUpgrade();
        // The handlers are attached before the upgrader is restored, so any of these events it
        // raises while restoring are handled.
        iUpgrade.OnUpgradeStarted += OnUpgradeStarted;
        iUpgrade.OnUpgradeComplete += OnUpgradeComplete;
        iUpgrade.OnUpgradeFinished += OnUpgradeFinished;
        upgrader.Init(saveDataObject != null ? saveDataObject.upgradeId : null);

        LoadGiggleTreeArt();
        if (iUpgrade.IsUpgrading)
        {
            StartProgressBar();
        }
        else
        {
            ShowGiggleTreeUI();
            RemoveProgressBar();
        }

        initialized = true;
    }

    /// <summary>
    /// The art is replaced only when the level's prefab name changes, so levels that share a prefab
    /// keep the existing instance. The prefab is loaded from "GiggleTree/&lt;name&gt;".
    /// </summary>
    void LoadGiggleTreeArt()
    {
        GiggleTreeLimitData giggleTreeLimitData = TitleDataManager.GetGiggleTreeLimitData(Level);
        string newArtName = giggleTreeLimitData.giggleTreePrefab;
        if (newArtName != myGiggleTreeArtPrefabName)
        {
            myGiggleTreeArtPrefabName = newArtName;
            if (myGiggleTreeArt != null)
            {
                Destroy(myGiggleTreeArt.gameObject);
            }
            myGiggleTreeArt = Instantiate(Resources.Load<GiggleTreeArt>("GiggleTree/" + myGiggleTreeArtPrefabName), artContainer);
        }
    }

    public override void Selected()
    {
        base.Selected();
        // An upgrade whose timer has run out is completed on tap instead of opening the popup.
        if (upgrader.IsUpgrading && upgrader.IsFinished)
        {
            upgrader.UpgradeComplete(true);
        }
        else
        {
            ShowGiggleTreeHUD();
        }
    }

    public override void Deselected()
    {
        base.Deselected();
        UIMaster.ItemPopupMenu.Hide();
    }

    /// <summary>
    /// The tree cannot be selected until the first-time flow is complete.
    /// </summary>
    public override bool CanBeSelected()
    {
        return GameMaster.FTUEManager.IsFTUECompleted;
    }

    void ShowGiggleTreeHUD()
    {
        // No animation, camera snap or popup runs while the FTUE panel is on screen.
        if (PanelManager.Instance.IsScreenEnabled(PanelID.FTUE))
        {
            return;
        }
        anim.SetTrigger(animHashSelected);
        GameMaster.PinchZoom.StartSnappingTo(transform.position);
        UIMaster.ItemPopupMenu.ShowGiggleTreePopup(this);
    }

    /// <summary>
    /// Any result other than Started is handled as a shortage of coins.
    /// </summary>
    public void TryUpgrade()
    {
        ItemUpgrade iUpgrade = GetItemUpgrade();

        ItemUpgrade.UpgradeResults result = iUpgrade.AttemptUpgrade(Currency.Coins);
        if (result == ItemUpgrade.UpgradeResults.Started)
        {
            UIMaster.ItemPopupMenu.UpgradeGiggleTree(null);
            PanelManager.Instance.DisableScreen(PanelID.GiggleTree);
        }
        else
        {
            UI_Store.NotEnoughCoinsPopup(PanelID.GiggleTree);
        }
    }

    void ShowGiggleTreeUI()
    {
        // This returns early if the indicator is already shown, so calling it again does not
        // subscribe a second time.
        if (myGiggleTreeIndicator)
        {
            return;
        }

        UILandscapeItemGiggleTree.UILandscapeInitDataGiggleTree uiInit = new UILandscapeItemGiggleTree.UILandscapeInitDataGiggleTree()
        {
            targetTrans = targetTransform,
            itemUpgrader = Upgrader,
            OnTouchedDown = () =>
            {
                GameMaster.PlacementManager.SelectItem(this);
            },
        };
        myGiggleTreeIndicator = Subscribe<UILandscapeItemGiggleTree>(uiInit);
        // Tapping the indicator selects this item through the placement manager.
        myGiggleTreeIndicator.UpdateStateUI(0, true);
    }

    void RemoveGiggleTreeUI()
    {
        if (!myGiggleTreeIndicator)
        {
            return;
        }
        Unsubscribe<UILandscapeItemGiggleTree>();
        myGiggleTreeIndicator = null;
    }

    void StartProgressBar()
    {
        // Only one bar, one audio loop and one particle effect are made however often this is
        // called.
        if (myProgressBar)
            return;

        UILandscapeItemProgressBar.UILandscapeInitDataProgressBar uiInit = new UILandscapeItemProgressBar.UILandscapeInitDataProgressBar()
        {
            targetTrans = targetTransform,
            itemUpgrader = Upgrader,
            OnTouchedDown = () =>
            {
                GameMaster.PlacementManager.SelectItem(this);
            },
        };
        myProgressBar = Subscribe<UILandscapeItemProgressBar>(uiInit);

        upgradingAudio = AudioController.Play("UI_Building_InProgress_Lp", transform);
        upgradingAudio.primaryAudioSource.spatialBlend = 1f;
        upgradingAudio.primaryAudioSource.dopplerLevel = 0;
        upgradingAudio.primaryAudioSource.rolloffMode = AudioRolloffMode.Linear;
        // A fully 3D sound with linear rolloff and no doppler, so it fades out by the same
        // distance used for character talking.
        upgradingAudio.primaryAudioSource.maxDistance = DataLoader.CharacterDatabase.talkingAudio3DRolloff;

        SetDynamicStateUI<UILandscapeItemProgressBar.UIBuildingState >(myProgressBar, GiggleTreeState.Upgrading, GiggleTreeState.Upgrading);

        upgradingPFX.SetActive(true);
    }

    /// <summary>
    /// Shows the item only if _newState is in _states, then passes the matching state of enum T by
    /// name, or "None". T must define members with those names, or Enum.Parse throws. For example,
    /// Upgrading with the list [Upgrading] shows the bar and parses "Upgrading" from
    /// UIBuildingState.
    /// </summary>
    void SetDynamicStateUI<T>(UILandscapeItemBase _item, GiggleTreeState _newState, params GiggleTreeState[] _states)
    {
        bool forceVisible = false;
        for (int i = 0; i < _states.Length; ++i)
        {
            if (_newState == _states[i])
            {
                forceVisible = true;
            }
        }
        _item.gameObject.SetActive(forceVisible);
        string stateStr = forceVisible ? _newState.ToString() : "None";
        int stateInt = (int)System.Enum.Parse(typeof(T), stateStr);
        _item.UpdateStateUI(stateInt);
    }

    public void AttemptUpgradeSpeedUp()
    {
        if (!upgrader)
        {
            return;
        }
        upgrader.AttemptSpeedUp();
    }

    /// <summary>
    /// This can be called when nothing is shown. The particles are turned off in every case.
    /// </summary>
    void RemoveProgressBar()
    {
        if (myProgressBar != null)
        {
            Unsubscribe<UILandscapeItemProgressBar>();
            myProgressBar = null;
        }

        if (upgradingAudio != null)
        {
            upgradingAudio.Stop();
            upgradingAudio = null;
        }

        upgradingPFX.SetActive(false);
    }

    void OnUpgradeStarted(int _toLevel)
    {
        AudioController.Play("UI_UpgradeBuilding_Start");
        StartProgressBar();
        RemoveGiggleTreeUI();
    }

    /// <summary>
    /// The indicator is null after the upgrade started, so ShowGiggleTreeUI must run before
    /// UpdateStateUI. LoadGiggleTreeArt reads the new Level here.
    /// </summary>
    void OnUpgradeComplete(int _value)
    {
        RemoveProgressBar();
        GoalSystem.ProgressGoals(Goal.GoalTypes.IncreaseGiggleTreeLevel, upgrader.CurrentLevel);
        Dictionary<string, string> opts = new Dictionary<string, string>()
            {
                { "GiggleTreeLevel", upgrader.CurrentLevel.ToString() },
            };
        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Giggle_Tree_Upgrade, opts);
        UIMaster.ItemPopupMenu.OnGiggleTreeUpgradeComplete(this);
        AudioController.Play("UI_UpgradeBuilding_Skip");
        ShowGiggleTreeUI();
        myGiggleTreeIndicator.UpdateStateUI(0, true);
        LoadGiggleTreeArt();
        GameMaster.PlacementManagerLandscape.RefreshPlotUI();
    }

    void OnUpgradeFinished(int _toLevel)
    {

    }

    /// <summary>
    /// This reads the cached field without the lazy lookup, so upgradeId stays null unless
    /// GetItemUpgrade has already run.
    /// </summary>
    public string GetSaveData()
    {
        GiggleTreeSaveData saveData = new GiggleTreeSaveData();

        if (Upgrader != null)
        {
            saveData.upgradeId = Upgrader.InstanceID;
        }

        return JsonConvert.SerializeObject(saveData);
    }
}
