/*
 * Main HUD menu. It sets groups of its own buttons and the currency bar's buttons to off, disabled
 * or enabled using bit flags. It shows objects specific to indoors or outdoors and drives the
 * badges for goals, achievements and unplaced inventory. On enable it refreshes the goal and
 * achievement badges and marks itself as on until OnPanelStartedDisabling is called.
 * Completed-chapter popups go through CheckShowCompletedChapter, which is used by both the goal
 * badge refresh and the Goals button. Other handlers switch scenes or panels, open code scanning
 * behind the loading screen, ask before quitting on Escape, and fetch the player's profile before
 * opening it.
 */
using System.Collections;
using System;
using UnityEngine;

public class UI_MainMenu : MonoBehaviour
{
	public enum ButtonStates
	{
		Off,
		Disabled,
		Enabled
	}

	/// <summary>
	/// Each value is a single bit, so sets of buttons can be combined with | and tested with &amp;.
	/// </summary>
	[Flags]
	public enum Buttons
	{
		None			= 0,
		Settings		= (1 << 0),
		Profile			= (1 << 1),
		CodeScanning	= (1 << 2),
		FPP				= (1 << 3),
		Goals			= (1 << 4),
		Shop			= (1 << 5),
		Minigames		= (1 << 6),
		Placements		= (1 << 7),
		GoToOutdoor		= (1 << 8),
		Currency_PlayerLvl	= (1 << 9),
		Currency_Visitors	= (1 << 10),
		Currency_Regular	= (1 << 11),
		Currency_Premiums	= (1 << 12),
		Screenshot		= (1 << 13),
		Achievements	= (1 << 14),
		Customize		= (1 << 15),
		Currency_VIP	= (1 << 16),
		Weekend			= (1 << 17),
	};

	/// <summary>
	/// Predefined combinations of flags that can be passed to SetButtonsState as one mask.
	/// </summary>
	public const Buttons leftContainerButtons = Buttons.Settings | Buttons.Profile | Buttons.CodeScanning | Buttons.Goals | Buttons.Screenshot | Buttons.Achievements;
	public const Buttons rightContainerButtons = Buttons.Shop;
	public const Buttons currencyButtons = Buttons.Currency_PlayerLvl | Buttons.Currency_Visitors | Buttons.Currency_Regular | Buttons.Currency_Premiums | Buttons.Currency_VIP;
	/// <summary>
	/// Unlike allButtons, this set leaves out GoToOutdoor, as well as FPP, Customize and Weekend.
	/// </summary>
	public const Buttons allCommonButtons = Buttons.Settings | Buttons.Profile | Buttons.CodeScanning | Buttons.Goals | Buttons.Shop
		| Buttons.Minigames | Buttons.Placements | Buttons.Currency_PlayerLvl | Buttons.Currency_Visitors
		| Buttons.Currency_Regular | Buttons.Currency_Premiums | Buttons.Screenshot | Buttons.Achievements | Buttons.Currency_VIP;

	public const Buttons disableOutdoorButtons = Buttons.GoToOutdoor | Buttons.Customize;
	public const Buttons disableIndoorButtons = Buttons.Settings | Buttons.Profile | Buttons.CodeScanning | Buttons.Minigames | Buttons.Currency_Visitors;

	/// <summary>
	/// Leaves out FPP, Customize and Weekend, so passing this mask does not touch those three
	/// buttons.
	/// </summary>
	public const Buttons allButtons = Buttons.Settings | Buttons.Profile | Buttons.CodeScanning | Buttons.Goals | Buttons.Shop | Buttons.Minigames | Buttons.Placements | Buttons.GoToOutdoor | Buttons.Currency_PlayerLvl | Buttons.Currency_Visitors | Buttons.Currency_Regular | Buttons.Currency_Premiums | Buttons.Screenshot | Buttons.Achievements | Buttons.Currency_VIP;
	/// <summary>
	/// The same set as allButtons without Settings.
	/// </summary>
	public const Buttons allButtonsExceptSettings = Buttons.Profile | Buttons.CodeScanning | Buttons.Goals | Buttons.Shop | Buttons.Minigames | Buttons.Placements | Buttons.GoToOutdoor | Buttons.Currency_PlayerLvl | Buttons.Currency_Visitors | Buttons.Currency_Regular | Buttons.Currency_Premiums | Buttons.Screenshot | Buttons.Achievements | Buttons.Currency_VIP;

