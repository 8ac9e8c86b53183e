/*
 * Acts as the single scene-wide hub. Awake registers the one instance in a static field, and
 * static accessors expose the managers assigned in the inspector plus three assigned at runtime.
 * Start initializes audio, PlayFab and the event manager. Once login reports back,
 * OnPlayFabLoggedIn either stops with a maintenance or unsupported-version popup, or pulls initial
 * data that InitRoutine feeds into databases, title data, player data, managers and inventory.
 * InitComplete then records the first interaction and loads the first scene, while pause and quit
 * both route into Save, which does nothing during a restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;


/// <summary>
/// Master Script for Hatchimals Game
/// </summary>
public class GameMaster : MonoBehaviour
{
    #region INSTANCE VARIABLES
    /// <summary>
    /// Set by Awake and cleared by OnDestroy. Every static accessor dereferences it, so reading any
    /// of them before Awake or after destruction throws a NullReferenceException.
    /// </summary>
    public static GameMaster instance = null;
    #endregion

    #region INSPECTOR SETTINGS
    [Header("Managers")]
    [SerializeField] SceneHandlingManager sceneHandlingManager;
    [SerializeField] FTUEManager fTUEManager;
    [SerializeField] Inventory inventoryManager;
    [SerializeField] CharacterManager characterManager;
    [SerializeField] PlayerProfileManager playerProfileManager;
    [SerializeField] InputManager inputManager;
    [SerializeField] DataLoader dataLoader;
    [SerializeField] MinigameManager minigameManager;
    [SerializeField] ThumbnailGenerator thumbnailGenerator;
    [SerializeField] ClimateManager climateManager;
    [SerializeField] PlayFabManager playFabManager;
    [SerializeField] Flyout3DManager flyoutManager;
    [SerializeField] Portrait3D portrait3D;
    [SerializeField] AudioMixerControl audioMixerControl;
    [SerializeField] FXMaster fxMaster;
    [SerializeField] AchievementManager achievementManager;
    [SerializeField] IAPManager iapManager;
    [SerializeField] SocialManager socialMananger;
    [SerializeField] SwrveManager swrveManager;
    [SerializeField] TouchGestures touchGestures;

    [Header("Settings")]
    [SerializeField] GlobalSettings globalSettings;
    #endregion

    #region ACCESSORS
    /// <summary>
    /// These only forward the serialized fields through instance, so they return null for any
    /// manager left unassigned in the inspector.
    /// </summary>
    public static SceneHandlingManager SceneHandlingManager { get { return instance.sceneHandlingManager; } }
    public static FTUEManager FTUEManager { get { return instance.fTUEManager; } }
    public static Inventory InventoryManager { get { return instance.inventoryManager; } }
    public static CharacterManager CharacterManager { get { return instance.characterManager; } }
    public static PlayerProfileManager PlayerProfileManager { get { return instance.playerProfileManager; } }
    public static InputManager InputManager { get { return instance.inputManager; } }
    public static DataLoader DataLoader { get { return instance.dataLoader; } }
    public static MinigameManager MinigameManager { get { return instance.minigameManager; } }
    public static ThumbnailGenerator ThumbnailGenerator { get { return instance.thumbnailGenerator; } }
    public static ClimateManager ClimateManager { get { return instance.climateManager; } }
    public static PlayFabManager PlayFabManager { get { return instance.playFabManager; } }
    public static Flyout3DManager Flyout3DManager { get { return instance.flyoutManager; } }
    public static Portrait3D Portrait3D { get { return instance.portrait3D; } }
    public static AudioMixerControl AudioMixerControl { get { return instance.audioMixerControl; } }
    public static FXMaster FXMaster { get { return instance.fxMaster; } }
    public static AchievementManager AchievementManager { get { return instance.achievementManager; } }
    public static IAPManager IAPManager { get { return instance.iapManager; } }
    public static SocialManager SocialManager { get { return instance.socialMananger; } }
    public static SwrveManager SwrveManager { get { return instance.swrveManager; } }
    public static TouchGestures TouchGestures { get { return instance.touchGestures; } }

    #endregion

    #region DYNAMICLY ASSIGNED MANAGER ACCESSORS
    /// <summary>
    /// Shared backing field for PlacementManager and the two casting accessors below; it is filled
    /// at runtime rather than in the inspector.
    /// </summary>
    private PlacementManager placementManager;
    public static PlacementManager PlacementManager
    {
        get
        {
            return (instance.placementManager);
        }
        set
        {
            // A different manager assigned while one is already stored is silently ignored; the
            // slot must first be cleared by assigning null.
            SetDynamicManager(ref instance.placementManager, ref value);
        }
    }

    public static PlacementManagerLandscape PlacementManagerLandscape
    {
        get
        {
            // Direct cast: if the stored manager is not this subtype it throws
            // InvalidCastException, while a null field simply yields null.
            return ((PlacementManagerLandscape)instance.placementManager);
        }
    }
    public static PlacementManagerIndoor PlacementManagerIndoor
    {
        get
        {
            return ((PlacementManagerIndoor)instance.placementManager);
        }
    }

    private PinchZoom pinchZoom;
    public static PinchZoom PinchZoom
    {
        get
        {
            return (instance.pinchZoom);
        }
        set
        {
            SetDynamicManager(ref instance.pinchZoom, ref value);
        }
    }

    private Camera activeCamera;
    public static Camera ActiveCamera
    {
        get
        {
            return (instance.activeCamera);
        }
        set
        {
            // Unlike placement and pinch zoom, the camera uses the forced setter, so the latest
            // assignment always wins.
            SetDynamicManagerForceOverride(ref instance.activeCamera, ref value);
        }
    }

    /// <summary>
    /// Replaces only when the slot is empty or the new value is null. Example: slot holds A;
    /// assigning B keeps A; assigning null clears it; assigning B then stores B.
    /// </summary>
    private static void SetDynamicManager<T>(ref T _manager, ref T _value)
    {
        if (_manager == null || _value == null)
        {
            _manager = _value;
        }
    }

    private static void SetDynamicManagerForceOverride<T>(ref T _manager, ref T _value)
    {
        _manager = _value;
    }

    private const string DynamicManagerSetErrorMsg = " is already set, can not override exisiting manager!";
    #endregion

    #region GLOBAL PROPERTIES
    /// <summary>
    /// While true, Save returns at once; InitRoutine sets it back to false at the end of
    /// initialization.
    /// </summary>
    [HideInInspector] public static bool IsRestartingGame = false;
    /// <summary>
    /// Set only in OnApplicationQuit, just before the final Save, and never reset.
    /// </summary>
    public static bool ApplicationQuitting { get; private set; }
    #endregion

    #region UNITY CALLBACKS
    void Awake()
    {
        // A second GameMaster throws from its own Awake, leaving the first one registered;
        // OnDestroy clears instance only for the registered object.
        if (instance != null)
        {
            throw new UnityException("Singleton instance already exists!");
        }

        instance = this;

        Application.targetFrameRate = 60;
    }

    // Use this for initialization
    void Start()
    {

        if (AudioMixerControl != null)
        {
            AudioMixerControl.Init();
        }

        // Start runs after the Awake of the objects in the loaded scene, so instance is already
        // set when these managers initialize.
        playFabManager.Init();

        SwrveManager.SwrveInit();

        if (PlacementManager != null)
        {
            // Seeds the save timestamp with the current play time; Save refreshes it after every
            // save.
            PlacementManager.lastSaveTime = UnityEngine.Time.time;
        }
    }
    #endregion

    #region PLAYFAB INIT
    /// <summary>
    /// Maintenance is checked first, so it wins over a version problem. Its popup only quits, the
    /// version popup opens the store page and quits, and otherwise the blocker is shown while
    /// initial data is pulled and handed to Init with InitComplete as the continuation.
    /// </summary>
    public void OnPlayFabLoggedIn(CheckInitialVersion _result)
    {
        UIMaster.SpinningBlocker.Hide();
        if (_result.isMaintenenceInProgress && !PlayFabManager.IgnoreMaintenence)
        {
            // Display maintenance popup
            UIMaster.PopupManager.PopupOrQueue(
                new Popup.PopupInfo(
                    QuitGame)
                {
                    popupId = Popup.PopupIDs.Default,
                    titleLabelsID = LocIDs.Popup_Maintenence_Title,
                    messageLabelsID = LocIDs.Popup_Maintenence_Body
                }
                );
        }
        else if (!_result.isVersionSupported)
        {
            // Display warning popup
            UIMaster.PopupManager.PopupOrQueue(
                new Popup.PopupInfo(
                    ShowStoreURLAndQuit)
                {
                    popupId = Popup.PopupIDs.Default,
                    titleLabelsID = LocIDs.Error_UnsupportedVersion_Title,
                    messageLabelsID = LocIDs.Error_UnsupportedVersion_Body
                }
                );
        }
        else
        {
            UIMaster.SpinningBlocker.Show(LocIDs.LoadingMessage_FindingTheHatchimals);
            playFabManager.PullInitialData(
                _innerResult =>
                {
                    Init(
                        _innerResult,
                        InitComplete);
                },
                null);
        }
    }
    
    public void ShowStoreURLAndQuit(PopupReturnData _data = null)
    {
        // Opens the app's store listing, then quits through the same path as the maintenance
        // popup.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.norrozo.hatchtopialife");

        QuitGame(_data);
    }

    /// <summary>
    /// The popup data is not read; the method logs and calls Application.Quit, which has no effect
    /// inside the editor.
    /// </summary>
    public void QuitGame(PopupReturnData _data = null)
    {
        Debug.Log("Application quitting");
        Application.Quit();
    }
    #endregion

    #region INIT
    /// <summary>
    /// Hides the blocker shown during the data pull, guarded because UIMaster or its blocker may
    /// not exist yet.
    /// </summary>
    public void Init(PullInitialDataResult _result, Action _initStepComplete)
    {
        if (UIMaster.instance != null && UIMaster.SpinningBlocker != null)
        {
            UIMaster.SpinningBlocker.Hide();
        }
        StartCoroutine(InitRoutine(_result, _initStepComplete));
    }

    /// <summary>
    /// Order matters here: databases are created before the catalog loads into them, and player
    /// data is parsed before its profile is attached. The coroutine then waits for thumbnail
    /// generation before clearing the load cache, resetting the restart flag and invoking the
    /// callback, which may be null.
    /// </summary>
    IEnumerator InitRoutine(PullInitialDataResult _result, Action _initStepComplete)
    {
        DataLoader.CreateDatabases();

        DataLoader.ItemDatabase.LoadFromData(_result.catalog);
        DataLoader.Init();

        // The title data dictionary is re-serialized to JSON because the parser takes a string.
        string titleData = JsonConvert.SerializeObject(_result.combinedInfo.TitleData);
        TitleDataManager.Init();
        TitleDataManager.ParseTitleData(titleData);

        IAPManager.Init();

        Dictionary<string, UserDataRecord> playerData = _result.combinedInfo.UserReadOnlyData;
        // Read-only and writable user data are combined into one dictionary before being parsed
        // together.
        playerData = HatchiUtils.MergeDictionaries(playerData, _result.combinedInfo.UserData);
        string playerDataJson = JsonConvert.SerializeObject(playerData);
        PlayerDataManager.Init();
        PlayerDataManager.ParsePlayerData(playerDataJson);
        // The PlayFab profile is attached to the parsed player data after parsing.
        PlayerDataManager.HatchPlayerData.profileData.profile = _result.combinedInfo.PlayerProfile;

        IAPManager.Init();

        sceneHandlingManager.Init();
        playerProfileManager.Init();
        climateManager.Init();
        thumbnailGenerator.Init();
        fTUEManager.Init();
        CharacterManager.Init();
        portrait3D.Init();

        GetInventoryResult invResult = new GetInventoryResult();
        invResult.inventory = _result.combinedInfo.UserInventory;
        // PlacedCounts comes only from read-only data, as a JSON map from string keys to counts;
        // when the key is absent the field stays null.
        invResult.placedCounts = _result.combinedInfo.UserReadOnlyData.ContainsKey("PlacedCounts") ? JsonConvert.DeserializeObject<Dictionary<string, int>>(_result.combinedInfo.UserReadOnlyData["PlacedCounts"].Value) : null;
        invResult.virtualCurrencies = _result.combinedInfo.UserVirtualCurrency;
        InventoryManager.RetrievedInventoryFromPlayFab(invResult, false);

        // Polled once per frame; if GenerationComplete never becomes true, initialization never
        // finishes and InitComplete is never called.
        yield return new WaitUntil(() => thumbnailGenerator.GenerationComplete);

        ResourceManager.ClearLoadCache();
        IsRestartingGame = false;

        _initStepComplete?.Invoke();
    }

    void InitComplete()
    {
        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.First_Interaction);
        // Marks the first interaction in player prefs right after the matching event is sent.
        PlayerDataManager.HatchPlayerData.playerPrefs.firstInteraction = true;
        StartCoroutine(LoadFirstScene());
    }
    #endregion

    #region LOADING
    IEnumerator LoadFirstScene()
    {
        AudioController.Play("UI_TapToPlay");
        PanelManager.Instance.DisableScreen(PanelID.SplashScreen);
        // Half a second passes between disabling the splash screen and starting the scene load.
        yield return new WaitForSeconds(0.5f);

        SceneHandlingManager.LoadFirstScene(FirstSceneLoaded);
    }

    /// <summary>
    /// Callback from the scene load: the splash is removed without transition, loading shows full
    /// progress, and the main menu and currency screens appear.
    /// </summary>
    void FirstSceneLoaded()
    {
        PanelManager.Instance.TurnOffScreenImmediately(PanelID.SplashScreen);
        UIMaster.LoadingScreen.SetProgress(1f);
        PanelManager.Instance.EnableScreen(PanelID.MainMenu);
        PanelManager.Instance.EnableScreen(PanelID.Currency);
    }
    #endregion

    #region UNITY CALLBACKS
    private void OnApplicationPause(bool pause)
    {
        // The pause flag is ignored, so a save runs both when the app is paused and when it
        // resumes.
        Save();
    }

    private void OnApplicationQuit()
    {
        if (PlayerDataManager.HatchPlayerData != null && PlayerDataManager.HatchPlayerData.playerPrefs != null)
        {
            if (!PlayerDataManager.HatchPlayerData.playerPrefs.firstPlay)
            {
                // LoginTime is subtracted from DateTime.Now.Ticks, so it must be in the same tick
                // units. The span is rounded up to whole seconds, e.g. 61.2 s is sent as "62",
                // keyed by the app version.
                TimeSpan span = new TimeSpan(DateTime.Now.Ticks - PlayFabManager.LoginTime);
                Dictionary<string, string> parameters = new Dictionary<string, string> { { Application.version, Mathf.CeilToInt((float)span.TotalSeconds).ToString() } };
                SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.First_Play, parameters);
                PlayerDataManager.HatchPlayerData.playerPrefs.firstPlay = true;
            }
            // Time.time is seconds since startup, rounded up before being added, e.g. 125.3 adds
            // 126.
            PlayerDataManager.HatchPlayerData.playerPrefs.secondsPlayed += Mathf.Ceil(Time.time);
        }
        // Raised before Save so code reached from Save can tell the app is quitting.
        ApplicationQuitting = true;
        Save();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
    #endregion

    #region AUDIO
    public void CheckDeleteAudioListener()
    {
        // Removes an AudioListener from this object if one exists; Destroy takes effect at the end
        // of the frame.
        AudioListener listener = gameObject.GetComponent<AudioListener>();
        if (listener != null)
        {
            Destroy(listener);
        }
    }
    #endregion

    #region NAVIGATION
    public bool CanPinchZoomStartPanning()
    {
        // Panning may start when the inventory selection is hidden, or when it is shown but the
        // touch falls on none of its regions.
        return (!UIMaster.InvSelection.gameObject.activeSelf || UIMaster.InvSelection.GetTouchedPositionType() == UI_InvSelection.InventoryTouchTypes.None);
    }
    #endregion

    #region SAVE SYSTEM
    public void Save()
    {
        // Skipping during a restart avoids saving state while the game is being rebuilt.
        if (IsRestartingGame) return;

        if (PlacementManager != null)
        {
            PlacementManager.OnGameSaved();
        }

        // Placement state is saved first, then queued PlayFab events and queued analytics events
        // are pushed.
        PlayFabManager.PushAllEvents();
        SwrveManager.PushAllEvents();
        PlacementManager.lastSaveTime = Time.time;
    }
    #endregion
}
