/*
 * Base component for items a player places, drags and taps in the world. Spawning runs
 * FinishSpawning: it assigns a world id if none was loaded, lets Init read the save dictionary,
 * registers with the placement manager, then StartWorld passes the loaded custom data to the
 * upgrade and money components. While dragging, UpdateMovement raycasts on each call and switches
 * between the 3D art and a UI dragging icon. Drop then sends the item back to the inventory, into
 * a sell flow, or back into the world. Flags are computed lazily from the overridable
 * GetDefaultFlags.
 */
using ClockStone;
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using static ClockStone.AudioController;

public abstract class PlacementItem : MonoBehaviour, ISelectable
{
    /// <summary>
    /// Bit flags combined with SetFlag; Invalid is only the "not yet computed" marker for
    /// currentFlags_internal, and None through NonItemInstance are single bits.
    /// </summary>
    public enum ItemFlags
    {
        Invalid = -1,
        None = 0,
        Transient = 1 << 0,
        NonRegistered = 1 << 1,
        ManualPlacementCount = 1 << 2,
        NonItemInstance = 1 << 3,
        Count = 1 << 4,
    }

    /// <summary>
    /// Changed through SetState and dispatched each UpdateState; only entering Placing runs extra
    /// logic.
    /// </summary>
    public enum States
    {
        Idle,
        Tapping,
        PickingUp,
        Placing,
        Preview
    }

    /// <summary>
    /// Art3D keeps the GameObject active; ButtonIcon deactivates it and shows the inventory
    /// dragging icon instead (see SetVisibilityType).
    /// </summary>
    public enum VisibilityTypes
    {
        Art3D,
        ButtonIcon,
    }

    public enum InteractionType
    {
        NONE = 0,
        Idle = 1,
        Sit = 2,
        Sleep = 3,
        Bounce = 4,
        Swing = 5,
        Slide = 6,
        Dive = 7
    }

    /// <summary>
    /// Each new instance copies defaultThumbCameraOffsetPos at construction, so changing the static
    /// later does not touch existing offsets.
    /// </summary>
    [System.Serializable]
    public class ThumbnailCameraOffset
    {
        [UnityEngine.HideInInspector] public string name = "Level 1";
        public Vector3 position = defaultThumbCameraOffsetPos;
        public Vector3 rotation = Vector3.zero;
        public Color strokeColor = Color.black;
    }

    /// <summary>
    /// Used by SpawnPreviewItem: Scale is a uniform local scale, Offset a local position and
    /// Rotation Euler angles in degrees.
    /// </summary>
    [System.Serializable]
    public class PreviewData
    {
        public float Scale = 1;
        public Vector3 Offset = Vector3.zero;
        public Vector3 Rotation = Vector3.zero;
    }

    //----------------------------------------------------------------
    [HeaderAttribute("Main Hierarchy")]
    [SerializeField] private GameObject artRoot;

    /// <summary>
    /// Passed to ShakeCamera only when a drop succeeds.
    /// </summary>
    [SerializeField] private float placementShakeStrength = 1f;
    [HeaderAttribute("Pickup/Drop")]
    [SerializeField] private GameObject[] disableWhileBeingMoved;

    [HeaderAttribute("Thumbnail Icon")]
    public ThumbnailCameraOffset thumbnailCameraOffset;

    [HeaderAttribute("3D Preview")]
    [SerializeField] private PreviewData previewData;

    [HeaderAttribute("Audio - Manual Overrides")]
    [SerializeField] internal string[] grabbingAudioOverride = null, pickupAudioOverride = null, dropAudioOverride = null, tapOnAudioOverride = null;
    [HeaderAttribute("Audio - Additional")]
    [SerializeField] internal string[] grabbingAudioAdditional = null, pickupAudioAdditional = null, dropAudioAdditional = null, tapOnAudioAdditional = null;

    [HeaderAttribute("Events")]
    [SerializeField] protected FXTypes onTappedFXType = 0;

    [SerializeField] private bool hasPickupWaitTime = true;

    /// <summary>
    /// Time.time when the tap scale animation began; playingTapAnim gates UpdateSelectedAnim.
    /// </summary>
    private float tapAnimTime = 0;
    protected bool playingTapAnim = false;
    protected Transform myTrans = null;

    /// <summary>
    /// Reused as the out target of the raycast in UpdateMovement and then handed to SetPosition.
    /// </summary>
    protected RaycastHit raycastHit = new RaycastHit();

    /// <summary>
    /// Null when no pop animation is running; progress runs 0 to 1 at popAnimSpeed per second (1 /
    /// duration).
    /// </summary>
    private PlacementManager.PopAnimInfo popAnimInfo = null;
    private float popAnimProgress = 1, popAnimSpeed = 0;

