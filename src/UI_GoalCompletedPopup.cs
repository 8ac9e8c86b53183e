using UnityEngine;

/// <summary>
/// Shown when every goal of a chapter is done: the chapter's outro and rewards, and the claim.
/// Claiming asks PlayFab for the rewards, moves the chapter to the claimed list and adds the
/// chapters that follow it.
/// </summary>
public class UI_GoalCompletedPopup : MonoBehaviour
{
	[Header("Hierarchy")]
	[SerializeField] private UILocLabelBase titleLabel = null;
	[SerializeField] private UILocLabelBase outroLabel = null;
	[SerializeField] private UnityEngine.UI.Image npcImage = null;

	[Header("Rewards")]
	[SerializeField] private UILocLabelBase rewardCoinsLabel = null;
	[SerializeField] private UILocLabelBase rewardGemsLabel = null;
	[SerializeField] private UILocLabelBase rewardXPLabel = null;

	/// <summary>
	/// Set from Show until the claim ends, while the popup is queued, shown or claiming.
	/// </summary>
	private GoalChapter chapter = null;
	private bool claiming = false;

	// ------------------------------------

	private void OnDisable()
	{
		// Closed by another panel before the claim: the chapter can be offered again.
		if (!claiming)
		{
			chapter = null;
		}
	}

	/// <summary>
	/// False while a chapter is already queued, shown or being claimed.
	/// </summary>
	public bool CanShowGoalPopup()
	{
		return chapter == null;
	}

	/// <summary>
	/// Queues the popup for the chapter; it shows once no other queued panel is up.
	/// </summary>
	public void Show(GoalChapter _chapter)
	{
		if (chapter != null)
		{
			return;
		}
		chapter = _chapter;

		titleLabel.SetTextDirectly(chapter.title);
		outroLabel.SetTextDirectly(chapter.outro);
		if (npcImage != null)
		{
			npcImage.sprite = chapter.IconSprite;
		}
		rewardCoinsLabel.SetTextDirectly(chapter.rewardCoins.ToString());
		rewardGemsLabel.SetTextDirectly(chapter.rewardGems.ToString());
		rewardXPLabel.SetTextDirectly(chapter.rewardXP.ToString());

		UI_PanelQueue.QueuePanel(PanelID.GoalCompletedPopup, true);
	}

	// Button 'Claim' pressed
	public void Claim()
	{
		if (chapter == null || claiming)
		{
			return;
		}
		claiming = true;

		// The blocker stays up until one of the two callbacks hides it.
		UIMaster.SpinningBlocker.Show();
		GameMaster.PlayFabManager.ClaimGoalChapter(chapter.storyId, chapter.chapter, ClaimSuccess, ClaimFailed);
	}

	private void ClaimSuccess(ClaimChapterResult _result)
	{
		claiming = false;
		UIMaster.SpinningBlocker.Hide();

		if (!_result.success)
		{
			// The chapter stays active, so it is offered again later.
			Debug.LogWarning("Goal chapter '" + chapter.storyId + "', chapter '" + chapter.chapter + "' was not claimed.");
			Close();
			return;
		}

		GoalSystem.CompletedChapterClaimed(chapter);

		if (_result.rewards != null)
		{
			RewardManager.QueueReward(_result.rewards);
			_result.rewards.AddItemsToAccount();
		}

		GoalSystem.ChaptersAddedFromPlayFab(_result.newChapters);

		GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.GoalCompletePopup);
		Close();
	}

	private void ClaimFailed(HatchiPlayFabError _error)
	{
		// The popup stays up, so the claim can be tried again.
		claiming = false;
		UIMaster.SpinningBlocker.Hide();
		HatchiErrorUtils.DisplayGenericCategorizedError(_error);
	}

	private void Close()
	{
		chapter = null;
		PanelManager.Instance.DisableScreen(PanelID.GoalCompletedPopup);
	}
}
