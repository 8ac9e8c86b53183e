/*
 * Tracks the items placed in a world, creates and destroys them, and drives the touch interaction
 * that selects them or picks them up. A dictionary keyed by world-instance ID holds the registered
 * items, and static fields track which IDs are free so they can be handed out again. Each frame,
 * Update runs a touch state machine (Idle, TappingItem, PickingUp, PlacingItem), then updates
 * every item and stores a timestamp; at the next start, that timestamp is used to advance the
 * world by the time that has passed. Awake starts an asynchronous world download; when it
 * succeeds, Load reads player data, rebuilds the ID pool, starts the world and applies any focus
 * request that arrived early. Subclasses supply the environment, download, loading and change
 * handling through abstract members and Post* hooks.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using MeldaRia;

/// <summary>
/// Awake fetches ShakeEffect with GetComponent and uses it without a null check, so the attribute
/// is what guarantees it exists.
/// </summary>
[RequireComponent(typeof(ShakeEffect))]
public abstract class PlacementManager : MonoBehaviour
{
    /// <summary>
    /// Passed to the main menu in OnEnable.
    /// </summary>
    public abstract EnvironmentTypes CurrentEnvironmentType { get; }
    protected abstract Camera MyCamera { get; }

    /// <summary>
    /// Moved to the requested position and played by PlayPlacementPFX, so it must be assigned in
    /// the inspector.
    /// </summary>
    [Header("Hierarchy")]
    [SerializeField]
    private ParticleSystem placementPFX = null;

    [Serializable]
    public class PopAnimInfo
    {
        /// <summary>
        /// The default curve rises from 1 to 1.2 by time 0.05 and settles back to 1 at time 1.
        /// </summary>
        public AnimationCurve animCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(.05f, 1.2f), new Keyframe(1f, 1f));
        public float animDuration = 0.2f;
    }

    [Header("Item Animations")]
    [SerializeField]
    internal PopAnimInfo pickupAnimInfo = null;
    [SerializeField]
    internal PopAnimInfo dropAnimInfo = null;

    /// <summary>
    /// Seconds a touch may stay down in TappingItem before it stops counting as a tap.
    /// </summary>
    [Header("Tuning")]
    [SerializeField]
    private float tapThresholdTime = 0.3f;
    /// <summary>
    /// holdTimeForPickup picks this value while the inventory is open and the next one otherwise.
    /// </summary>
    [SerializeField]
    private float holdTimeForPickupBuilding = 0.2f;
    [SerializeField]
    private float holdTimeForPickupNotBuilding = 2f;
    /// <summary>
    /// Scaled by Screen.dpi before it is added to the touch position, so it is measured in inches.
    /// For example, (0, 0.5, 0) at 326 dpi moves the held item 163 pixels up.
    /// </summary>
    [SerializeField]
    private Vector3 touchOffset = Vector3.zero;
    /// <summary>
    /// A squared pixel distance. 100 lets the finger wander 10 pixels during PickingUp before the
    /// pickup is cancelled.
    /// </summary>
    [SerializeField]
    private float dragThresholdSqr = 100f;

    [Header("Audio")]
    [SerializeField]
    internal string grabbingItemAudio = "Builder_Grabbing";
    [SerializeField]
    internal string pickupItemAudio = "Builder_Pickup";
    [SerializeField]
    internal string dropItemAudio = "Builder_Place_...";

    [Header("Accessory Customisation")]
    [SerializeField]
    private AccessoryRoom accessoryArtPrefab = null;
    private PlacementItemLandscapeInteractive interactables;
    /// <summary>
    /// Static, so it is shared by every manager instance. OnDestroy clears it so that
    /// UnloadUnusedAssets can release the prefabs.
    /// </summary>
    private static Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();

    /// <summary>
    /// Static ID pool that NewWorldInstanceID draws from. RecalculateItemIDCache rebuilds it after
    /// a load, and DestroyItem returns IDs to it.
    /// </summary>
    private static int nextUniqueID = 0;
    private static List<int> unusedIDs = new List<int>();

    /// <summary>
    /// Uses the short hold while the inventory is open and the long hold otherwise.
    /// </summary>
    private float holdTimeForPickup {  get { return isBuildMenuOpen ? holdTimeForPickupBuilding : holdTimeForPickupNotBuilding; } }
    private bool isBuildMenuOpen { get { return UIMaster.InvSelection.IsInventoryOn; } }

    private Vector3 selectFingerPos = Vector3.zero;
    /// <summary>
    /// Holds only items without the NonRegistered flag, keyed by their WorldInstanceID.
    /// </summary>
    private Dictionary<int, PlacementItem> placedItems = new Dictionary<int, PlacementItem>();
    private ShakeEffect shakeEffect;

    #region State

    protected enum States
    {
        Idle,       // Nothing of importance going on
        TappingItem, // Touch down on Item, waiting for one of the following:
        //      TouchDownInactiveTime   == Stay in this state
        //       TouchUp                == Select Item and go back to Idle State
        //       TouchDownActiveTime    == PickingUp if the Item can be picked up, otherwise Idle
        PickingUp,  // Touch down on grabbable Item for short time, waiting for one of the following:
        //       TouchUp                == Idle
        //      (TouchDownActiveTime &&
        //       TouchStationary)       == PlacingItemState
        //       TouchMoved             == Idle
        PlacingItem, // In control of the touched item, waiting for one of the following:
        //       TouchUp(Item is held) == place & go back to Idle State
        //       TouchMoved            == Update the position of item

    };

    /// <summary>
    /// SetState resets stateTime to zero, and UpdateState advances it by Time.deltaTime; the tap
    /// and hold thresholds compare against it.
    /// </summary>
    private States state;
    private float stateTime = 0;

    #endregion

    #region Context
    /// <summary>
    /// The UI object hit at touch-down. It gets TouchedUp on release, and while it is set the world
    /// is not touched.
    /// </summary>
    private GameObject touchedUI;
    /// <summary>
    /// The world object under the touch. SetStateIdle clears it, so it only lives for the length of
    /// one interaction.
    /// </summary>
    protected ISelectable touchContext;
    /// <summary>
    /// Screen position at touch-down, which CheckForDragCancel measures against.
    /// </summary>
    private Vector3 mouseDownLocation = Vector2.zero;

    /// <summary>
    /// Unlike touchContext, the selection outlasts the touch and changes only through SelectItem
    /// and DeselectItem.
    /// </summary>
    protected ISelectable selectedContext;
    /// <summary>
    /// Yields null when the touched ISelectable is not a PlacementItem.
    /// </summary>
    public PlacementItem TouchedPlacementItem { get { return touchContext is PlacementItem ? (PlacementItem)touchContext : null; } }
    public PlacementItem SelectedPlacementItem { get { return selectedContext is PlacementItem ? (PlacementItem)selectedContext : null; } }
    /// <summary>
    /// A live view of the dictionary. Enumerating it while items register or deregister throws,
    /// which is why several methods copy it to an array first.
    /// </summary>
    public Dictionary<int, PlacementItem>.ValueCollection AllPlacedItems { get { return placedItems.Values; } }
    #endregion

    public static float lastSaveTime = 0;
    /// <summary>
    /// Set false in Awake while the download runs. While it is false, focus requests are stored for
    /// DownloadInstanceSuccess instead of being run.
    /// </summary>
    bool worldDownloaded = true;

    private void Awake()
    {
        // Publishes this manager globally before PostAwake and the download, so subclass setup and
        // the callbacks can reach it.
        GameMaster.PlacementManager = this;

        shakeEffect = GetComponent<ShakeEffect>();

        PostAwake();

        // Cleared before DownloadInstance is called, so that a success callback arriving
        // synchronously still leaves the flag true.
        worldDownloaded = false;
        DownloadInstance(DownloadInstanceSuccess, DownloadInstanceFailed);
    }

    protected virtual void PostAwake() { }

    private void OnEnable()
    {
        // Registers the active PlacementItems found in the scene, pairing each earlier
        // registration with a deregistration first.
        ReregisterAllItems();
        UIMaster.MainMenu.EnvironmentUpdated(CurrentEnvironmentType);
        PostEnable();

        GameMaster.CharacterManager.gameObject.SetActive(true);

    }
    protected virtual void PostEnable() { }

    public abstract void Set3DWorldVisibility(bool _visible);

    public virtual void OnGameSaved()
    {

    }

    private void OnDisable()
    {
        // When the application is quitting, the save and the deregistration are skipped entirely.
        if (GameMaster.ApplicationQuitting)
        {
            //the world has been saved when quitting.
            return;
        }

        // Saving runs before the character manager is hidden and the items are deregistered.
        GameMaster.instance.Save();

        GameMaster.CharacterManager.gameObject.SetActive(false);
        DeregisterAllItems();
        PostDisable();
    }
    protected virtual void PostDisable() { }

    private void Start()
    {
        // Runs SetStateIdle with no touched item, which only stops any pickup effects and clears
        // the touch context.
        SetState(States.Idle);
        PostStart();
    }

    public virtual void StartWorld()
    {
        // Advances the world by the elapsed time before each item's StartWorld runs.
        SimulateAFKTime();

        // The loop runs over a copy, so an item's StartWorld can change the registry without
        // breaking it.
        PlacementItem[] items = new PlacementItem[placedItems.Count];
        placedItems.Values.CopyTo(items, 0);

        foreach (PlacementItem item in items)
        {
            item.StartWorld();
        }
    }

    protected virtual void SimulateAFKTime()
    {
        System.DateTime currentTime = System.DateTime.Now;

        long created = 0;
        // Reads the value PostUpdate writes every frame: a DateTime.ToBinary value stored as a
        // decimal string.
        string timeString = PlayerPrefs.GetString("Timestamp", string.Empty);
        // With nothing stored, created stays 0 and FromBinary(0) gives DateTime.MinValue, so the
        // span reaches back to that date.
        if (!string.IsNullOrEmpty(timeString) )
        {
            created = Convert.ToInt64(timeString);
        }

        System.DateTime previousTime = System.DateTime.FromBinary(created);

        TimeSpan diffAFKTime = currentTime.Subtract(previousTime);

        // If the stored time was one hour ago, this calls UpdateWorld(3600): one touch-state step,
        // then every item's UpdateState(3600), and then the timestamp is rewritten.
        UpdateWorld((float)diffAFKTime.TotalSeconds);
    }

    public virtual void MarkItemChanged(PlacementItem _item, PlacementModification _modification)
    {
        // Transient items never reach OnItemModified.
        if (_item.HasAnyFlags(PlacementItem.ItemFlags.Transient))
            return;

        OnItemModified(_item, _modification);
    }

    public abstract void GetWorldCustomData(ref Dictionary<string,string> _data);

    protected abstract void DownloadInstance(Action<RetrieveSaveDataResult> _complete, Action<HatchiPlayFabError> _error);
    public abstract void LoadFromPlayerData();

    protected abstract void OnItemModified(PlacementItem _item, PlacementModification _modification);

    protected virtual void PostStart() { }

    private void OnDestroy()
    {
        // Destroys the items, which also deregisters them and returns their IDs to the pool,
        // before the static prefab cache is emptied.
        DestroyAllItems();
        prefabCache.Clear();
        Resources.UnloadUnusedAssets();

        // The global reference is cleared only if it still points at this manager, so a newer
        // manager is left in place.
        if (GameMaster.instance != null  && GameMaster.PlacementManager == this)
        {
            GameMaster.PlacementManager = null;
        }
    }

    private void DestroyAllItems()
    {
        // Works on a copy because DestroyItem removes each item from placedItems.
        List<PlacementItem> items = new List<PlacementItem>(placedItems.Values);
        while (items.Count > 0)
        {
            DestroyItem(items[0]);
            items.RemoveAt(0);
        }
    }

    /// <summary>
    /// Rebuilds the free-ID pool from the IDs now in use. Used IDs {0, 2, 5} give unusedIDs [1, 3,
    /// 4] and nextUniqueID 6. An empty registry gives an empty list and 0. A duplicated ID advances
    /// the counter once more, so {2, 2} gives [0, 1] and 4.
    /// </summary>
    void RecalculateItemIDCache()
    {
        // Recalulcate unused item IDs
        unusedIDs.Clear();
        int[] usedIDs = AllPlacedItems.Select(x => x.WorldInstanceID).ToArray();
        // The sweep needs ascending order so every gap below each used ID is collected.
        Array.Sort(usedIDs);

        nextUniqueID = 0;
        for (int i = 0; i < usedIDs.Length; ++i)
        {
            while (nextUniqueID < usedIDs[i])
            {
                if (!unusedIDs.Contains(nextUniqueID))
                {
                    unusedIDs.Add(nextUniqueID);
                }
                ++nextUniqueID;
            }
            ++nextUniqueID;
        }
    }

    private void Update()
    {
        float dTime = Time.deltaTime;
        UpdateWorld(dTime);
    }

    private void UpdateWorld(float _time)
    {
        // The touch state machine runs before the items update.
        UpdateState();

        PostUpdate(_time);
    }

    /// <summary>
    /// Overrides must call the base method, or the items stop updating and the AFK timestamp goes
    /// stale.
    /// </summary>
    protected virtual void PostUpdate(float _dTime)
    {
        // Update items
        foreach (var item in AllPlacedItems)
        {
            item.UpdateState(_dTime);
        }

        // Save last update time
        PlayerPrefs.SetString("Timestamp", System.DateTime.Now.ToBinary().ToString());
    }

    /// <summary>
    /// Only clips that are not already playing are started, so calling this every frame does not
    /// stack sounds.
    /// </summary>
    private void PlayItemAudio(string _baseAudio, string _themeOverrideAudio, string _categoryOverrideAudio, string[] _itemOverrideAudio, string[] _itemAdditionalAudio)
    {
        // Audio priority is item->theme->base, therefore play only the first.
        if ((_itemOverrideAudio != null) && (_itemOverrideAudio.Length > 0))
        {
            // Always play items override audio
            for (int i = 0; i < _itemOverrideAudio.Length; ++i)
            {
                if (!AudioController.IsPlaying(_itemOverrideAudio[i]))
                    AudioController.Play(_itemOverrideAudio[i]);
            }
        }
        // Else play theme override
        else if (!string.IsNullOrEmpty(_themeOverrideAudio) || !string.IsNullOrEmpty(_categoryOverrideAudio))
        {
            // When either the theme or the category clip is set, both are started.
            if (!AudioController.IsPlaying(_themeOverrideAudio))
                AudioController.Play(_themeOverrideAudio);

            if (!AudioController.IsPlaying(_categoryOverrideAudio))
                AudioController.Play(_categoryOverrideAudio);
        }
        else if (!string.IsNullOrEmpty(_baseAudio))
        {
            if (!AudioController.IsPlaying(_baseAudio))
                AudioController.Play(_baseAudio);
        }

        // Play the additional audio
        if ((_itemAdditionalAudio != null) && (_itemAdditionalAudio.Length > 0))
        {
            for (int i = 0; i < _itemAdditionalAudio.Length; ++i)
            {
                if (!AudioController.IsPlaying(_itemAdditionalAudio[i]))
                    AudioController.Play(_itemAdditionalAudio[i]);
            }
        }
    }

    private void StopItemAudio(string _baseAudio, string[] _itemOverrideAudio, string[] _itemAdditionalAudio)
    {
        if (!string.IsNullOrEmpty(_baseAudio))
        {
            if (AudioController.IsPlaying(_baseAudio))
                AudioController.Stop(_baseAudio);
        }

        if ((_itemOverrideAudio != null) && (_itemOverrideAudio.Length > 0))
        {
            for (int i = 0; i < _itemOverrideAudio.Length; ++i)
            {
                AudioController.Stop(_itemOverrideAudio[i]);
            }
        }

        if ((_itemAdditionalAudio != null) && (_itemAdditionalAudio.Length > 0))
        {
            for (int i = 0; i < _itemAdditionalAudio.Length; ++i)
            {
                AudioController.Stop(_itemAdditionalAudio[i]);
            }
        }
    }

    public void PlayDroppedAudio(PlacementItem _item)
    {
        // The theme and category come from TouchedPlacementItem, while the override lists come
        // from _item, so a touched item must exist when this is called.
        string themeOverrideAudio = DataLoader.AudioDatabase.GetAudioDrop(TouchedPlacementItem.InvItem.ItemInfo.Theme);
        string categoryOverrideAudio = DataLoader.AudioDatabase.GetAudioCategoriesDrop(TouchedPlacementItem.ItemCategory);
        PlayItemAudio(dropItemAudio, themeOverrideAudio, categoryOverrideAudio, _item.dropAudioOverride, _item.dropAudioAdditional);
    }

    internal virtual int RegisterItem(PlacementItem _item)
    {
        // Registering an ID that is already present does nothing, and the first item with that ID
        // stays. The ID is returned either way.
        if (!placedItems.ContainsKey(_item.WorldInstanceID) && !_item.HasAnyFlags(PlacementItem.ItemFlags.NonRegistered))
        {
            _item.OnRegister();
            placedItems.Add(_item.WorldInstanceID, _item);
        }
        return _item.WorldInstanceID;
    }

    internal virtual bool DeregisterItem(PlacementItem _item)
    {
        // Returns true only when the item was actually removed and OnDeregister called.
        if (placedItems.ContainsKey(_item.WorldInstanceID) && !_item.HasAnyFlags(PlacementItem.ItemFlags.NonRegistered))
        {
            _item.OnDeregister();
            placedItems.Remove(_item.WorldInstanceID);
            return true;
        }

        return false;
    }

    protected virtual void ReregisterAllItems()
    {
        // Deregisters first when already registered, so every OnRegister stays paired with an
        // OnDeregister.
        if(registered)
        {
            DeregisterAllItems();
        }

        registered = true;

        // FindObjectsOfType returns only active objects, so inactive items stay unregistered.
        var items = FindObjectsOfType<PlacementItem>();
        int itemCount = items.Length;
        for (int i = 0; i < itemCount; ++i)
        {
            if (!items[i].HasAnyFlags(PlacementItem.ItemFlags.NonRegistered))
            {
                RegisterItem(items[i]);
            }
        }
    }

    /// <summary>
    /// Records whether ReregisterAllItems ran more recently than DeregisterAllItems.
    /// </summary>
    private bool registered = false;

    protected virtual void DeregisterAllItems()
    {
        // When not registered, this first registers the scene's items, so each one gets OnRegister
        // and then OnDeregister.
        if(!registered)
        {
            ReregisterAllItems();
        }

        registered = false;

        PlacementItem[] items = new PlacementItem[placedItems.Count];
        placedItems.Values.CopyTo(items, 0);

        int itemCount = items.Length;
        for (int i = 0; i < itemCount; ++i)
        {
            if (!items[i].HasAnyFlags(PlacementItem.ItemFlags.NonRegistered))
            {
                DeregisterItem(items[i]);
            }
        }
    }

    public PlacementItem GetRegisteredItem(int _worldInstanceID)
    {
        // The indexer throws KeyNotFoundException for an unknown ID; GetPlacementItem returns null
        // instead.
        return placedItems[_worldInstanceID];
    }

    public bool IsItemPlaced(int _invItemIDHash)
    {
        var items = AllPlacedItems;
        foreach (var item in items)
        {
            // A linear scan that matches on the inventory instance hash, not on the world ID.
            if (item.InvItem.InstanceId_Hash == _invItemIDHash)
            {
                return true;
            }
        }
        return false;
    }

    protected void UpdateState()
    {
        // Time is added before the dispatch, so the thresholds include the current frame.
        stateTime += Time.deltaTime;
        switch (state)
        {
            case States.Idle:
                UpdateIdle();
                break;
            case States.TappingItem:
                UpdateTapping();
                break;
            case States.PickingUp:
                UpdatePickingUp();
                break;
            case States.PlacingItem:
                UpdatePlacingItem();
                break;
            default:
                throw new UnityException("Unhandled state '" + state + "'");
        }
    }

    bool CheckForDragCancel()
    {
        // Use sqrMagnitude cos it's much faster and we don't need to sqrt it just to compare it against a float.
        return (UnityEngine.Input.mousePosition - mouseDownLocation).sqrMagnitude > dragThresholdSqr;
    }

    protected void SetState(States _state)
    {
        // The entry handler runs before state is assigned, so SetStateIdle can still see that the
        // previous state was PlacingItem.
        stateTime = 0;
        switch (_state)
        {
            case States.Idle:
                SetStateIdle();
                break;
            case States.TappingItem:
                SetStateTapping();
                break;
            case States.PickingUp:
                SetStatePickingUp();
                break;
            case States.PlacingItem:
                SetStatePlacingItem();
                break;
            default:
                break;

        }

        state = _state;
    }

    protected virtual void SetStateIdle()
    {
        if (TouchedPlacementItem)
        {
            TouchedPlacementItem.SetState(PlacementItem.States.Idle);

            // An item is dropped and pinch zoom is unblocked only when leaving PlacingItem,
            // matching the BlockInput in SetStatePlacingItem.
            if (state == States.PlacingItem)
            {
                TouchedPlacementItem.Drop();
                PinchZoom.UnblockInput();
            }
        }

        // Must run before touchContext is cleared, because it reads TouchedPlacementItem to stop
        // that item's grab clips.
        StopPickupEffects();

        touchContext = null;
    }

    private void StopPickupEffects()
    {
        // Removing the transform stops the shake on the item that was held.
        shakeEffect.shakeTransform = null;
        shakeEffect.StopRumbleCamera();

        if (TouchedPlacementItem)
        {
            string themeOverrideAudio = DataLoader.AudioDatabase.GetAudioGrab(TouchedPlacementItem.InvItem.ItemInfo.Theme);
            string categoryOverrideAudio = DataLoader.AudioDatabase.GetAudioCategoriesGrab(TouchedPlacementItem.ItemCategory);
            AudioController.Stop(themeOverrideAudio);
            AudioController.Stop(categoryOverrideAudio);
        }
    }

    protected virtual void SetStateTapping()
    {
        if (TouchedPlacementItem)
        {
            TouchedPlacementItem.SetState(PlacementItem.States.Tapping);
        }
    }

    protected virtual void SetStatePickingUp()
    {
        if (TouchedPlacementItem)
        {
            // UpdatePickingUp rumbles the camera every frame while this state holds.
            AudioController.Play(grabbingItemAudio);
            shakeEffect.shakeTransform = TouchedPlacementItem.ShakeTrans;

            TouchedPlacementItem.SetState(PlacementItem.States.PickingUp);
        }
        else
        {
            // No item to move
            SetState(States.Idle);
        }
    }

    protected virtual void SetStatePlacingItem()
    {
        if (TouchedPlacementItem)
        {
            string themeOverrideAudio = DataLoader.AudioDatabase.GetAudioPickup(TouchedPlacementItem.InvItem.ItemInfo.Theme);
            string categoryOverrideAudio = DataLoader.AudioDatabase.GetAudioCategoriesPickup(TouchedPlacementItem.ItemCategory);
            // Pickup clips start, then the grab loop and shake stop, and pinch zoom stays blocked
            // until the state returns to Idle.
            PlayItemAudio(pickupItemAudio, themeOverrideAudio, categoryOverrideAudio, TouchedPlacementItem.pickupAudioOverride, TouchedPlacementItem.pickupAudioAdditional);

            if (!string.IsNullOrEmpty(grabbingItemAudio))
            {
                AudioController.Stop(grabbingItemAudio);
            }
            StopPickupEffects();

            PinchZoom.BlockInput();
        }

        if (TouchedPlacementItem)
        {
            TouchedPlacementItem.SetState(PlacementItem.States.Placing);
        }
    }

    private void UpdateIdle()
    {
        if (MeldaRia.Input.JustTouchedDown())
        {
            mouseDownLocation = UnityEngine.Input.mousePosition;

            // A UI hit takes precedence, and the world is not tested at all.
            touchedUI = InputManager.HitUI;
            if (touchedUI)
            {
                var t = HatchiUtils.GetComponentInSelfOrParent<UILandscapeItemBase>(touchedUI);
                if (t)
                    t.TouchedDown();
            }
            else
            {
                GameObject gameObject = InputManager.HitObject;
                if (gameObject != null)
                {
                    // Searches the hit object and its parents. A miss leaves touchContext null, so
                    // a tap on empty space ends in SelectItem(null), which clears the selection.
                    touchContext = HatchiUtils.GetComponentInSelfOrParent<ISelectable>(gameObject);
                }
                else
                {
                    touchContext = null;
                }

                // Go to Tapping State if still touching,
                // (Just in case the item we hit immediately deselected the item again)
                if (MeldaRia.Input.JustTouchedDown())
                    SetState(States.TappingItem);
            }
        }
        else if (MeldaRia.Input.JustTouchedUp())
        {
            // The UI object recorded at touch-down gets TouchedUp on release, then the reference
            // is dropped.
            if (touchedUI)
            {
                var t = HatchiUtils.GetComponentInSelfOrParent<UILandscapeItemBase>(touchedUI);
                if (t)
                    t.TouchedUp();
            }
            touchedUI = null;
        }
    }

    private void UpdateTapping()
    {
        if (MeldaRia.Input.JustTouchedUp())
        {
            // A release within tapThresholdTime counts as a tap and selects the touched object.
            SelectItem(touchContext);
            SetState(States.Idle);
        }
        else if (stateTime > tapThresholdTime)
        {
            // With the default values, a pickup starts only if the finger is still down after 0.3
            // s and the item allows it; otherwise the touch is abandoned.
            if(TouchedPlacementItem!=null && TouchedPlacementItem.CanBePickedUp )
                SetState(States.PickingUp);
            else
                SetState( States.Idle);
        }
    }

    private void UpdatePickingUp()  // Waiting to pickup
    {
        // The drag check runs before the release check, so moving the finger too far always
        // cancels.
        if(CheckForDragCancel())
        {
            SetState(States.Idle);
            return;
        }

        shakeEffect.RumbleCamera(DataLoader.GlobalResources.PickupItemShake);

        if (MeldaRia.Input.JustTouchedUp())
        {
            SetState(States.Idle);
        }
        else if (stateTime > holdTimeForPickup)
        {
            SetState(States.PlacingItem);
        }
    }

    private void UpdatePlacingItem()
    {
        if(MeldaRia.Input.JustTouchedUp())
        {
            // Releasing goes through SetStateIdle, which drops the item because the previous state
            // is PlacingItem.
            SetState(States.Idle);
        }
        else
        {
            UpdateSelectedItemsMovement();
        }
    }


    public void SelectItem(ISelectable _item)
    {
        // The previous selection is always cleared, so selecting null or an unselectable object
        // leaves nothing selected. Reselecting the same item calls Deselected and then Selected.
        if (selectedContext != null)
        {
            DeselectItem();
        }

        if (_item != null && _item.CanBeSelected())
        {
            selectedContext = _item;
            selectedContext.Selected();
        }
    }

    public void DeselectItem()
    {
        if (selectedContext == null)
        {
            return;
        }
        selectedContext.Deselected();
        selectedContext = null;
    }

    virtual public CantPlaceReason CanSpawnItem(ItemData _item)
    {
        // The base version allows every item; subclasses may return a reason to refuse.
        return CantPlaceReason.None;
    }

    public PlacementItem GetPlacementItem(string _id)
    {
        PlacementItem ret;
        int hashID = (_id).GetHashCode();
        // Uses the string's hash code as a world-instance key, so it finds only the item whose
        // WorldInstanceID equals that hash.
        if(placedItems.TryGetValue(hashID,out ret))
        {
            return ret;
        }
        return null;
    }

    public PlacementItem FindPlacementItemByInvID(string _id)
    {
        var hashID = (_id).GetHashCode();
        var items = AllPlacedItems;
        // Returns the first match in dictionary value order.
        foreach(var item in items)
        {
            if (item.InvItem.InstanceId_Hash == hashID)
            {
                return item;
            }
        }
        return null;
    }

    public PlacementItem FindPlacementItemByItemDataID(string _id)
    {
        var hashID = (_id).GetHashCode();
        var items = AllPlacedItems;
        foreach (var item in items)
        {
            if (item.InvItem.ItemInfo.ItemId_Hash == hashID)
            {
                return item;
            }
        }
        return null;
    }

    public void PickupItem(PlacementItem _placementItem)
    {
        // Skips tapping and the hold and goes straight to placing the given item; the selection is
        // left unchanged.
        touchContext = _placementItem;

        SetState(States.PlacingItem);
    }

    public virtual void UpdateSelectedItemsMovement()
    {
        Vector3 moveVector;
        MeldaRia.Input.GetTouchPosition(out moveVector);

        if (TouchedPlacementItem)
        {
            // The same offset point is used for the screen position and for the ray cast from the
            // camera.
            TouchedPlacementItem.UpdateMovement(moveVector + (touchOffset * Screen.dpi),GameMaster.InputManager.GetRayFromCamera(moveVector + (touchOffset * Screen.dpi)), InputManager.RaycastDistance);
        }
    }
    public virtual PlacementItem SpawnItem(InventoryItem _itemSpawnData, Transform _parent, ItemSpawnData _additionalData)
    {
        var placementItem = SpawnItem(_itemSpawnData.ItemInfo, _parent, _additionalData);

        // The inventory is told about the placement only for new placements, and not when the item
        // keeps its own placement count.
        if (!_additionalData.fromLoad && !placementItem.HasAnyFlags(PlacementItem.ItemFlags.ManualPlacementCount))
        {
            GameMaster.InventoryManager.MarkItemModified(_itemSpawnData, PlacementModification.Placed);
        }
        return placementItem;
    }



    public virtual PlacementItem SpawnItem(ItemData _itemSpawnData, Transform _parent, ItemSpawnData _additionalData)
    {
        // Falls back to this manager's transform when no parent is given.
        Transform parent = _parent ? _parent : transform;

        PlacementItem placementItem = SpawnIndependentItem(_itemSpawnData, parent, _additionalData);

        if (!placementItem.HasAnyFlags(PlacementItem.ItemFlags.NonRegistered))
            RegisterItem(placementItem);

        // Loaded items are started later by StartWorld inside Load, so only fresh placements start
        // and report here.
        if (!_additionalData.fromLoad)
        {
            placementItem.StartWorld();
            MarkItemChanged(placementItem, PlacementModification.Placed);
        }
        return placementItem;
    }

    public static int NewWorldInstanceID()
    {
        // Reuses freed IDs first. For example, unusedIDs [1, 3] with nextUniqueID 6 returns 1,
        // then 3, then 6 and 7.
        int ret = -1;
        if (unusedIDs.Count > 0)
        {
            ret = unusedIDs[0];
            unusedIDs.RemoveAt(0);
        }
        else
        {
            ret = nextUniqueID;
            ++nextUniqueID;
        }
        return ret;
    }

    public void ItemPlacedInInventory(PlacementItem _item)
    {
        // Reports the removal before destroying the item, while it is still valid.
        if (!_item.HasAnyFlags(PlacementItem.ItemFlags.ManualPlacementCount))
        {
            MarkItemChanged(_item, PlacementModification.Removed);
        }
        DestroyItem(_item);
        UIMaster.InvSelection.ItemDroppedInInventory(_item);
    }

    public static PlacementItem SpawnIndependentItem(ItemData _itemSpawnData, Transform _parent, ItemSpawnData _additionalData)
    {
        PlacementItem placementItem = null;
        // Character items use the character manager's prefab; every other class loads its own
        // prefab.
        switch (_itemSpawnData.ItemClass)
        {
            case ItemTypes.Character:
                placementItem = SpawnItemCharacter(_itemSpawnData, _parent);
                break;
            default:
                placementItem = DefaultSpawnItem(_itemSpawnData, _parent);
                break;
        }

        // A deferred spawn skips the flags and Init, and neither happens later inside this class.
        if (!_additionalData.deferred)
        {
            placementItem.SetFlag(_additionalData.flags, true);
            placementItem.Init(_additionalData.saveData, _additionalData.fromLoad);
        }

        return placementItem;
    }

    protected static PlacementItem DefaultSpawnItem(ItemData _itemSpawnData, Transform _parent)
    {
        string prefabResourceString = _itemSpawnData.PlacementData.ItemObjectResource;

        GameObject prefab = null;
        // Each resource path is loaded once; later spawns reuse the cached prefab.
        if (prefabCache.ContainsKey(prefabResourceString))
        {
            prefab = prefabCache[prefabResourceString];
        }
        else
        {
            prefab = Resources.Load<GameObject>(prefabResourceString);
            if (prefab == null)
            {
                throw new UnityException("Could not load '" + prefabResourceString + "'");
            }
            prefabCache.Add(prefabResourceString, prefab);
        }

        // instantiate
        //----------------
        var placementItem = GameObject.Instantiate<GameObject>(prefab, _parent).GetComponentInChildren<PlacementItem>();
        if (placementItem == null)
        {
            throw new UnityException("Could not find 'PlacementItem' component on '" + prefabResourceString + "'");
        }

        return placementItem;
    }

    protected static PlacementItem SpawnItemCharacter(ItemData _itemSpawnData, Transform _parent)
    {
        GameObject prefab = GameMaster.CharacterManager.GetCharacterPrefab();

        // Here the component must be on the prefab's root object.
        var placementItem = GameObject.Instantiate<GameObject>(prefab, _parent).GetComponent<PlacementItem>();
        if (placementItem == null)
        {
            throw new UnityException("Could not find 'PlacementItem' component on '" + prefab + "'");
        }

        return placementItem;
    }

    public virtual void DestroyItem(PlacementItem _placementItem)
    {
        // Remove placement item from placed items and destroy instance
        if (!_placementItem.HasAnyFlags(PlacementItem.ItemFlags.NonRegistered))
            DeregisterItem(_placementItem);

        // Release that instance id
        if (!unusedIDs.Contains(_placementItem.WorldInstanceID))
        {
            unusedIDs.Add(_placementItem.WorldInstanceID);
        }

        // Checked before Destroy, so the comparison sees the live object.
        bool destroyWasCurrentlyTouchedObject = TouchedPlacementItem == _placementItem;
        Destroy(_placementItem.gameObject);

        if (destroyWasCurrentlyTouchedObject)
        {
            // Destroying the touched item clears the current selection.
            SelectItem(null);
        }
    }

    public virtual void DestroySelectedItem()
    {
        // Destroys the touched item, not selectedContext, so a touched item must exist.
        DestroyItem(TouchedPlacementItem);
        touchContext = null;
    }

    // PFX
    //-----------------
    public void PlayPlacementPFX(Vector3 _pos)
    {
        // Reuses a single particle system, so a new call moves the effect and restarts it.
        placementPFX.transform.position = _pos;
        placementPFX.Play();
    }
    /// <summary>
    /// Focus requests made before the download finishes. On success, the int request is used first
    /// and the string only when no int was stored.
    /// </summary>
    int? focusItemOnLoadInt;
    string focusItemOnLoadString;
    #region World Loading
    public bool FocusOnFirstItemWithID(string _defultItemID)
    {
        // While the world is not downloaded, this returns true without checking any item and keeps
        // the ID for later.
        if(!worldDownloaded)
        {
            this.focusItemOnLoadString = _defultItemID;
            return true;
        }

        var hashID = (_defultItemID).GetHashCode();
        var items = AllPlacedItems;
        foreach (var item in items)
        {
            if (item.InvItem.ItemInfo.ItemId_Hash == hashID)
            {
                // Snaps the camera to the first item whose item-data hash matches.
                GameMaster.PinchZoom.StartSnappingTo(item.ArtRoot.transform.position);
                return true;
            }
        }
        return false;
    }
    public void FocusOnWorldItemWithInstanceID(int _instanceItemID)
    {
        if(!worldDownloaded)
        {
            // The request is kept for later; the latest call replaces any earlier one.
            this.focusItemOnLoadInt = _instanceItemID;
            return;
        }

        var items = AllPlacedItems;
        foreach (var item in items)
        {
            if (item.WorldInstanceID == _instanceItemID)
            {
                GameMaster.PinchZoom.StartSnappingTo(item.ArtRoot.transform.position);
                break;
            }
        }
    }

    public void ShowAccessoryEditor(InventoryItem_Hatchimal _hatchimal)
    {
        // The accessory room is instantiated on first use and then reused by later calls.
        if(accessoryScene == null)
        {
            accessoryScene = GameObject.Instantiate(accessoryArtPrefab);
        }
        accessoryScene.gameObject.SetActive(true);
        accessoryScene.hatchimalPreview.SetItemPreview(_hatchimal.ItemInfo);

        var accessories = accessoryScene.hatchimalPreview.PreviewItemTrans.GetComponent<CharacterAccessories>();
        // Links the preview's accessories to its art before the customise screen gets them.
        accessories.SetArt(accessoryScene.hatchimalPreview.PreviewItemTrans.GetComponent<CharacterArt>());
        UIMaster.CustomiseScreen.Init(accessories, _hatchimal);


        BGMusicManager.SetMusic(BGMusicManager.Music.CustomiseWardrobe);
        
        // Hides the 3D world and turns off pinch zoom; ExitAccessoryCustomisation turns both back
        // on.
        Set3DWorldVisibility(false);
        GameMaster.PinchZoom.gameObject.SetActive(false);

        // Sends the last panel's ID with the Accessory_Equiped event, before the customise panel
        // is enabled.
        string lastPanelID = PanelManager.Instance.PeekLastScreen().ToString();
        Dictionary<string, string> param = new Dictionary<string, string>()
        {
            {"LastPanelID", lastPanelID}
        };

        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Accessory_Equiped, param);

        PanelManager.Instance.EnableScreen(PanelID.Customise);
    }

    public virtual void ExitAccessoryCustomisation()
    {
        // Back to the music of the world the pet was dressed in.
        BGMusicManager.SetMusic(this is PlacementManagerIndoor ? BGMusicManager.Music.Indoor : BGMusicManager.Music.Outdoor);

        // Requires ShowAccessoryEditor to have run first, since it creates accessoryScene.
        accessoryScene.gameObject.SetActive(false);
        Set3DWorldVisibility(true);
        GameMaster.PinchZoom.gameObject.SetActive(true);
        // Returns the touch state machine to Idle, which clears any leftover touch.
        SetState(States.Idle);
    }



    AccessoryRoom accessoryScene = null;


    public void Load()
    {
        // The loaded items must exist before the ID pool is rebuilt from them, so new IDs do not
        // collide with loaded ones.
        LoadFromPlayerData();
        RecalculateItemIDCache();

        // Runs the AFK catch-up and each item's StartWorld.
        StartWorld();

        PostLoad();

        // Runs last, so scene items created during PostLoad are registered too.
        ReregisterAllItems();

    }
    private void DownloadInstanceSuccess(RetrieveSaveDataResult _result)
    {
        this.worldDownloaded = true;

        Load();
        // A stored request is applied only after the world has loaded, then both requests are
        // cleared.
        if(focusItemOnLoadInt != null)
        {
            this.FocusOnWorldItemWithInstanceID(focusItemOnLoadInt.Value);
        }
        else if(!string.IsNullOrEmpty(focusItemOnLoadString))
        {
            this.FocusOnFirstItemWithID(focusItemOnLoadString);
        }
        this.focusItemOnLoadInt = null;
        this.focusItemOnLoadString = null;
    }
    private void DownloadInstanceFailed(HatchiPlayFabError _error)
    {
        // worldDownloaded stays false here, so focus requests keep being stored.
        HatchiErrorUtils.DisplayGenericCategorizedError(_error);
    }


    public bool HasDownloadedWorld()
    {
        return this.worldDownloaded;
    }
    #endregion

    protected virtual void PostLoad() { }

    internal virtual void FlushedToPlayFab()
    {
        // Empties the pending change list once the changes have been flushed.
        itemChanges.Clear();
    }

    protected List<PlacementChange> itemChanges = new List<PlacementChange>();
}