	/// <summary>
	/// Only this class sets this value: it becomes true in OnEnable and false in
	/// OnPanelStartedDisabling.
	/// </summary>
	public bool IsOnAndNotDisabling { get; private set; }

	[Header("Buttons")]
	[SerializeField] private SuperButton btnSettings = null;
	[SerializeField] private SuperButton btnCodeScanning = null;
	[SerializeField] private SuperButton btnProfile = null;
	[SerializeField] private SuperButton btnGoals = null;
	[SerializeField] private SuperButton btnAchievements = null;
	[SerializeField] private SuperButton btnMinigames = null;
	[SerializeField] private SuperButton btnCustomize = null;
	[SerializeField] private SuperButton btnFPP = null;
	[SerializeField] private SuperButton btnShop = null;
	[SerializeField] private SuperButton btnPlacements = null;
	[SerializeField] private SuperButton btnWeekend = null;
	[SerializeField] private SuperButton btnGoToOutdoor = null;

	[Header("Environment Specfic")]
	[SerializeField] private GameObject[] enableOnlyWhenOutdoors = null;
	[SerializeField] private GameObject[] enableOnlyWhenIndoors = null;

	[Header("Notifications")]
	[SerializeField] private GameObject goalsUpdatedHierarchy = null;
	[SerializeField] private GameObject achievementsUpdatedHierarchy = null;

	[Header("Inventory")]
	[SerializeField] private GameObject inventoryCounterHierarchy = null;
	[SerializeField] private UILocLabelBase invCounterLabel = null;

	private InventoryFilter invFilter = new InventoryFilter();

	private void OnEnable()
	{
		// Status Icons
		RefreshGoalStatus();
		RefreshAchievementStatus();

		AudioController.SetGlobalVolume(1f);

		IsOnAndNotDisabling = true;
	}

	private void Update()
	{
		// Escape, which Unity also reports for the Android back button, opens the quit
		// confirmation only when UIMaster says it is safe to show.
		if (Input.GetKeyDown(KeyCode.Escape) && UIMaster.SafeToShowQuitMessage())
		{
			QuitToTitleRequested();
		}
	}

	public void OnPanelStartedDisabling()
	{
		IsOnAndNotDisabling = false;
	}

	/// <summary>
	/// Tests each flag on its own and applies the same state to every button it matches. For
	/// example, Buttons.Shop | Buttons.Goals sets both btnShop and btnGoals. The currency flags
	/// reach buttons owned by UIMaster.CurrencyBar rather than this menu.
	/// </summary>
	public void SetButtonsState(ButtonStates _state, Buttons _buttonsToEnable, bool _overrideIfOff = true)
	{
		if ((_buttonsToEnable & Buttons.Settings) > 0)
		{
			SetButtonState(btnSettings, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.CodeScanning) > 0)
		{
			SetButtonState(btnCodeScanning, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Profile) > 0)
		{
			SetButtonState(btnProfile, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Goals) > 0)
		{
			SetButtonState(btnGoals, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Minigames) > 0)
		{
			SetButtonState(btnMinigames, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Customize) > 0)
		{
			SetButtonState(btnCustomize, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.FPP) > 0)
		{
			SetButtonState(btnFPP, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Weekend) > 0)
		{
			SetButtonState(btnWeekend, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Shop) > 0)
		{
			SetButtonState(btnShop, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Placements) > 0)
		{
			SetButtonState(btnPlacements, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.GoToOutdoor) > 0)
		{
			SetButtonState(btnGoToOutdoor, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Currency_PlayerLvl) > 0)
		{
			SetButtonState(UIMaster.CurrencyBar.btnPlayerLevel, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Currency_Visitors) > 0)
		{
			SetButtonState(UIMaster.CurrencyBar.btnVisitors, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Currency_Regular) > 0)
		{
			SetButtonState(UIMaster.CurrencyBar.btnCurrencyRegular, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Currency_Premiums) > 0)
		{
			SetButtonState(UIMaster.CurrencyBar.btnCurrencyPremium, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Currency_VIP) > 0)
		{
			SetButtonState(UIMaster.CurrencyBar.btnVIP, _state, _overrideIfOff);
		}

		if ((_buttonsToEnable & Buttons.Achievements) > 0)
		{
			SetButtonState(btnAchievements, _state, _overrideIfOff);
		}
	}

