/*
 * Runs the hatching minigame's closing screens. EOR counts one hatch toward goals, shows the
 * unlocked character's name, plays the EOR animation and reveals the next button after a delay;
 * HatchingRewards then opens the pink-chest reward screen and swaps next for done. When the
 * rewards close, the VIP panel is queued if possible and the minigame exits afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMinigameHatching : UIMinigame
{
	public enum HatchingPrompts
	{
		NONE = -1,
		Tap,
		Rub,
		Rock,
		Speak
	}

	[Header("Hierarchy - Hatching")]
	[SerializeField]
	private SuperButton nextButton;

	[SerializeField]
	private SuperButton doneButton;

	[Header("Hatch Screen")]
	[SerializeField]
	private UILocLabelBase labelHatchimalName;

	[Header("Animator")]
	[SerializeField]
	private Animator panelAnim;

	private HatchingPrompts hatchingPrompt;

	[Header("Tuning")]
	[SerializeField]
	private float nextButtonDelayAfterHatch = 4f;

	protected override void OnEnable()
	{
		base.OnEnable();
		// Both buttons start hidden on each enable; only EOR's coroutine and HatchingRewards
		// reveal them.
		nextButton.gameObject.SetActive(false);
		doneButton.gameObject.SetActive(false);
	}

	public override void Begin()
	{
		base.Begin();
		UIMaster.MinigameCommon.Hide();
	}

	public void HatchingRewards()
	{
		RewardManager.ShowAllRewards(RewardReason.Hatching, ChestTypes.Pink, FinishedRewardsScreen);
		nextButton.gameObject.SetActive(false);
		doneButton.gameObject.SetActive(true);
		((MinigameHatching)MinigameManager.CurrentMinigameBase).OnShowRewards();
	}

	private void FinishedRewardsScreen()
	{
		// If TriggerPanel returns false the minigame exits now; otherwise the exit waits for
		// OnVIPClosed.
		if (!UI_PanelQueue.TriggerPanel(PanelID.VIPMoment, OnVIPClosed))
		{
			MinigameManager.Exit();
		}
	}

	private void OnVIPClosed()
	{
		MinigameManager.Exit();
	}

	public void OnDebugSkipPressed()
	{
		// Marks the pending egg as hatched before backing out, so skipping still counts as a
		// hatch.
		MinigameManager.SetPendingEggHatched();
		UIMaster.MinigameCommon.BackButtonPressed();
	}

	public override void EOR(MinigameEORData _eorData)
	{
		base.EOR(_eorData);
		// Requires the current minigame to be a MinigameHatching; the cast throws otherwise.
		ItemData unlockedCharacter = ((MinigameHatching)MinigameManager.CurrentMinigameBase).UnlockedCharacter;
		GoalSystem.ProgressGoals(Goal.GoalTypes.Hatch, 1);
		labelHatchimalName.SetTextDirectly(LocManager.instance.Get(unlockedCharacter.DisplayName));
		doneButton.gameObject.SetActive(false);
		StartCoroutine(EnableNextButtonAfterDelay());
		// Restarts the EOR state from its beginning on layer 0, even if it was already playing.
		panelAnim.Play("EOR", 0, 0f);
	}

	private IEnumerator EnableNextButtonAfterDelay()
	{
		yield return new WaitForSeconds(nextButtonDelayAfterHatch);
		nextButton.gameObject.SetActive(true);
	}

	public void RoundComplete()
	{
		PlayMinigameAudio(MinigameSoundsUI.RoundUp);
	}
}
