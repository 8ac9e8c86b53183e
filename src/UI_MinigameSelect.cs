/*
 * Handles the minigame choice panel. Each game choice completes the matching FTUE step, loads that
 * minigame and closes the panel. Back completes a different FTUE step and shows the landscape HUD.
 * Disabling the panel checks the daily login reward unless the app is quitting.
 */
using UnityEngine;

public class UI_MinigameSelect : MonoBehaviour
{
	public void OnDancePartySelected()
	{
		GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.WaitForMinigameSelect_ChooseGame);
		MinigameManager.LoadAndPlayMinigame(MinigameTypes.DanceParty);
		PanelManager.Instance.DisableScreen(PanelID.MiniGameSelect);
	}

	public void OnFruitCatchingSelected()
	{
		GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.WaitForMinigameSelect_ChooseGame);
		MinigameManager.LoadAndPlayMinigame(MinigameTypes.FruitCatching);
		PanelManager.Instance.DisableScreen(PanelID.MiniGameSelect);
	}

	public void BackButtonPressed()
	{
		GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.WaitForMinigameSelect_Close);

		UIMaster.ShowLandscapeHUD(true);

	}

	private void OnDisable()
	{
		// Don't do this if we're quitting the app.
		if (GameMaster.ApplicationQuitting)
			return;

		// Runs on every disable of the panel, including right after a game is chosen.
		UI_DailyLogin.CheckAndGiveDailyReward();
	}
}
