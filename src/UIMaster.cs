/*
 * Scene-level singleton that holds serialized references to the UI screens and exposes each one
 * through a static property, so other code writes UIMaster.StoreScreen and the like. Awake
 * registers the single instance, throws if one already exists, and then initialises the currency
 * flyout manager and the popup dialog. Every static accessor dereferences instance, so none of
 * them works before this component's Awake has run. Two static helpers coordinate with
 * PanelManager: one shows the landscape HUD with the main menu, and one reports whether an Android
 * back press may offer to quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMaster : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Awake; the static accessors below read it without a null check, so calling
    /// them before Awake throws a NullReferenceException.
    /// </summary>
    public static UIMaster instance = null;

    [Header("Canvas")]
    [SerializeField] private RectTransform canvasRectTransform = default(RectTransform);

    [Header("Hierarchy")]
    [SerializeField] private UI_Achievements achievementScreen = default(UI_Achievements);
    [SerializeField] private UI_TitleScreen titleScreen = default(UI_TitleScreen);
    [SerializeField] private UI_MainMenu mainMenu = default(UI_MainMenu);
    [SerializeField] private UI_ItemPopupMenuBase itemPopupMenu = default(UI_ItemPopupMenuBase);
    [SerializeField] private UI_InvSelection buildMenu = default(UI_InvSelection);
    [SerializeField] private UI_Collection collectionMenu = default(UI_Collection);
    [SerializeField] private UICurrencyBar currencyBar = default(UICurrencyBar);
    [SerializeField] private UILandscapeInterface landscapeInterface = default(UILandscapeInterface);
    [SerializeField] private PopupManager popupManager = default(PopupManager);
    [SerializeField] private UI_LoadingScreen loadingScreen = default(UI_LoadingScreen);
    [SerializeField] private UI_Store storeScreen = default(UI_Store);
    [SerializeField] private UI_Customise customiseScreen = default(UI_Customise);
    [SerializeField] private UIMinigameCommon minigameCommon = default(UIMinigameCommon);
    [SerializeField] private UIMinigameDanceParty minigameDanceParty = default(UIMinigameDanceParty);
    [SerializeField] private UIMinigameHatching minigameHatching = default(UIMinigameHatching);
    [SerializeField] private UIMinigameEggSitting minigameEggSitting = default(UIMinigameEggSitting);
    [SerializeField] private UIMinigameFruitCatching minigameFruitCatching = default(UIMinigameFruitCatching);
    [SerializeField] private UIRewards rewardScreen = default(UIRewards);
    [SerializeField] private UI_PopupDialog popupDialog = default(UI_PopupDialog);
    [SerializeField] private UI_SpinningBlocker spinningBlocker = default(UI_SpinningBlocker);
    [SerializeField] private UI_CurrencyFlyoutManager currencyFlyoutManager = default(UI_CurrencyFlyoutManager);
    [SerializeField] private UI_CodeScanning codeScanning = default(UI_CodeScanning);
    [SerializeField] private UI_Social socialScreen = default(UI_Social);
    [SerializeField] private UI_PlayerLevelUp playerLevelUp = default(UI_PlayerLevelUp);
    [SerializeField] private UI_GiggleTree giggleTree = default(UI_GiggleTree);
    [SerializeField] private UI_Goals goals = default(UI_Goals);
    [SerializeField] private UI_GoalPopups goalPopups = default(UI_GoalPopups);
    [SerializeField] private UI_Debug debugUI = default(UI_Debug);
    [SerializeField] private UI_GoalCompletedPopup goalCompletedPopup = default(UI_GoalCompletedPopup);
    [SerializeField] private UI_CoreLoopOverlay coreLoopOverlay = default(UI_CoreLoopOverlay);
    [SerializeField] private UI_ParentalGate parentalGate = default(UI_ParentalGate);
    [SerializeField] private Camera uiCamera = default(Camera);

    /// <summary>
    /// Filled lazily by the CanvasScaler property and not serialized.
    /// </summary>
    private CanvasScaler canvasScaler;


    /// <summary>
    /// Each accessor below returns the matching serialized field of the single instance, so all of
    /// them share one precondition: UIMaster must exist in the scene.
    /// </summary>
    public static RectTransform CanvasRectTransform { get { return instance.canvasRectTransform; } }

    public static UI_Achievements AchievementsScreen { get { return instance.achievementScreen; } }
    public static UI_TitleScreen TitleScreen { get { return instance.titleScreen; } }
    public static UI_MainMenu MainMenu { get { return instance.mainMenu; } }
    public static UI_ItemPopupMenuBase ItemPopupMenu { get { return instance.itemPopupMenu; } }
    /// <summary>
    /// The property name differs from its field: InvSelection returns buildMenu.
    /// </summary>
    public static UI_InvSelection InvSelection { get { return instance.buildMenu; } }
    public static UI_Collection CollectionMenu { get { return instance.collectionMenu; } }
    public static UICurrencyBar CurrencyBar { get { return instance.currencyBar; } }
    /// <summary>
    /// The property has the same name as its type, so inside this class UILandscapeInterface means
    /// this property.
    /// </summary>
    public static UILandscapeInterface UILandscapeInterface { get { return instance.landscapeInterface; } }    
    public static UI_LoadingScreen LoadingScreen { get { return instance.loadingScreen; } }
    public static UI_Store StoreScreen { get { return instance.storeScreen; } }
    public static UI_Customise CustomiseScreen { get { return instance.customiseScreen; } }
    public static UIMinigameCommon MinigameCommon { get { return instance.minigameCommon; } }
    public static UIMinigameDanceParty MinigameDanceParty { get { return instance.minigameDanceParty; } }
    public static UIMinigameHatching MinigameHatching { get { return instance.minigameHatching; } }
    public static UIMinigameEggSitting MinigameEggSitting { get { return instance.minigameEggSitting; } }
    public static UIMinigameFruitCatching MinigameFruitCatching { get { return instance.minigameFruitCatching; } }
    public static UIRewards RewardScreen { get { return instance.rewardScreen; } }
    public static UI_PopupDialog PopupDialog { get { return instance.popupDialog; } }
    public static UI_SpinningBlocker SpinningBlocker { get { return instance.spinningBlocker; } }
    public static UI_CurrencyFlyoutManager CurrencyFlyoutManager { get { return instance.currencyFlyoutManager; } }
    public static UI_CodeScanning CodeScanning { get { return instance.codeScanning; } }
    public static UI_Social SocialScreen { get { return instance.socialScreen; } }
    public static UI_PlayerLevelUp PlayerLevelUp { get { return instance.playerLevelUp; } }
    public static UI_GiggleTree GiggleTree { get { return instance.giggleTree; } }
    public static UI_Goals Goals { get { return instance.goals; } }
    public static UI_GoalPopups GoalPopups { get { return instance.goalPopups; } }
    public static UI_Debug DebugUI { get { return instance.debugUI; } }
    public static UI_GoalCompletedPopup GoalCompletedPopup { get { return instance.goalCompletedPopup; } }
    public static UI_CoreLoopOverlay CoreLoopOverlay { get { return instance.coreLoopOverlay; } }
    public static UI_ParentalGate ParentalGate { get { return instance.parentalGate; } }
    public static Camera UICamera { get { return instance.uiCamera; } }

	/// <summary>
	/// Follows the same pattern as the accessors above, returning the serialized popupManager.
	/// </summary>
	public static PopupManager PopupManager { get { return instance.popupManager; } }
    public static CanvasScaler CanvasScaler
    {
        get
        {
            // Unity's null test also treats a destroyed scaler as null, so it is fetched again. If
            // the canvas has no CanvasScaler, GetComponent returns null and the lookup repeats on
            // every access.
            if (instance.canvasScaler == null )
            {
                instance.canvasScaler = CanvasRectTransform.GetComponent<CanvasScaler>();
            }

            return instance.canvasScaler;
        }
    }

    private void Awake()
    {
        // A second UIMaster throws before it overwrites instance, so the first one stays
        // registered.
        if (instance != null)
        {
            throw new UnityException("Singleton instance already exists!");
        }
        // Assigned before the Init calls, so anything they reach through UIMaster's static
        // properties already resolves.
        instance = this;

        // Both components are initialised here, once, when the singleton registers.
        currencyFlyoutManager.Init();
        popupDialog.Init();
    }

    /// <summary>
    /// Shows the UI does common checks
    /// </summary>
    /// <param name="_navigatingBack">Is the user navigating forwards (or back) to this state</param>
    public static void ShowLandscapeHUD(bool _navigatingBack = false)
    {
        // The landscape interface is switched on instantly, and only then is the main menu shown
        // or returned to.
        PanelManager.Instance.EnableScreenInstant(PanelID.LandscapeInterface);

        // Back navigation uses ReturnToScreen and forward navigation uses EnableScreen; the
        // default is forward.
        if (_navigatingBack)
        {
            PanelManager.Instance.ReturnToScreen(PanelID.MainMenu);
        }
        else
        {
            PanelManager.Instance.EnableScreen(PanelID.MainMenu);
        }
    }

    // Called when we press the back button on android to check if the user actually intended to exit app.
    public static bool SafeToShowQuitMessage()
    {
        // Returns true only when none of these 25 panels is enabled. The chain stops at the first
        // enabled panel. A new panel that should block the quit prompt has to be added here.
        return !PanelManager.Instance.IsScreenEnabled(PanelID.BuildingMenuPopup) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.CodeScanning) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.MinigameBase) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.InventorySelection) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.Store) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.GiggleTree) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.Achievements) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.Goals) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.Collections) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.Customise) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.Profile) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.PlayerLevel) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.PlayerLevelUp) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.GoalCompletedPopup) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.Rewards) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.MiniGameSelect) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.DailyRewards) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.BecomeVIP) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.VIPMoment) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.FriendCode) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.Popups) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.FTUE) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.FPP) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker);
    }
}
