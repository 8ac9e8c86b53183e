/*
 * Shows the daily login reward track and claims today's reward. Refresh runs on each enable and
 * lays out one entry per reward row, with a claim state taken from the saved streak. Every row
 * except the last uses a pooled entry; the last uses the special prefab. Claim asks the server,
 * and on success queues and shows the rewards, adds them to the account, clears the unclaimed
 * flag, closes the panel and sends an analytics event. CheckAndGiveDailyReward queues this panel
 * when a reward is waiting and tries to show queued panels.
 */
using UnityEngine;

public class UI_DailyLogin : MonoBehaviour
{
	[Header("Heirarchy")]
	[SerializeField] private UI_DailyLoginRewardEntry rewardPrefab = null;
	[SerializeField] private UI_DailyLoginRewardEntry rewardPrefabSpecial = null;
	[SerializeField] private GameObject exitButton = null;
	[SerializeField] private GameObject claimButton = null;
	[SerializeField] private UILocLabelBase countdownLabel = null;
	[SerializeField] private Transform[] rewardRoots = null;

	private UI_DailyLoginRewardEntry largeReward = null;
	private ObjectPool<UI_DailyLoginRewardEntry> rewardEntryPool = new ObjectPool<UI_DailyLoginRewardEntry>();

	// ------------------------------------

	private DailyLoginSaveData loginProgress { get { return PlayerDataManager.HatchPlayerData.miscData.loginData; } }
	private System.Collections.Generic.List<DailyLoginRow> loginData { get { return TitleDataManager.HatchTitleData.loginRewardData; } }

	// ------------------------------------

	private void Awake()
	{
		rewardEntryPool.SetAttachAndPoolTransform(transform);
	}

	private void OnEnable()
	{
		Refresh();
	}

	private void OnDisable()
	{
		GameMaster.InventoryManager.CheckForForceConsumeItems();
	}

	public void Claim()
	{
		// The blocker is hidden again in both the success and the failure callbacks.
		UIMaster.SpinningBlocker.Show();
		GameMaster.PlayFabManager.ClaimDailyReward(ClaimDailyRewardSuccess, ClaimDailyRewardFailed);
	}

	private void ClaimDailyRewardSuccess(ClaimDailyRewardResult _result)
	{
		UIMaster.SpinningBlocker.Hide();
		RewardManager.QueueReward(_result.rewards);
		RewardManager.ShowNextReward(RewardReason.DailyLogin, ChestTypes.None, null);

		_result.rewards.AddItemsToAccount();

		loginProgress.hasUnclaimed = false;
		PanelManager.Instance.DisableScreen(PanelID.DailyRewards);

		long totalSpanTicks = 0L;
		// With no earlier collect time the span stays zero, so the event reports 0 days.
		if (loginProgress.lastCollectTime > 0L)
		{
			// The span is local ticks now minus the stored collect time; 36 hours gives a
			// TotalDays of 1.5.
			totalSpanTicks = System.DateTime.Now.Ticks - loginProgress.lastCollectTime;
		}
		System.TimeSpan tSpan = new System.TimeSpan(totalSpanTicks);
		System.Collections.Generic.Dictionary<string, string> labelParameters = new System.Collections.Generic.Dictionary<string, string>()
		{
			{ "Daily_Reward_" + loginProgress.total, tSpan.TotalDays.ToString() }
		};

		GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Daily_Reward, labelParameters);
	}

	private void ClaimDailyRewardFailed(HatchiPlayFabError _error)
	{
		UIMaster.SpinningBlocker.Hide();
		HatchiErrorUtils.DisplayGenericCategorizedError(_error);
	}

	private void Refresh()
	{
		rewardEntryPool.RecycleAllActive();
		// The special entry is not pooled, so it is destroyed before a new one is created.
		if (largeReward != null)
		{
			Destroy(largeReward.gameObject);
		}

		for (int i = 0; i < loginData.Count; i++)
		{
			UI_DailyLoginRewardEntry.InitData data = new UI_DailyLoginRewardEntry.InitData();

			data.rewardName = loginData[i].rewardName;
			// With a streak of 2, rows 0 and 1 are Claimed, row 2 is Unclaimed, and rows 3 onward
			// are Inactive.
			if (loginProgress.streak == i) data.claimState = UI_DailyLoginRewardEntry.ClaimState.Unclaimed;
			else if (loginProgress.streak < i) data.claimState = UI_DailyLoginRewardEntry.ClaimState.Inactive;
			else data.claimState = UI_DailyLoginRewardEntry.ClaimState.Claimed;

			data.number = i + 1;

			UI_DailyLoginRewardEntry instance = null;

			// rewardRoots needs at least as many entries as there are reward rows.
			if (i < loginData.Count - 1)
			{
				// Normal
				instance = rewardEntryPool.RetrieveOrCreate(rewardPrefab);
				MeldaRia.Transforms.ParentAndResetTransform(instance.transform, rewardRoots[i]);
			}
			else
			{
				// Final Large
				largeReward = Instantiate(rewardPrefabSpecial, rewardRoots[i]);
				instance = largeReward;
			}

			instance.Init(this, data);
		}

		// Refresh Buttons
		claimButton.SetActive(loginProgress.hasUnclaimed);
		exitButton.SetActive(!loginProgress.hasUnclaimed);

		// Counts the rows left before the last one: 7 rows with a streak of 2 gives 4. At 0 or
		// below, the label switches to the claim-special text.
		int termsLeft = loginData.Count - loginProgress.streak - 1;
		if (termsLeft > 0)
		{
			countdownLabel.SetNewLocID(LocIDs.DailyRewards_SpecialRewardCount, false);
			countdownLabel.SetSubstituteStrings(new string[] { termsLeft.ToString() });
		}
		else
		{
			countdownLabel.SetNewLocID(LocIDs.DailyRewards_ClaimSpecial);
		}
	}

	public static bool CheckAndGiveDailyReward()
	{
		if (GameMaster.FTUEManager.IsFTUECompleted &&
			PlayerDataManager.HatchPlayerData.miscData.loginData.hasUnclaimed &&
			!UI_PanelQueue.IsPanelQueued(PanelID.DailyRewards))
		{
			UI_PanelQueue.QueuePanel(PanelID.DailyRewards);
		}

		// Panels are triggered only while no minigame screen is up; otherwise this returns false.
		if (!PanelManager.Instance.IsScreenEnabled(PanelID.MinigameBase) &&
			!PanelManager.Instance.IsScreenEnabled(PanelID.MiniGameSelect))
		{
			return UI_PanelQueue.TriggerPanel(new PanelID[] { PanelID.DailyRewards, PanelID.GoalCompletedPopup, PanelID.PlayerLevelUp });
		}

		return false;
	}
}