	/// <summary>
	/// Does nothing while the application is quitting. When _overrideIfOff is false, a hidden
	/// button stays hidden; for example, a Disabled request on an Off button leaves it Off.
	/// </summary>
	private void SetButtonState(SuperButton _button, ButtonStates _state, bool _overrideIfOff)
	{
		if (GameMaster.ApplicationQuitting)
		{
			return;
		}

		// Optionally preserve the "Off" state that's already set.
		if (!_overrideIfOff && !_button.gameObject.activeSelf)
			return;

		// Off hides the button, while Disabled and Enabled both show it.
		_button.gameObject.SetActive(_state != ButtonStates.Off);

		// Only enable it if we're in a state to use it...
		if (GameMaster.FTUEManager.IsFTUECompleted)
			_button.interactable = _state == ButtonStates.Enabled;
	}

	/// <summary>
	/// A button counts as enabled only when it is both active and interactable.
	/// </summary>
	private bool IsButtonStateEnabled(SuperButton _button)
	{
		return _button.gameObject.activeSelf && _button.interactable;
	}

	public bool IsGoalsButtonEnabled()
	{
		return IsButtonStateEnabled(btnGoals);
	}

	public bool IsAchievementsButtonEnabled()
	{
		return IsButtonStateEnabled(btnAchievements);
	}

	/// <summary>
	/// Any environment other than Outdoor is treated as indoors. The inventory counter is refreshed
	/// here because its filter depends on the current environment.
	/// </summary>
	public void EnvironmentUpdated(EnvironmentTypes _env)
	{
		bool isOutdoor = _env == EnvironmentTypes.Outdoor;

		for (int i = 0; i < enableOnlyWhenOutdoors.Length; i++)
		{
			enableOnlyWhenOutdoors[i].SetActive(isOutdoor);
		}

		for (int i = 0; i < enableOnlyWhenIndoors.Length; i++)
		{
			enableOnlyWhenIndoors[i].SetActive(!isOutdoor); // Disable when outdoors is specified
		}

		RefreshInventoryStatus();
	}

	public void LoadOutdoorScene()
	{
		SceneHandlingManager.SwitchToScene(SceneHandlingManager.Scenes.Outdoor);
	}

	public void LoadInteriorScene()
	{
		SceneHandlingManager.SwitchToScene(SceneHandlingManager.Scenes.Interior);
	}

	public void ShowBuildInventory()
	{
		PanelManager.Instance.EnableScreen(PanelID.InventorySelection);
	}

	public void ScanCodeButtonPressed()
	{
		StartCoroutine(ShowLoadingScreenThenLoadCodeScanning());
	}

	public void ShowAccessoryCustomization()
	{
		GameMaster.PlacementManagerIndoor.ShowAccessoryEditor();
	}
	
