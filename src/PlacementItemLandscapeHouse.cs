/*
 * Runs a placed house on the landscape that can hold one hatchimal, earn coins through its money
 * generator, be built and upgraded over time, and show a mesh for each level. Init reads the saved
 * hatchimal id and glitter flag. StartWorld then restores the upgrade state, respawns the saved
 * hatchimal, builds the level mesh and the glitter effect. OnRegister subscribes four landscape
 * widgets, and CalculateUIState shows at most the ones matching a single computed house state. The
 * upgrade callbacks drive the audio, the construction and upgrade effects, and the mesh swaps
 * through SetHouseState and SetUpgradeMesh. SetHatchimal keeps the house and hatchimal linked both
 * ways and switches money generation on or off.
 */
using ClockStone;
using MeldaRia;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlacementItemLandscapeHouse : PlacementItemLandscape
{
    /// <summary>
    /// SetDynamicStateUI turns these names into each widget's own enum with Enum.Parse. Each widget
    /// enum must therefore have a member spelled the same for every state it accepts, plus a "None"
    /// member.
    /// </summary>
    public enum UILandscapeItemHouseState { None = -1, Coins, Hatchimal, Plus, Upgrading, Constructing, AwaitingComplete }
    public enum HouseStates { None, Upgrading, Constructing}

    /// <summary>
    /// Construction is an upgrade that starts from level 0; any later upgrade counts as upgrading.
    /// This reads the upgrader live, while IsUpgrading reads the state cached by SetHouseState.
    /// </summary>
    public bool IsConstructing => Upgrader.IsUpgrading && Upgrader.CurrentLevel == 0;
    public bool IsUpgrading => UpgradeState == ItemUpgrade.UpgradeState.Upgrading;
    public bool IsConstructingOrUpgrading => IsConstructing || IsUpgrading;
    public ItemUpgrade.UpgradeState UpgradeState { get; private set; }

    /// <summary>
    /// The MaxHold check means a generator with zero capacity never reports itself as full.
    /// </summary>
    public bool MaxedCurrency => MoneyGenerator.MaxedCurrency && MoneyGenerator.MaxHold > 0;
    public GameObject[] UpgradeMeshes => upgradeMeshes;
    /// <summary>
    /// Picking up is allowed only after the FTUE is done and while no build or upgrade is in
    /// progress.
    /// </summary>
    public override bool CanBePickedUp => GameMaster.FTUEManager.IsFTUECompleted && UpgradeState == ItemUpgrade.UpgradeState.None;

    public bool IsGlitterOn { get; private set; }

    public PlacementItemLandscapeHatchimal MyHatchimal { get; private set; }

    /// <summary>
    /// Upgrader levels start at 0, so CurrentLevel 2 is shown as level 3. With no upgrader the
    /// level shown is 1.
    /// </summary>
    public override int DisplayedLevel => Upgrader != null ? Upgrader.CurrentLevel + 1 : 1;

    #region Serialize Fields

    [Header("House - House Data")]

    [SerializeField]
    private Transform constructingParent;
    [SerializeField]
    private GameObject idleRoot;
    /// <summary>
    /// Holds one prefab per level, at index level minus 1: level 1 uses entry 0.
    /// </summary>
    [SerializeField] 
    private GameObject[] upgradeMeshes;
    /// <summary>
    /// OnValidate resizes this array to match upgradeMeshes, one camera offset per mesh.
    /// </summary>
    public ThumbnailCameraOffset[] upgradeThumbnailCameraOffsets;

    [Header("House - Audio")]
    public string ambientSound;
    /// <summary>
    /// The single mesh instance under ArtRoot; SetUpgradeMesh destroys it and creates a new one on
    /// each level change.
    /// </summary>
    private GameObject activeUpgradeMesh;
    #endregion

    #region Private Variables
    /// <summary>
    /// Takes priority over MyHatchimal for the widget icon. It also makes CalculateUIState choose
    /// Hatchimal over Plus before any hatchimal is assigned.
    /// </summary>
    private PlacementItemLandscapeHatchimal previewHatchimal;

    private GameObject glitterPFX;
    private GameObject constructionPFX;
    private GameObject upgradingPFX;
    private Renderer artRenderer;
    /// <summary>
    /// Selected swaps the renderer to selectedArtMaterial, a copy with a raised _FresnelVal, and
    /// Deselected puts this original back.
    /// </summary>
    private Material originalArtMaterial;
    private Material selectedArtMaterial;
    private AudioObject upgradingAudio;
    private AudioObject glitterAudio;

    private readonly string AUDIO_UpgradeHouseOneShot = "UI_UpgradeBuilding_Start";
    private readonly string AUDIO_UpgradeHouseSkip = "UI_UpgradeBuilding_Skip";

    /// <summary>
    /// The inventory id read from the "hatchiId" save key; StartWorld respawns that hatchimal when
    /// this is not empty.
    /// </summary>
    private string hatchimalItem = string.Empty;
    #endregion

    #region Init
    public override void Init(Dictionary<string, string> _data, bool _fromLoad = false)
    {
        base.Init(_data, _fromLoad);

        // Both keys are optional; when a key is missing, the defaults stay (no hatchimal, glitter
        // off). bool.Parse throws on any value other than true or false.
        if (_data.ContainsKey("hatchiId"))
        {
            hatchimalItem = _data["hatchiId"];
        }
        if (_data.ContainsKey("glitterState"))
        {
            IsGlitterOn = bool.Parse(_data["glitterState"]);
        }

        // A missing subscriber only logs an error; OnRegister then skips all widget subscriptions.
        if (!uiSubscriber)
        {
            Debug.LogError("No UILandscapeSubscriber added to " + InvItem.ItemInfo.PlacementData.ItemObjectResource + ". Please ADD ONE!!");
        }
    }
    #endregion

    #region Starting and Stopping Placement
    public override void StartWorld()
    {
        base.StartWorld();

        // The saved upgrade state is restored first, so the scaffolding and idleRoot are shown
        // correctly before the mesh is built.
        SetHouseState(Upgrader.GetUpgradeState());

        if (!string.IsNullOrEmpty(hatchimalItem))
        {
            InventoryItem fromAssetID = GameMaster.InventoryManager.Get(hatchimalItem); 
            // The pet is spawned as Transient at the house's grid position. Passing true as
            // _isLoading keeps a load from completing FTUE steps.
            PlacementItemLandscapeHatchimal existingTransientPet = GameMaster.PlacementManagerLandscape.SpawnItemOutdoor(fromAssetID, LoadedLandscapeID, gridPos, PlacementItem.ItemFlags.Transient) as PlacementItemLandscapeHatchimal;
            SetHatchimal(existingTransientPet, true);
        }

        // At level 0 (still being built), index -1 is not valid, so the fallback
        // GetArtPrefabInternal(1) uses upgradeMeshes[0]. At level 2 the mesh is upgradeMeshes[1].
        SetUpgradeMesh(Upgrader.CurrentLevel);
        // The glitter effect is always created and only switched active; ToggleGlitter just flips
        // its active state.
        glitterPFX = Instantiate(DataLoader.GlobalResources.glitterBombPFX, ArtRoot.transform);
        glitterPFX.SetActive(IsGlitterOn);
    }

    public override void OnRegister()
    {
        base.OnRegister();

        if (uiSubscriber)
        {
            // The object initializer copies MyHatchimal as it is at subscribe time. The touch
            // lambda reads MyHatchimal when it runs, so it picks up the hatchimal that is current
            // at the tap.
            uiSubscriber.Subscribe<UILandscapeItemHatchimal>(new UILandscapeItemHatchimal.UILandscapeInitDataHatchimal()
            {
                targetTrans = ArtRoot.transform,
                offsetVec3 = UIOffset,
                hatchimal = MyHatchimal,
                OnTouchedDown = () => { GameMaster.PlacementManager.PickupItem(MyHatchimal); }
            });

            // Runs after the hatchimal widget is subscribed, because SetupHatchimalUI fetches that
            // widget to set its icon.
            SetupHatchimalUI();


            uiSubscriber.Subscribe<UILandscapeMoneyGenerator>(new UILandscapeItemBase.UILandscapeInitData()
            {
                targetTrans = ArtRoot.transform,
                offsetVec3 = UIOffset,
                OnTouchedDown = CollectMoney
            });
            uiSubscriber.Subscribe<UILandscapeItemProgressBar>(new UILandscapeItemProgressBar.UILandscapeInitDataProgressBar()
            {
                targetTrans = ArtRoot.transform,
                itemUpgrader = Upgrader,
                offsetVec3 = UIOffset,
                OnTouchedDown = OnTouchUpUIProgressBar
            });

            // The icon index is CurrentLevel minus 1, clamped at 0: levels 0 and 1 both give icon
            // 0, and level 3 gives icon 2.
            uiSubscriber.GetUIItem<UILandscapeItemProgressBar>().ImportSprites(new Sprite[] { ResourceManager.GetIconSprite(InvItem.ItemInfo.ItemId, Mathf.Max(Upgrader.CurrentLevel-1, 0)) });


            // Tapping this widget finishes the pending upgrade directly through
            // UpgradeComplete(true).
            uiSubscriber.Subscribe<UILandscapeItemAwaitingComplete>(new UILandscapeItemAwaitingComplete.UILandscapeInitDataAwaitingComplete()
            {
                targetTrans = ArtRoot.transform,
                offsetVec3 = UIOffset,
                OnTouchedDown = () => { Upgrader.UpgradeComplete(true); }
            });
        }
    }

    public override void OnDeregister()
    {
        base.OnDeregister();

        if (uiSubscriber)
        {
            // Removes the same four widget types that OnRegister subscribed.
            uiSubscriber.Unsubscribe<UILandscapeItemHatchimal>();
            uiSubscriber.Unsubscribe<UILandscapeMoneyGenerator>();
            uiSubscriber.Unsubscribe<UILandscapeItemProgressBar>();
            uiSubscriber.Unsubscribe<UILandscapeItemAwaitingComplete>();
        }
    }

    public override void PutBackInInventory()
    {
        // The hatchimal is released first so it is not left linked to a house that leaves the
        // landscape: it goes back to inventory, and its own PutBackInInventory unlinks it here.
        if (MyHatchimal)
        {
            MyHatchimal.PutBackInInventory();
        }
        // With null, the old-hatchimal branch in SetHatchimal is skipped. This call only drops the
        // reference, stops money generation and refreshes the widget icon.
        SetHatchimal(null);
        base.PutBackInInventory();

        // The building count and inventory are refreshed after the base class has taken the house
        // off the landscape.
        GameMaster.PlacementManagerLandscape.UpdateBuildingCount();
        GameMaster.InventoryManager.RefreshInventory(true);
    }
    #endregion

    #region Updates

    public override void UpdateState(float _dTime)
    {
        base.UpdateState(_dTime);

        UpdateUpgrades(_dTime);

        // While playingTapAnim is set, the scale is left untouched so the tap animation controls
        // it.
        if(!playingTapAnim)
        {
            //when it has a pet, "breathe"
            if (MyHatchimal)
            {
                UpdateIdleScale(_dTime);
            }
            //otherwise, reset scale
            else if (myTrans.localScale.y > 1f)
            {
                // Only a stretched house (y above 1) is reset, so an unscaled house is not written
                // to every frame.
                myTrans.localScale = Consts.Vec3One;
            }
        }
    }

    private void UpdateIdleScale(float _dTime)
    {
        // Time.time/5 advances 0.1 every half second, so PingPong moves the y scale from 1.0 to
        // 1.1 and back once per second. Using Time.time rather than _dTime keeps every house
        // breathing in the same phase.
        float newScale = 1f + Mathf.PingPong(Time.time / 5f, 0.1f);
        // Only the up component of the unit vector is replaced by newScale; the other axes stay at
        // 1.
        myTrans.localScale = Consts.Vec3One - Consts.Vec3Up + Consts.Vec3Up * newScale;
    }

    protected virtual void UpdateUpgrades(float _dTime)
    {
        if (UpgradeState == ItemUpgrade.UpgradeState.None)
        {
            return;
        }

        // Each frame of a build or upgrade feeds the elapsed and total upgrade time to the
        // progress bar; without a bar, nothing is updated.
        UILandscapeItemProgressBar progressBarItem = uiSubscriber.GetUIItem<UILandscapeItemProgressBar>();
        if (!progressBarItem) { return; }

        progressBarItem.UpdateSlider(Upgrader.UpgradeTimeElapsed, Upgrader.UpgradeTimeTotal);
    }
    #endregion

    #region UI Updates
    /// <summary>
    /// Works out one house state, in this priority: construction, then upgrade, then the hatchimal
    /// inventory tab, then coins. It then shows the widget of type _type only if that state is in
    /// the widget's valid list. For example, a finished upgrade gives AwaitingComplete: the
    /// awaiting widget shows and the progress bar hides.
    /// </summary>
    protected override int CalculateUIState(Type _type, UILandscapeItemBase _item)
    {
        UILandscapeItemHouseState newLandscapeState = UILandscapeItemHouseState.None;
        if (IsConstructing)
        {
            if (Upgrader.IsFinished)
            {
                newLandscapeState = UILandscapeItemHouseState.AwaitingComplete;
            }
            else
            {
                newLandscapeState = UILandscapeItemHouseState.Constructing;
            }
        }
        else if (UpgradeState == ItemUpgrade.UpgradeState.Upgrading)
        {
            if (Upgrader.IsFinished)
            {
                newLandscapeState = UILandscapeItemHouseState.AwaitingComplete;
            }
            else
            {
                newLandscapeState = UILandscapeItemHouseState.Upgrading;
            }
        }
        else if (UIMaster.InvSelection.IsInventoryOn)
        {
            if (UIMaster.InvSelection.IsHatchimalTab)
            {
                if (MyHatchimal || previewHatchimal)
                {
                    newLandscapeState = UILandscapeItemHouseState.Hatchimal;
                }
                else
                {
                    newLandscapeState = UILandscapeItemHouseState.Plus;
                }
            }
        }
        else if (MoneyGenerator.ShouldShowCollect)
        {
            newLandscapeState = UILandscapeItemHouseState.Coins;
        }

        if (_type == typeof(UILandscapeItemHatchimal))
        {
            UILandscapeItemHouseState[] validStates = { UILandscapeItemHouseState.Hatchimal, UILandscapeItemHouseState.Plus };
            SetDynamicStateUI<UILandscapeItemHatchimal.HatchimalState>(_item, newLandscapeState, validStates);
        }
        else if (_type == typeof(UILandscapeMoneyGenerator))
        {
            UILandscapeItemHouseState[] validStates = { UILandscapeItemHouseState.Coins };
            SetDynamicStateUI<UILandscapeMoneyGenerator.UIMoneyGeneratorState>(_item, newLandscapeState, validStates);
        }
        else if (_type == typeof(UILandscapeItemAwaitingComplete))
        {
            UILandscapeItemHouseState[] validStates = { UILandscapeItemHouseState.AwaitingComplete };
            SetDynamicStateUI<UILandscapeItemAwaitingComplete.UIAwaitingCompleteState>(_item, newLandscapeState, validStates);
        }
        else if (_type == typeof(UILandscapeItemProgressBar))
        {
            UILandscapeItemHouseState[] validStates;
            // The progress bar accepts Upgrading or Constructing, but only the one matching the
            // current state. AwaitingComplete matches neither, so the bar hides.
            if (newLandscapeState == UILandscapeItemHouseState.Upgrading)
            {
                validStates = (new UILandscapeItemHouseState[] { UILandscapeItemHouseState.Upgrading });
            }
            else
            {
                validStates = (new UILandscapeItemHouseState[] { UILandscapeItemHouseState.Constructing });
            }
            SetDynamicStateUI<UILandscapeItemProgressBar.UIBuildingState>(_item, newLandscapeState, validStates);
        }

        // The result is always 0; the widgets have already been updated above.
        return 0;
    }

    protected void OnTouchUpUIProgressBar()
    {
        if (!Upgrader) { return; }

        // Selects the house only while time remains. After that, a tap on the bar does nothing,
        // and the awaiting-complete widget handles completion.
        if (Upgrader.UpgradeTimeRemaining > 0)
        {
            GameMaster.PlacementManager.SelectItem(this);
        }
    }

    /// <summary>
    /// The widget is shown only if _newState is in _states and the house is drawn as Art3D. The
    /// state name is then parsed into T, or "None" when hidden; for example, Coins becomes the
    /// money generator enum's Coins member.
    /// </summary>
    void SetDynamicStateUI<T>(UILandscapeItemBase _item, UILandscapeItemHouseState _newState, params UILandscapeItemHouseState[] _states)
    {
        bool shouldEnable = false;
        for (int i = 0; i < _states.Length; i++)
        {
            if (_newState == _states[i])
            {
                shouldEnable = VisType == VisibilityTypes.Art3D;
            }
        }

        _item.gameObject.SetActive(shouldEnable);
        string enumString = shouldEnable ? _newState.ToString() : "None";
        int stateInt = (int)Enum.Parse(typeof(T), enumString);
        _item.UpdateStateUI(stateInt);
    }
    #endregion

    #region Player Interactions

    protected override void OnDropped(DropResult _result)
    {
        base.OnDropped(_result);

        if (_result == DropResult.Success)
        {
            // Dropping a level-0 house starts its construction at once, paid in coins.
            if (Upgrader.CurrentLevel == 0)
            {
                AttemptUpgrade();
            }

            GameMaster.PlacementManagerLandscape.UpdateBuildingCount();

            // Placing a house completes the matching FTUE step, and the inventory panel is closed
            // if it is open.
            if (GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.PlacingHouse))
            {
                if (PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection))
                {
                    UIMaster.InvSelection.HideInventory();
                }
            }
        }
    }

    public override bool CanBeSelected()
    {
        bool sizeSelected = base.CanBeSelected();
        if (!sizeSelected) { return false; }

        // During the FTUE, a house can be selected only on the SelectHouse screen.
        if ( GameMaster.FTUEManager.IsFTUECompleted
        || GameMaster.FTUEManager.CurrentScreen.screenLabel == FTUE_Consts.ScreenLabels.SelectHouse)
        {
            return true;
        }
        return false;
    }

    public override void Selected()
    {
        base.Selected();

        GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.SelectHouse);

        if (artRenderer != null)
        {
            artRenderer.sharedMaterial = selectedArtMaterial;
        }

        // If a build or upgrade has no time left, selecting the house completes it instead of
        // opening the popup menu.
        if (UpgradeState != ItemUpgrade.UpgradeState.None
            && Upgrader.UpgradeTimeRemaining <= 0f)
        {
            Upgrader.UpgradeComplete(true);
        }
        else
        {
            ShowPopupMenu();
        }
    }

    public override void Deselected()
    {
        // During the FTUE, deselection is ignored entirely, so the highlight material and popup
        // stay up.
        if (!GameMaster.FTUEManager.IsFTUECompleted) { return; }

        base.Deselected();

        if (artRenderer != null)
        {
            artRenderer.sharedMaterial = originalArtMaterial;
        }
        UIMaster.ItemPopupMenu.Hide();
    }
    #endregion

    #region Set Transitions
    protected override void SetPosition(RaycastHit _hitData)
    {
        UILandscapesUpdatePos();

        base.SetPosition(_hitData);
    }

    protected override void SetVisibilityType(VisibilityTypes _visType, bool _force = false)
    {
        base.SetVisibilityType(_visType, _force);
        // Only Art3D and ButtonIcon change the widgets; any other visibility type leaves them as
        // they are.
        switch (_visType)
        {
            case VisibilityTypes.Art3D:
                SetLandscapeUIActive(true);
                break;
            case VisibilityTypes.ButtonIcon:
                SetLandscapeUIActive(false);
                break;
        }
    }
    #endregion

    #region Upgrades
    public override ItemUpgrade.UpgradeResults AttemptUpgrade()
    {
        // With no upgrader, the house reports AlreadyMax; otherwise, upgrades are paid in coins.
        if (!Upgrader) { return ItemUpgrade.UpgradeResults.AlreadyMax; }

        return Upgrader.AttemptUpgrade(Currency.Coins);
    }

    public override void OnValidate()
    {
        base.OnValidate();

        // Enforce Asset Balance here
        if (UpgradeMeshes != null && upgradeThumbnailCameraOffsets != null && UpgradeMeshes.Length != upgradeThumbnailCameraOffsets.Length)
        {
            Debug.LogWarning("Auto-populating missing UpgradeThumbnailCameraOffsets on: " + gameObject.name);
            int totalArrayLength = UpgradeMeshes.Length;
            ThumbnailCameraOffset[] newOffsets = new ThumbnailCameraOffset[totalArrayLength];
            for (int i = 0; i < totalArrayLength; i++)
            {
                newOffsets[i] = new ThumbnailCameraOffset();
                newOffsets[i].name = "Level " + i;
                // An existing entry is kept only if its position, rotation and stroke color all
                // differ from the defaults. An entry with a custom position but zero rotation is
                // replaced by the item's base thumbnailCameraOffset. With 3 meshes and 2 offsets,
                // entry 2 always gets the base offset.
                if (i < upgradeThumbnailCameraOffsets.Length
                    && upgradeThumbnailCameraOffsets[i].position != defaultThumbCameraOffsetPos
                    && upgradeThumbnailCameraOffsets[i].rotation != Vector3.zero
                    && upgradeThumbnailCameraOffsets[i].strokeColor != Color.black)
                {
                    newOffsets[i].position = upgradeThumbnailCameraOffsets[i].position;
                    newOffsets[i].rotation = upgradeThumbnailCameraOffsets[i].rotation;
                    newOffsets[i].strokeColor = upgradeThumbnailCameraOffsets[i].strokeColor;
                }
                else
                {
                    newOffsets[i].position = thumbnailCameraOffset.position;
                    newOffsets[i].rotation = thumbnailCameraOffset.rotation;
                    newOffsets[i].strokeColor = thumbnailCameraOffset.strokeColor;
                }
            }

            upgradeThumbnailCameraOffsets = newOffsets;
        }
    }
    #endregion

    #region Hatchimal
    public void SetHatchimal(PlacementItemLandscapeHatchimal _hatchimal, bool _isLoading = false)
    {
        var oldHatchimal = MyHatchimal;
        MyHatchimal = _hatchimal;

        // The relinking work runs only when the hatchimal actually changes, but the widget icon is
        // refreshed on every call.
        if (MyHatchimal != oldHatchimal)
        {
            // The old hatchimal is unlinked and sent back to inventory only when another one
            // replaces it. Clearing to null leaves that job to the caller, as PutBackInInventory
            // does.
            if (oldHatchimal && MyHatchimal != null)
            {
                oldHatchimal.SetHouse(null, true);
                if (_hatchimal)
                {
                    oldHatchimal.PutBackInInventory();
                }
            }

            if (MyHatchimal)
            {
                // A hatchimal moved from another house clears that house first, which also turns
                // that house's money generation off.
                if (MyHatchimal.MyHouse)
                {
                    MyHatchimal.MyHouse.SetHatchimal(null);
                }
                MyHatchimal.SetHouse(this, true);

                // The FTUE drag step is completed only by a player action, not by a load.
                if (!GameMaster.FTUEManager.IsFTUECompleted && !_isLoading)
                {
                    GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.DragHatchimalIntoHouse);

                    if (PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection))
                    {
                        UIMaster.InvSelection.HideInventory();
                    }
                }

                GoalSystem.ProgressGoals(Goal.GoalTypes.AssignToHouse, 1);
            }

            // Money generation runs exactly while a hatchimal is assigned.
            MoneyGenerator.SetMoneyGenActive(_hatchimal != null);
        }

        SetupHatchimalUI();
    }

    public void PreviewHatchimal(PlacementItemLandscapeHatchimal _preview)
    {
        // Passing null clears the preview and lets the assigned hatchimal's icon win again in
        // SetupHatchimalUI.
        previewHatchimal = _preview;
        SetupHatchimalUI();
    }

    public void SetupHatchimalUI()
    {
        if (previewHatchimal)
        {
            // Icon index -1 is passed for hatchimal icons, unlike the level-based index used for
            // the house progress bar.
            uiSubscriber.GetUIItem<UILandscapeItemHatchimal>().ImportSprites(new Sprite[] { ResourceManager.GetIconSprite(previewHatchimal.InvItem.ItemInfo.ItemId, -1) });
        }
        else if (MyHatchimal)
        {
            uiSubscriber.GetUIItem<UILandscapeItemHatchimal>().ImportSprites(new Sprite[] { ResourceManager.GetIconSprite(MyHatchimal.InvItem.ItemInfo.ItemId, -1) });
        }
    }
    #endregion

    #region Upgrading

    protected override void OnUpgradeStarted(int _toLevel)
    {
        base.OnUpgradeStarted(_toLevel);

        AudioController.Play(AUDIO_UpgradeHouseOneShot);
        // The looping build sound is created only once, so repeated starts do not stack loops. It
        // follows the house in 3D, with linear rolloff and no doppler effect.
        if (!upgradingAudio)
        {
            upgradingAudio = AudioController.Play("UI_Building_InProgress_Lp", transform);
            upgradingAudio.primaryAudioSource.spatialBlend = 1f;
            upgradingAudio.primaryAudioSource.dopplerLevel = 0f;
            upgradingAudio.primaryAudioSource.rolloffMode = AudioRolloffMode.Linear;
            upgradingAudio.primaryAudioSource.maxDistance = DataLoader.CharacterDatabase.talkingAudio3DRolloff;
        }

        SetHouseState(ItemUpgrade.UpgradeState.Upgrading);
    }


    protected override void OnUpgradeComplete(int _toLevel)
    {
        base.OnUpgradeComplete(_toLevel);

        var progressBarUI = uiSubscriber.GetUIItem<UILandscapeItemProgressBar>();
        progressBarUI.UpdateSlider(1, 1);

        // If the FTUE has not yet reached or passed HouseBuilt, it is advanced straight to that
        // screen.
        bool upgradingHouseFTUEScreenActive =
            GameMaster.FTUEManager.CurrentScreen != null &&
            GameMaster.FTUEManager.CurrentScreen.screenLabel != FTUE_Consts.ScreenLabels.HouseBuilt
            && !GameMaster.FTUEManager.HasScreenBeenPassed(FTUE_Consts.ScreenLabels.HouseBuilt);

        if (upgradingHouseFTUEScreenActive)
        {
            GameMaster.FTUEManager.CompleteAllScreensTo(FTUE_Consts.ScreenLabels.HouseBuilt);
        }

        // Goals and achievements count only levels above 1, so the first construction (0 to 1) is
        // not counted as an upgrade.
        if (Upgrader.CurrentLevel > 1)
        {
            GoalSystem.ProgressGoalsByItem(InvItem.ItemInfo, 1, Goal.GoalTypes.UpgradeHouse);
            GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.HatchiHomeImprovement, 1);
        }

        AudioController.Play(AUDIO_UpgradeHouseOneShot);
        // The loop reference is cleared so the next OnUpgradeStarted creates a fresh loop.
        if (upgradingAudio != null)
        {
            upgradingAudio.Stop();
            upgradingAudio = null;
        }
        AudioController.Play(AUDIO_UpgradeHouseSkip);

        // State None removes the scaffolding and effects before the new level mesh is swapped in.
        SetHouseState(ItemUpgrade.UpgradeState.None);

        UIMaster.ItemPopupMenu.OnHouseUpgradeComplete(this);
        SetUpgradeMesh(_toLevel);
    }

    protected override void OnUpgradeFinished(int _toLevel)
    {
        base.OnUpgradeFinished(_toLevel);
        // The loop is stopped by name here; the upgradingAudio reference itself is cleared later,
        // in OnUpgradeComplete.
        AudioController.Stop("UI_Building_InProgress_Lp");
        AudioController.Play("UI_BuildingConstruction_FinishWait");

        // The house is deselected so the next tap goes through Selected again, which completes the
        // upgrade once no time remains.
        if (GameMaster.PlacementManager.SelectedPlacementItem == this)
        {
            GameMaster.PlacementManager.DeselectItem();
        }
    }

    private void SetUpgradeMesh(int _mesh)
    {
        if (activeUpgradeMesh)
        {
            Destroy(activeUpgradeMesh);
            activeUpgradeMesh = null;
        }
        if (upgradeMeshes.IsValidIndex(_mesh - 1))
        {
            activeUpgradeMesh = Instantiate(upgradeMeshes[_mesh - 1], ArtRoot.transform);
        }
        else
        {
            activeUpgradeMesh = Instantiate(GetArtPrefabInternal(1), ArtRoot.transform);
        }

        if (activeUpgradeMesh != null)
        {
            // The renderer and both materials are captured again for each new mesh, and the
            // highlight copy gets _FresnelVal 10.
            artRenderer = activeUpgradeMesh.GetComponent<Renderer>();
            originalArtMaterial = artRenderer.sharedMaterial;
            selectedArtMaterial = Instantiate(originalArtMaterial);
            selectedArtMaterial.SetFloat("_FresnelVal", 10f);
        }
        // The layer is set on the whole house hierarchy, so the newly created mesh can also be
        // selected.
        Transforms.SetLayerRecursively(transform, (int)Layers.Landscape_Selectable);
    }

    internal override GameObject GetArtPrefabInternal(int _level = 1)
    {
        // Maps level 1 to upgradeMeshes[0]; valid only for levels 1 through upgradeMeshes.Length.
        return upgradeMeshes[_level - 1];
    }


    protected virtual void SetHouseState(ItemUpgrade.UpgradeState _state)
    {
        UpgradeState = _state;
        // The construction branch is chosen from the live upgrader (an upgrade at level 0), not
        // from _state alone.
        if (IsConstructing)
        {
            constructingParent.gameObject.SetActive(true);
            // The scaffolding art is created only when the parent is empty, and the effect only
            // when none exists, so repeated calls add no duplicates.
            if (constructingParent.childCount == 0)
            {
                Instantiate(DataLoader.GlobalResources.buildingConstructingArtPrefab, constructingParent);
            }

            if (constructionPFX == null)
            {
                constructionPFX = Instantiate(DataLoader.GlobalResources.buildingConstructionPFX, constructingParent);
            }

            UILandscapeItemHouseState[] validStates = { UILandscapeItemHouseState.Constructing };
            SetDynamicStateUI<UILandscapeItemProgressBar.UIBuildingState>(uiSubscriber.GetUIItem<UILandscapeItemProgressBar>(), UILandscapeItemHouseState.Constructing, validStates);
            // The idle art is hidden during construction but kept visible during upgrades.
            idleRoot.SetActive(false);
        }
        else
        {
            switch (UpgradeState)
            {
                case (ItemUpgrade.UpgradeState.None):
                    {
                        constructingParent.gameObject.SetActive(false);

                        if (constructionPFX != null)
                        {
                            Destroy(constructionPFX);
                        }
                        if (upgradingPFX != null)
                        {
                            Destroy(upgradingPFX);
                        }

                        idleRoot.SetActive(true);
                        break;
                    }
                case (ItemUpgrade.UpgradeState.Upgrading):
                    {
                        constructingParent.gameObject.SetActive(false);
                        if (upgradingPFX == null)
                        {
                            upgradingPFX = Instantiate(DataLoader.GlobalResources.buildingUpgradingPFX, ArtRoot.transform);
                        }
                        
                        UILandscapeItemHouseState[] validStates = { UILandscapeItemHouseState.Upgrading };
                        SetDynamicStateUI<UILandscapeItemProgressBar.UIBuildingState>(uiSubscriber.GetUIItem<UILandscapeItemProgressBar>(), UILandscapeItemHouseState.Upgrading, validStates);
                        idleRoot.SetActive(true);
                        break;
                    }
            }
        }
    }
    #endregion

    #region Popup Menu
    public void ShowPopupMenu()
    {
        // Stores this house as the selected house data before the popup reads it.
        PlacementManagerIndoor.SetSelectedHouseData(this);
        UIMaster.ItemPopupMenu.ShowHousePopup(this);
    }
    #endregion

    #region Helper Methods
    public Vector3 GetHatchimalSnapPos()
    {
        var housePos = ArtRoot.transform.position;
        // Moves the snap point back along z by half the grid's x size, rounded; a gridSize.x of 4
        // gives 2.
        housePos.z -= Mathf.RoundToInt(gridSize.x / 2.0f);
        return housePos;
    }
    #endregion

    #region Toggle Options

    public void ToggleGlitter(string[] _toggleOnSounds, string[] _toggleOffSounds)
    {
        // Turning glitter on plays every toggle-on sound and starts a looping 3D ambient sound at
        // the house. Turning it off plays the toggle-off sounds and stops that loop.
        IsGlitterOn = !IsGlitterOn;
        if (glitterPFX != null)
        {
            glitterPFX.SetActive(IsGlitterOn);
        }
        if (IsGlitterOn)
        {
            for (int i = 0; i < _toggleOnSounds.Length; i++)
            {
                AudioController.Play(_toggleOnSounds[i]);
            }
            glitterAudio = AudioController.Play("Amb_GiggleTree", transform);
            glitterAudio.primaryAudioSource.spatialBlend = 1f;
            glitterAudio.primaryAudioSource.dopplerLevel = 0f;
            glitterAudio.primaryAudioSource.rolloffMode = AudioRolloffMode.Linear;
            glitterAudio.primaryAudioSource.maxDistance = DataLoader.CharacterDatabase.talkingAudio3DRolloff;
        }
        else
        {
            for (int i = 0; i < _toggleOffSounds.Length; i++)
            {
                AudioController.Play(_toggleOffSounds[i]);
            }

            if (glitterAudio != null)
            {
                glitterAudio.Stop();
                glitterAudio = null;
            }
        }
    }
    #endregion
}