    /// <summary>
    /// Set by UpdateMovement whenever the pointer is over UI or the ray misses, read by
    /// IsDroppedOutOfWorld, and cleared by Drop.
    /// </summary>
    protected bool draggedOutOfWorld = false;

    public static Vector3 defaultThumbCameraOffsetPos = new Vector3(0, 0, -2.5f);

    /// <summary>
    /// -1 means unassigned; FinishSpawning asks for a new id only in that case, so an id loaded
    /// from key "a" is kept.
    /// </summary>
    private int worldInstanceID = -1;
    private ItemFlags currentFlags_internal = ItemFlags.Invalid;

    /// <summary>
    /// Created by Init from the JSON under key "f" and consumed later by StartWorld.
    /// </summary>
    private Dictionary<string, string> customData;

    //----------------------------------------------------------------
    public virtual int DisplayedLevel { get { return Upgrader != null ? Upgrader.CurrentLevel + 1 : 1; } }

    /// <summary>
    /// Requires InvItem to be set by Init; reading it when InvItem is null throws a
    /// NullReferenceException.
    /// </summary>
    public ItemCategories ItemCategory { get { return this.InvItem.ItemInfo.PlacementData.ItemCategory; } }

    public bool HasPickupWaitTime { get { return hasPickupWaitTime; } }

    public PreviewData PreviewInfo { get { return previewData; } }
    public virtual Transform ShakeTrans { get { return ArtRoot ? ArtRoot.transform : transform; } }

    /// <summary>
    /// Falls back to this GameObject when artRoot is unassigned; Unity's bool conversion also
    /// treats a destroyed object as unassigned.
    /// </summary>
    public virtual GameObject ArtRoot { get { return artRoot ? artRoot : gameObject; } }

    //----------------------------------------------------------------
    public virtual InteractionType Interaction { get { return InteractionType.NONE; } }
    /// <summary>
    /// -1 is the default for both entry and exit interactions.
    /// </summary>
    public virtual int InteractionOnEntry { get { return -1; } }
    public virtual int InteractionOnExit { get { return -1; } }

    //----------------------------------------------------------------
    public int WorldInstanceID { get { return worldInstanceID; } private set { worldInstanceID = value; } }
    /// <summary>
    /// Awake sets Idle; afterwards it changes only through SetState.
    /// </summary>
    public States PlacementState { get; private set; }
    /// <summary>
    /// Starts as Art3D, the enum's zero value, until SetVisibilityType runs.
    /// </summary>
    public VisibilityTypes VisType { get; private set; }

    //----------------------------------------------------------------
    protected virtual LayerMask TargetLayerMask { get { return 1 << 9; } }

    /// <summary>
    /// Looked up from the inventory by key "b" in Init; stays null for NonItemInstance items or
    /// saves without "b".
    /// </summary>
    public InventoryItem InvItem { get; private set; }

    protected virtual bool PlayPopAnimOnRelease { get { return true; } }

    /// <summary>
    /// This is the same object as UIMaster.InvSelection, which other methods use directly.
    /// </summary>
    protected UI_InvSelection BuildMenu { get { return UIMaster.InvSelection; } }

    public virtual bool CanBePickedUp { get { return true; } }

    /// <summary>
    /// Lazy so the virtual GetDefaultFlags runs on first use rather than during construction.
    /// SetFlag reads before writing, so the defaults are merged before any change. Example: for an
    /// accessory, the first read yields Transient|NonRegistered|ManualPlacementCount = 7.
    /// </summary>
    private ItemFlags currentFlags
    {
        get
        {
            if (currentFlags_internal == ItemFlags.Invalid)
            {
                currentFlags_internal = GetDefaultFlags();
            }
            return currentFlags_internal;
        }
        set { currentFlags_internal = value; }
    }

    //----------------------------------------------------------------
    public bool IsMaxLevel { get { return Upgrader ? Upgrader.IsMaxLevel : true; } }
    /// <summary>
    /// Both are cached from sibling components in Awake and stay null when the component is absent.
    /// </summary>
    public ItemUpgrade Upgrader { get; private set; }
    public MoneyGenerator MoneyGenerator { get; private set; }

    //----------------------------------------------------------------
    protected abstract void SetPosition(RaycastHit _hitData);

    //----------------------------------------------------------------
    #region Overrides

    public virtual void OnValidate()
    { }

    /// <summary>
    /// Must run before Init, because Init subscribes to Upgrader events and null-checks Upgrader.
    /// </summary>
    public virtual void Awake()
    {
        myTrans = transform;
        this.PlacementState = States.Idle;
        MoneyGenerator = GetComponent<MoneyGenerator>();
        Upgrader = GetComponent<ItemUpgrade>();
    }