	/// <summary>
	/// Each yield gives one frame: the first between showing the loading screen and running Init,
	/// and the second between setting full progress and switching panels.
	/// </summary>
	private IEnumerator ShowLoadingScreenThenLoadCodeScanning()
	{
		UIMaster.LoadingScreen.Show();
		yield return null;

		// Load the CodeScanning data
		UIMaster.CodeScanning.Init(false);
		UIMaster.LoadingScreen.SetProgress(1);
		yield return null;

		// Disable this panel and enable the Code Scanning Panel.
		PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.CodeScanning);
		UIMaster.LoadingScreen.Hide();
	}

	/// <summary>
	/// Calls the notifier's Switch with no other step.
	/// </summary>
	public void CheckPlayFabBeforeSwitchingPanel(PanelNotifier _panelNotifier)
	{
		_panelNotifier.Switch();
	}

	public void QuitToTitleRequested()
	{
		// Only the Yes callback is set; its data argument is ignored and it returns to the menu
		// scene.
		Popup.PopupInfoYesNo info = new Popup.PopupInfoYesNo(_data => SceneHandlingManager.ReturnToMenu())
		{
			titleLabelsID = LocIDs.Generic_Quit,
			messageLabelsID = LocIDs.Quit_Confirmation
		};

		UIMaster.PopupManager.PopupOrQueue(info);
	}

	/// <summary>
	/// Before the WaitForCustomiseClose FTUE screen has been passed, the badge is left untouched.
	/// Otherwise the badge is turned off when a popup was just shown, and turned on only when the
	/// FTUE is complete and an unviewed chapter exists.
	/// </summary>
	public void RefreshGoalStatus(GoalChapter _chapter = null)
	{
		// Don't show until we've closed the Within Reach panel for the first time in the FTUE.
		if (!GameMaster.FTUEManager.HasScreenBeenPassed(FTUE_Consts.ScreenLabels.WaitForCustomiseClose))
			return;

		bool showChapterCompleteUI;

		// Goal button just turned on. Show the chapter popup now if it's there.
		if (CheckShowCompletedChapter())
			showChapterCompleteUI = false;
		else
			showChapterCompleteUI = GameMaster.FTUEManager.IsFTUECompleted && GoalSystem.CheckForUnviewedChapter();

		goalsUpdatedHierarchy.SetActive(showChapterCompleteUI);
	}

	/// <summary>
	/// Check if the goals button can be shown and if there are Goals to be shown.
	/// Returns true if we show it.
	/// </summary>
	/// <returns></returns>
	private bool CheckShowCompletedChapter()
	{	
		// During the FTUE, show the chapter popup one time before the button is enabled.
		if (!IsButtonStateEnabled(btnGoals))
		{
			// A null CurrentScreen yields null here, which does not match the label, so the method
			// returns false.
			if (GameMaster.FTUEManager.CurrentScreen?.screenLabel != FTUE_Consts.ScreenLabels.GoalCompletePopup)
				return false;
		}

		// First try and display a level up popup. If we show one, delay the Goals popup.
		if (UIMaster.GoalCompletedPopup.CanShowGoalPopup())
		{
			// A queued panel shown here takes the place of the chapter popup, and the method
			// returns true without checking chapters. If CanShowGoalPopup is false, it falls
			// through to the chapter check.
			if(UI_PanelQueue.TryShowNextPanel())
				return true;
		}
		
		GoalChapter chapter = GoalSystem.CheckForCompletedChapter();
		if (chapter != null)
		{
			UIMaster.GoalCompletedPopup.Show(chapter);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Opens the Goals screen only when no queued panel or chapter popup was shown first.
	/// </summary>
	public void OnGoalsButtonPressed()
	{
		if(CheckShowCompletedChapter())
			return;

		PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Goals);
	}

	private void RefreshAchievementStatus()
	{
		// The badge stays hidden during the FTUE even if rewards are unclaimed.
		bool hasUnclaimedRewards = GameMaster.FTUEManager.IsFTUECompleted && GameMaster.AchievementManager.HasUnclaimedAchievement;
		achievementsUpdatedHierarchy.SetActive(hasUnclaimedRewards);
	}

	/// <summary>
	/// Sums AmountUnplaced over the unplaced items for the current environment. For example, items
	/// with 2 and 3 unplaced show "5". At 0 the label keeps its old text, but the counter object is
	/// hidden.
	/// </summary>
	private void RefreshInventoryStatus()
	{
		// Update the inventory count
		invFilter.SetEnvironmentFilter(GameMaster.PlacementManager.CurrentEnvironmentType);
		invFilter.SetUnplacedOnlyFilter(true);
		var items = GameMaster.InventoryManager.FilterItems(invFilter);
		
		int size = 0;
		for (int i = 0; i < items.Count; i++)
		{
			size += items[i].AmountUnplaced;
		}

		// Optimization: Don't change text unless it's >0
		if (size > 0)
			invCounterLabel.SetTextDirectly(size.ToString());

		inventoryCounterHierarchy.SetActive(size > 0);
	}

	public void GoToSocial()
	{
		// With a claimed VIP status, a blocker is shown while the player's own profile is fetched.
		// Otherwise the press is handled as the currency bar's VIP button.
		if (PlayerDataManager.HatchPlayerData.profileData.playerData.vipStatus == VIPStatus.Claimed)
		{
			UIMaster.SpinningBlocker.Show(LocIDs.None);
			GameMaster.PlayFabManager.GetProfileDetails(GameMaster.PlayFabManager.LoginDetails.playFabId, GetProfileDetailsSuccess, GetProfileDetailsFailed);
		}
		else
		{
			UIMaster.CurrencyBar.OnVIPPressed();
		}
	}

	private void GetProfileDetailsSuccess(GetProfileDetailsResult _result)
	{
		UIMaster.SpinningBlocker.Hide();
		// Stores the fetched profile in player data before handing it to the social screen and
		// switching panels.
		PlayerDataManager.HatchPlayerData.profileData = _result;
		UIMaster.SocialScreen.SetMyProfileDetails(_result);
		PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Profile);
	}

	private void GetProfileDetailsFailed(HatchiPlayFabError _error)
	{
		// On failure the blocker is hidden and the error is shown, and the menu stays on screen.
		UIMaster.SpinningBlocker.Hide();
		HatchiErrorUtils.DisplayError(_error, null);
	}
}