    /// <summary>
    /// Reads the save keys "b" (inventory instance), "a" (world id) and "f" (JSON custom data).
    /// customData is never null afterwards, even when "f" is missing.
    /// </summary>
    public virtual void Init(Dictionary<string, string> _data, bool _fromLoad = false)
    {
        if (!HasAnyFlags(ItemFlags.NonItemInstance) && _data.ContainsKey("b"))
        {
            this.InvItem = GameMaster.InventoryManager.Get(_data["b"]);
            // Marks the inventory entry as no longer new once it is placed.
            this.InvItem.IsNew = false;
        }

        if (_data.ContainsKey("a"))
        {
            // int.Parse throws if the saved id is not a number.
            WorldInstanceID = int.Parse(_data["a"]);
        }

        //load custom data
        customData = new Dictionary<string, string>();
        if (_data.ContainsKey("f"))
        {
            // Json.NET returns null for the JSON text "null", which the next check replaces with
            // an empty dictionary.
            customData = JsonConvert.DeserializeObject<Dictionary<string, string>>(_data["f"]);
            if(customData == null)
            {
                customData = new Dictionary<string, string>();
            }
        }
        
        if (Upgrader)
        {
            Upgrader.OnUpgradeStarted += OnUpgradeStarted;
            Upgrader.OnUpgradeComplete += OnUpgradeComplete;
            Upgrader.OnUpgradeFinished += OnUpgradeFinished;
        }
    }

    /// <summary>
    /// Must follow Init; LoadCustomSaveData indexes customData, which Init creates.
    /// </summary>
    public virtual void StartWorld()
    {
        LoadCustomSaveData(customData);
    }

    public virtual void OnRegister() { }
    public virtual void OnDeregister() { }

    //----------------------------------------------------------------
    public void FinishSpawning(Dictionary<string, string> _saveData)
    {
        if (WorldInstanceID == -1)
        {
            WorldInstanceID = PlacementManager.NewWorldInstanceID();
        }
        Init(_saveData);
        GameMaster.PlacementManager.RegisterItem(this);
        StartWorld();

        //mark changed
        if(!HasAnyFlags(ItemFlags.ManualPlacementCount))
        {
            GameMaster.PlacementManager.MarkItemChanged(this, PlacementModification.Placed);
        }
    }

    /// <summary>
    /// The tap scale animation advances in every state before the state handler runs; a state
    /// outside the enum throws.
    /// </summary>
    public virtual void UpdateState(float _dTime)
    {
        UpdateSelectedAnim();
        switch (this.PlacementState)
        {
            case States.Idle: this.UpdateIdle(); break;
            case States.Tapping: this.UpdateTapping(); break;
            case States.PickingUp: this.UpdatePickingUp(); break;
            case States.Placing: this.UpdatePlacing(); break;
            case States.Preview: this.UpdatePreview(); break;
            default: throw new UnityException("Unhandled state " + this.PlacementState);
        }
    }

    protected virtual void UpdateIdle()
    {
    }

    protected virtual void UpdateTapping()
    {

    }

    protected virtual void UpdatePickingUp()
    {


    }

    protected virtual void UpdatePlacing()
    {


    }

    protected virtual void UpdatePreview()
    { }

    protected virtual void SetTargetLayerMask() { }

    /// <summary>
    /// The previous state is captured before overwriting so SetStatePlacing can tell where the item
    /// came from.
    /// </summary>
    public void SetState(States _state)
    {
        States oldState = this.PlacementState;
        this.PlacementState = _state;

        switch (_state)
        {
            case States.Idle: break;
            case States.PickingUp: break;
            case States.Placing: SetStatePlacing(oldState); break;
            case States.Preview: break;
            case States.Tapping: break;
        }
    }

    /// <summary>
    /// Coming from PickingUp, each goal is reduced by 1. A later successful OnDropped adds 1, so
    /// lifting a world item and dropping it back changes nothing overall.
    /// </summary>
    protected virtual void SetStatePlacing(States _fromState)
    {
        if (_fromState == States.PickingUp)
        {
            //progress placing items goal from inventory
            GoalSystem.ProgressGoalsByItem(InvItem.ItemInfo, -1, Goal.GoalTypes.PlaceSpecificItem);
            GoalSystem.ProgressGoalsByItem(InvItem.ItemInfo, -1, Goal.GoalTypes.PlaceItemCategory);
        }

        // NonItemInstance items skip the dragging icon and trash setup, which both need InvItem.
        if (!HasAnyFlags(ItemFlags.NonItemInstance))
        {
            if (Upgrader == null)
            {
                UIMaster.InvSelection.SetDraggingIconSprite(InvItem);
            }
            else
            {
                UIMaster.InvSelection.SetDraggingIconSprite(InvItem, Upgrader.CurrentLevel);
            }

            UIMaster.InvSelection.SetTrashEnabled(InvItem.ItemInfo.IsSellable);
        }
        // Forced so the object and icon state are reapplied even if VisType already reads Art3D.
        SetVisibilityType(VisibilityTypes.Art3D, true);

        StartPopAnim(GameMaster.PlacementManager.pickupAnimInfo);

        if (disableWhileBeingMoved != null)
        {
            for (int i = 0; i < disableWhileBeingMoved.Length; i++)
            {
                disableWhileBeingMoved[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Works in two passes: the first picks the result and sound, the second picks the route by
    /// touch type. Over the trash or inventory, UpdateMovement will have set draggedOutOfWorld, so
    /// the result is usually OffWorld. An Inventory touch still reports Success.
    /// </summary>
    public DropResult Drop()
    {
        DropResult dropResult = DropResult.Success;
        UI_InvSelection.InventoryTouchTypes touchedType = UIMaster.InvSelection.GetTouchedPositionType();

        if (touchedType == UI_InvSelection.InventoryTouchTypes.Inventory)
        {
            AudioController.Play("UI_PlaceItem");
        }
        else if (IsDroppedOutOfWorld())
        {
            dropResult = DropResult.OffWorld;
            AudioController.Play("UI_Off");
        }
        else if (IsDropBlocked())
        {
            dropResult = DropResult.Blocked;
            AudioController.Play("UI_Off");
        }
        else
        {
            GameMaster.PlacementManager.PlayDroppedAudio(this);
        }

        // Cleared before routing so the next drag starts as in-world.
        draggedOutOfWorld = false;

        switch (touchedType)
        {
            case UI_InvSelection.InventoryTouchTypes.Inventory:
            case UI_InvSelection.InventoryTouchTypes.DraggingOn:
                // After the tutorial, houses ask for confirmation first; Yes returns the item, No
                // drops it back as OffWorld.
                if (ItemCategory == ItemCategories.OutdoorHouse && GameMaster.FTUEManager.IsFTUECompleted)
                {
                    ShowReturnHouseToInventoryPopup(ReturnHouseToInventoryConfirmed, ReturnHouseToInventoryCancelled);
                }
                else
                {
                    PutBackInInventory();
                }
                break;
            case UI_InvSelection.InventoryTouchTypes.Trash:
                UIMaster.InvSelection.ResetTrashIcon();
                // For houses, Yes opens the sell popup and No drops the house back into the world.
                if (ItemCategory == ItemCategories.OutdoorHouse)
                {
                    //attempt to move back in inventory before selling
                    ShowReturnHouseToInventoryPopup(ShowTrashItemPopup, ReturnHouseToInventoryCancelled);
                }
                else
                {
                    // The sell popup is only queued, and the item goes back to the inventory at
                    // once. A cancel therefore leaves it in the inventory, since
                    // PopupSellItemCancelled acts only for houses.
                    ShowTrashItemPopup();
                    PutBackInInventory();
                }
                break;
            case UI_InvSelection.InventoryTouchTypes.None:
            case UI_InvSelection.InventoryTouchTypes.DraggingOff:
                // Blocked and OffWorld results also end in OnDropped, but skip its Success-only
                // steps.
                OnDropped(dropResult);
                break;
        }

        // The trash icon is disabled after every drop, whatever the route.
        UIMaster.InvSelection.SetTrashEnabled(false);

        return dropResult;
    }

    void ShowReturnHouseToInventoryPopup(System.Action<PopupReturnData> _yesAction, System.Action<PopupReturnData> _noAction = null)
    {
        Popup.PopupInfoYesNo _info = new Popup.PopupInfoYesNo(_yesAction, _noAction);
        _info.titleLabelsID = LocIDs.Popup_ReturnHouseToInventory_Title;
        _info.messageLabelsID = LocIDs.Popup_ReturnHouseToInventory;
        _info.confirmData = new Popup.PopupCallbackData(LocIDs.Confirm_Yes);
        _info.cancelData = new Popup.PopupCallbackData(LocIDs.Confirm_No);

        UIMaster.PopupManager.PopupOrQueue(_info);
    }

    void ReturnHouseToInventoryConfirmed(PopupReturnData _popupReturnData = null)
    {
        PutBackInInventory();
    }

    /// <summary>
    /// Using OffWorld restores visibility and the drop pop without goal progress, camera shake or
    /// re-enabling disableWhileBeingMoved.
    /// </summary>
    void ReturnHouseToInventoryCancelled(PopupReturnData _popupReturnData = null)
    {
        OnDropped(DropResult.OffWorld);
    }

    /// <summary>
    /// The parameter is optional so this can also serve as a popup Yes callback. The price shown is
    /// 75% of ItemValue truncated: a value of 10 gives 7.5, shown as 7.
    /// </summary>
    void ShowTrashItemPopup(PopupReturnData _popupReturnData = null)
    {
        Popup.PopupInfoSellItem _info = new Popup.PopupInfoSellItem(InvItem.InstanceId, PopupSellItemConfirmed, PopupSellItemCancelled);
        
        _info.titleLabelsID = LocIDs.Popup_SellItem_Title;
        _info.messageLabelsID = LocIDs.Popup_SellItem_Description;
        _info.messageSubstrings = new string[]
        {
            LocManager.instance.Get((int)InvItem.ItemInfo.DisplayName),
            ((int)(InvItem.ItemInfo.ItemValue * 0.75f)).ToString(),
            InvItem.ItemInfo.PurchaseType.ToString()
        };
        _info.confirmData = new Popup.PopupCallbackData(LocIDs.Confirm_Yes);
        _info.cancelData = new Popup.PopupCallbackData(LocIDs.Confirm_No);

        UIMaster.PopupManager.PopupOrQueue(_info);
    }

    /// <summary>
    /// Houses are put back in the inventory before the sale; other items were already returned in
    /// Drop.
    /// </summary>
    void PopupSellItemConfirmed(PopupReturnData _data)
    {
        if(ItemCategory == ItemCategories.OutdoorHouse)
        {
            PutBackInInventory();
        }

        // The sell popup delivers its own ReturnData. The cast assumes this callback is only ever
        // wired to PopupInfoSellItem.
        PopupSellItem.ReturnData returnData = (PopupSellItem.ReturnData)_data;
        SellItem(returnData.amountToSell);
    }

    void PopupSellItemCancelled(PopupReturnData _data)
    {
        if (ItemCategory == ItemCategories.OutdoorHouse)
        {
            //no action on cancel, no selling, no inventory. Just put it back on the world.
            OnDropped(DropResult.OffWorld);
        }
    }

    /// <summary>
    /// The spinning blocker stays up until OnSaleSuccess or OnSaleFailed hides it; CanBeSelected
    /// returns false while it is shown.
    /// </summary>
    protected virtual void SellItem(int _amount = 1)
    {
        UIMaster.SpinningBlocker.Show();
        GameMaster.PlayFabManager.SellItem(InvItem.InstanceId, _amount, OnSaleSuccess, OnSaleFailed);
    }

    /// <summary>
    /// Profit is credited locally with the PlayFabIgnored reason, and the sold amount is removed
    /// from the inventory by instance id.
    /// </summary>
    void OnSaleSuccess(SellItemResult _result)
    {
        UIMaster.SpinningBlocker.Hide();

        Currency profitCurrency = CurrencyManager.CurrencyCodeToType(_result.virtualCurrency);
        CurrencyManager.AddItem(profitCurrency, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, _result.profit);
        GameMaster.InventoryManager.RemovedFromPlayFab(_result.instanceId, _result.amount);
    }

    void OnSaleFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayGenericCategorizedError(_error);
    }

    /// <summary>
    /// Success adds the +1 goal progress, the pop, the camera shake and the reactivations. Every
    /// result sets Art3D and restarts the drop pop. In the non-success case popAnimSpeed keeps its
    /// value from the last StartPopAnim call.
    /// </summary>
    protected virtual void OnDropped(DropResult _result)
    {
        if (_result == DropResult.Success)
        {
            //progress placing items goal from world
            GoalSystem.ProgressGoalsByItem(InvItem.ItemInfo, 1, Goal.GoalTypes.PlaceSpecificItem);
            GoalSystem.ProgressGoalsByItem(InvItem.ItemInfo, 1, Goal.GoalTypes.PlaceItemCategory);

            if (PlayPopAnimOnRelease)
            {
                StartPopAnim(GameMaster.PlacementManager.dropAnimInfo);
            }

            GameMaster.PinchZoom.ShakeCamera(DataLoader.GlobalResources.PlaceItemShake, placementShakeStrength);

            if (disableWhileBeingMoved != null)
            {
                for (int i = 0; i < disableWhileBeingMoved.Length; i++)
                {
                    disableWhileBeingMoved[i].SetActive(true);
                }
            }

            // Let the inventory know that it has been dropped into the world
            if (!HasAnyFlags(ItemFlags.NonItemInstance))
            {
                BuildMenu.ItemDroppedInWorld(InvItem);
            }
        }

        SetVisibilityType(VisibilityTypes.Art3D);

        popAnimInfo = GameMaster.PlacementManager.dropAnimInfo;
        popAnimProgress = 0f;
    }

    public virtual void PutBackInInventory()
    {
        GameMaster.PlacementManager.ItemPlacedInInventory(this);
    }

    /// <summary>
    /// Selection is refused while the spinning blocker panel is enabled, for example during a sale
    /// request.
    /// </summary>
    public virtual bool CanBeSelected()
    {
        return !PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker);
    }

    /// <summary>
    /// Taps run in a fixed order: XP roll, money collection, theme sound, category sound, effect,
    /// lamp toggle, goal and achievement progress, then the scale animation.
    /// </summary>
    public virtual void Selected()
    {
        //randomly spawn xp on the item
        if (InvItem != null && InvItem.ItemInfo.PlacementData.CanSpawnGiftOnTap)
        {
            float tapXPChance = TitleDataManager.HatchTitleData.miscData.xpTapChance;
            // With xpTapChance 0.1, about one tap in ten starts a 1 XP flyout from the item.
            if (UnityEngine.Random.Range(0f, 1f) < tapXPChance)
            {
                UIMaster.CurrencyFlyoutManager.StartFlyoutFromWorldPos(UI_CurrencyFlyoutManager.FlyoutTypes.XP
                                                                        , transform
                                                                        , 1
                                                                        , 1
                                                                        , CurrencyManager.CurrencyModifyReasons.BuildingFlyout);
            }
        }

        if (MoneyGenerator && MoneyGenerator.ShouldShowCollect)
        {
            CollectMoney();
        }

        // Theme and category tap sounds can both play; a null or empty name skips either one.
        string audioName = InvItem != null ? DataLoader.AudioDatabase.GetAudioTapOn(InvItem.ItemInfo.Theme) : null;
        if (!string.IsNullOrEmpty(audioName))
        {
            AudioController.Play(audioName);
        }

        audioName = InvItem != null ? DataLoader.AudioDatabase.GetAudioCategoriesTapOn(ItemCategory) : null;
        if (!string.IsNullOrEmpty(audioName))
        {
            AudioController.Play(audioName);
        }

        if (onTappedFXType != 0)
        {
            FXMaster.EmitFX(onTappedFXType, artRoot.transform.position, artRoot.transform);
        }

        // Tapping any of the three lamp categories toggles the indoor lights.
        if (InvItem != null
            && (ItemCategory == ItemCategories.IndoorWallLamp
            || ItemCategory == ItemCategories.IndoorHangingLamp
            || ItemCategory == ItemCategories.IndoorStandingLamp))
        {
            GameMaster.PlacementManagerIndoor.ToggleLights();
        }

        //Progress tap goal
        GoalSystem.ProgressGoals(Goal.GoalTypes.TapItems, 1);
        GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.Explorer, 1);

        PlaySelectedAnim();
    }

    public virtual void Deselected()
    { }

    private void PlaySelectedAnim()
    {
        playingTapAnim = true;
        tapAnimTime = Time.time;
    }

    /// <summary>
    /// Sets the art root's scale to the curve value at the elapsed time; once the elapsed time
    /// passes the curve's duration it stops and leaves the last scale in place.
    /// </summary>
    private void UpdateSelectedAnim()
    {
        if (!playingTapAnim)
        {
            return;
        }

        float duration = Time.time - tapAnimTime;

        if (duration > DataLoader.GlobalResources.tapSelectedCurve.Duration())
        {
            playingTapAnim = false;
            return;
        }

        ArtRoot.transform.localScale = Vector3.one * DataLoader.GlobalResources.tapSelectedCurve.Evaluate(duration);
    }

    /// <summary>
    /// The item follows the ray only when no UI element is under the pointer and the ray hits
    /// TargetLayerMask (layer 9 by default, mask 512). Otherwise it is shown as the icon. The icon
    /// position updates on every call either way.
    /// </summary>
    public virtual void UpdateMovement(Vector3 _screenPos, Ray _screenToWorldRay, float _rayDistance)
    {
        UI_InvSelection.InventoryTouchTypes touchType = BuildMenu.GetTouchedPositionType();

        if (touchType == UI_InvSelection.InventoryTouchTypes.None && Physics.Raycast(_screenToWorldRay, out raycastHit, _rayDistance, TargetLayerMask))
        {
            draggedOutOfWorld = false;
            SetVisibilityType(VisibilityTypes.Art3D, false);

            SetPosition(raycastHit);
        }
        else
        {
            draggedOutOfWorld = true;
            SetVisibilityType(VisibilityTypes.ButtonIcon, false);
        }

        UIMaster.InvSelection.UpdateDraggingIconPos(_screenPos, touchType);
    }

    /// <summary>
    /// Acts only on a change unless forced. ButtonIcon deactivates the whole GameObject, including
    /// its art.
    /// </summary>
    protected virtual void SetVisibilityType(VisibilityTypes _visType, bool _force = false)
    {
        if (VisType != _visType || _force)
        {
            VisType = _visType;
            gameObject.SetActive(VisType == VisibilityTypes.Art3D);
            UIMaster.InvSelection.SetDraggingIconVisibility(VisType == VisibilityTypes.ButtonIcon);
        }
    }

    /// <summary>
    /// Subclasses override this to report a blocked drop position; the base never blocks.
    /// </summary>
    protected virtual bool IsDropBlocked()
    {
        return false;
    }

    protected virtual bool IsDroppedOutOfWorld()
    {
        return draggedOutOfWorld;
    }

    #region Collect Currency
    public void CollectMoney()
    {
        CollectMoney(true);
    }

    public void CollectMoney(bool _flyoutFromWorldPosition)
    {
        // A null transform is passed when the flyout should not start from the item;
        // MoneyGenerator must be present, which Selected checks before calling.
        MoneyGenerator.Collect(_flyoutFromWorldPosition ? myTrans : null);
    }
    #endregion

    #region PopIn/PopOut Anim
    /// <summary>
    /// Speed is the inverse of the duration: 0.25 s gives 4 per second, so progress reaches 1 after
    /// 0.25 s of summed _dTime.
    /// </summary>
    void StartPopAnim(PlacementManager.PopAnimInfo _animInfo)
    {
        popAnimInfo = _animInfo;
        popAnimProgress = 0f;
        popAnimSpeed = 1f / _animInfo.animDuration;
    }

    /// <summary>
    /// While progress is below 1 the scale is the curve value times one. At 1 or above it snaps to
    /// exactly one and clears popAnimInfo, so popAnimInfo must be set while progress is below 1.
    /// </summary>
    void UpdatePickupDropAnim(float _dTime)
    {
        Vector3 popAnim = MeldaRia.Consts.Vec3One;
        popAnimProgress += popAnimSpeed * _dTime;

        if (popAnimProgress < 1f)
        {
            popAnim *= popAnimInfo.animCurve.Evaluate(popAnimProgress);
        }
        else
        {
            popAnimInfo = null;
        }

        myTrans.localScale = popAnim;
    }
    #endregion

    #region Flags
    protected virtual ItemFlags GetDefaultFlags()
    {
        return ItemFlags.None;
    }

    /// <summary>
    /// Sets or clears every bit in _flags at once. Example: None with Transient set becomes 1;
    /// clearing Transient returns it to 0.
    /// </summary>
    public void SetFlag(ItemFlags _flags, bool _value)
    {
        if (_value)
        {
            currentFlags |= _flags;
        }
        else
        {
            currentFlags &= ~_flags;
        }
    }

    /// <summary>
    /// Passing None returns true, since (x &amp; 0) == 0.
    /// </summary>
    public bool HasAllFlags(ItemFlags _flags)
    {
        return (currentFlags & _flags) == _flags;
    }

    /// <summary>
    /// Passing None returns false, since (x &amp; 0) is never non-zero.
    /// </summary>
    public bool HasAnyFlags(ItemFlags _flags)
    {
        return (currentFlags & _flags) != 0;
    }

    #endregion
    #endregion //Overrides

    #region PrefabResource Management
    /// <summary>
    /// The base returns artRoot for any _level. When artRoot is unset it logs an error and still
    /// returns it.
    /// </summary>
    internal virtual GameObject GetArtPrefabInternal(int _level = 1)
    {
        if (!artRoot)
        {
            Debug.LogError("ART ROOT IS NOT SET! Please for the love of Hatchtopia, set the art root for " + gameObject.name);
        }
        return artRoot;
    }
    #endregion //PrefabResource Management

    #region Static Helpers
    /// <summary>
    /// Appends "_0" when the prefab carries an ItemUpgrade with at least one level, e.g. "icon"
    /// becomes "icon_0".
    /// </summary>
    internal static string GetIconPath(ItemData itemData)
    {
        var path = itemData.IconResource;
        AddLevelExtension(itemData, ref path);

        return path;
    }

    /// <summary>
    /// Level is 1-based and the suffix 0-based, clamped at 0: level 3 gives ItemId_2, and levels 0
    /// or 1 give ItemId_0.
    /// </summary>
    internal static string GetIconPath(ItemData itemData, int _level)
    {
        var path = itemData.ItemId;
        path = path + "_" + Mathf.Max(_level - 1, 0).ToString();

        return path;
    }

    static void AddLevelExtension(ItemData itemData, ref string _iconPath)
    {
        // Loads the item prefab from Resources on each call to check for an upgrade component.
        PlacementItem placeable = Resources.Load<PlacementItem>(itemData.PlacementData.ItemObjectResource);

        if (placeable != null)
        {
            var itemUpgrade = placeable.GetComponent<ItemUpgrade>();

            if (itemUpgrade != null)
            {
                var upgradeData = TitleDataManager.GetUpgradeData(itemUpgrade.UpgradeType);
                if (upgradeData.NumLevels > 0)
                {
                    _iconPath = _iconPath + "_" + 0;
                }
            }
        }
    }

    /// <summary>
    /// Characters use their character art; other items load their PlacementItem prefab and ask it
    /// for the art. A missing prefab throws instead of returning null.
    /// </summary>
    public static GameObject GetArtPrefab(ItemData _data, int _level = 1, bool _cache = true)
    {
        if (_data.ItemClass == ItemTypes.Character)
        {
            return ResourceManager.GetCharacterArt(_data.PlacementData.ItemObjectResource, _cache).gameObject;
        }

        PlacementItem item = null;
        item = ResourceManager.GetPlacementItem(_data.PlacementData.ItemObjectResource, _cache);

        if (item == null)
        {
            throw new UnityException(string.Format("Could not create PlacementItem! '{0}', resource path '{1}'", _data.ItemId, _data.PlacementData.ItemObjectResource));
        }

        return item.GetArtPrefabInternal(_level);
    }

    /// <summary>
    /// Clones the art under _attach and applies the item's preview scale, offset and rotation, or
    /// the character defaults for characters. Layers are changed recursively only for a non-Default
    /// layer.
    /// </summary>
    public static GameObject SpawnPreviewItem(ItemData _data, Transform _attach, Layers _layer = Layers.Default, bool _cache = true)
    {
        GameObject prefab = GetArtPrefab(_data);
        PlacementItem.PreviewData previewData = null;

        if (_data.ItemClass == ItemTypes.Character)
        {
            previewData = DataLoader.CharacterDatabase.defaultPreviewData;
        }
        else
        {
            PlacementItem placementItem = ResourceManager.GetPlacementItem(_data.PlacementData.ItemObjectResource, _cache);
            previewData = placementItem.previewData;
        }

        GameObject clone = GameObject.Instantiate(prefab, _attach);
        clone.transform.localScale = Vector3.one * previewData.Scale;
            clone.transform.localPosition = previewData.Offset;
        clone.transform.localRotation = Quaternion.Euler(previewData.Rotation);

        if (_layer != Layers.Default)
        {
            clone.gameObject.ChangeLayersRecursively((int)_layer);
        }

        return clone;
    }

    #endregion //Static Helpers

    #region Helpers
    public virtual ClockStone.AudioObject PlayAudio(string _name)
    {
        return AudioController.Play(_name);
    }

    /// <summary>
    /// Items without an upgrader report AlreadyMax; otherwise the upgrade is paid in coins.
    /// </summary>
    public virtual ItemUpgrade.UpgradeResults AttemptUpgrade()
    {
        if (!Upgrader)
        {
            return ItemUpgrade.UpgradeResults.AlreadyMax;
        }

        return Upgrader.AttemptUpgrade(Currency.Coins);
    }

    public void AttemptUpgradeSpeedUp()
    {
        if (!Upgrader)
        {
            return;
        }

        Upgrader.AttemptSpeedUp(null);
    }

    protected virtual void OnCollectedCurrency(int _amountCollected)
    { }

    protected virtual void OnUpgradeStarted(int _toLevel)
    { }

    protected virtual void OnUpgradeComplete(int _toLevel)
    { }

    protected virtual void OnUpgradeFinished(int _toLevel)
    { }
    #endregion //Helpers

    #region Save/Load
    /// <summary>
    /// Returns a fresh dictionary each call; subclasses add keys by overriding
    /// GetCustomSaveData_Internal.
    /// </summary>
    public Dictionary<string, string> GetCustomSaveData()
    {
        Dictionary<string, string> saveData = new Dictionary<string, string>();
        GetCustomSaveData_Internal(ref saveData);
        return saveData;
    }

    /// <summary>
    /// Reads the "upgrader" and "moneyGenerator" ids written by GetCustomSaveData_Internal. Each
    /// present component is initialised even when its key is missing, in which case it receives
    /// null. The type keys are not read here.
    /// </summary>
    protected virtual void LoadCustomSaveData(Dictionary<string, string> _customData)
    {
        string savedUpgraderInstanceID = null;
        string savedMoneyGeneratorInstanceID = null;

        if (_customData.ContainsKey("upgrader"))
        {
            savedUpgraderInstanceID = _customData["upgrader"];
        }

        if (Upgrader)
        {
            Upgrader.Init(savedUpgraderInstanceID);
        }

        if (_customData.ContainsKey("moneyGenerator"))
        {
            savedMoneyGeneratorInstanceID = _customData["moneyGenerator"];
        }

        if (MoneyGenerator)
        {
            MoneyGenerator.Init(savedMoneyGeneratorInstanceID);
        }
    }

    /// <summary>
    /// Writes each component's instance id with its type as an integer string, only for components
    /// that are present.
    /// </summary>
    protected virtual void GetCustomSaveData_Internal(ref Dictionary<string, string> _saveData)
    {
        if (Upgrader)
        {
            _saveData["upgrader"] = Upgrader.InstanceID;
            _saveData["upgradeType"] = ((int)Upgrader.UpgradeType).ToString();
        }

        if (MoneyGenerator)
        {
            _saveData["moneyGenerator"] = MoneyGenerator.InstanceID;
            _saveData["moneyGenType"] = ((int)MoneyGenerator.GenerateType).ToString();
        }
    }
    #endregion //Save/Load
}
