/*
 * Draws one day on the daily login track. Init looks up the named reward for its icon, shows the
 * day number and activates only the child hierarchy matching the claim state. Claim forwards a
 * press to the owning daily login screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_DailyLoginRewardEntry : MonoBehaviour
{
	public enum ClaimState
	{
		Claimed,
		Unclaimed,
		Inactive
	}

	[SerializeField] private UnityEngine.UI.Image icon = null;
	[SerializeField] private UILocLabelBase amountLabel = null;

	[SerializeField] private GameObject unclaimedHeirarchy = null;
	[SerializeField] private GameObject claimedHeirarchy = null;
	[SerializeField] private GameObject inactiveHeirarchy = null;

	private RewardRequest reward;
	private Dictionary<ClaimState, GameObject> heirarchies = new Dictionary<ClaimState, GameObject>();
	private UI_DailyLogin dailyLoginScreen;

	public class InitData
	{
		public string rewardName;
		public ClaimState claimState;
		public int number;
	}

	// ------------------------------------

	private void Awake()
	{
		// Awake must run before Init, since SetClaimHeirarchy walks this map.
		heirarchies.Add(ClaimState.Unclaimed, unclaimedHeirarchy);
		heirarchies.Add(ClaimState.Claimed, claimedHeirarchy);
		heirarchies.Add(ClaimState.Inactive, inactiveHeirarchy);
	}

	public void Init(UI_DailyLogin _dailyLogin, InitData _data)
	{
		reward = TitleDataManager.GetReward(_data.rewardName);

		Sprite sprite = DataLoader.GlobalResources.GetRewardSprite(reward.icon);
		icon.sprite = sprite;

		SetClaimHeirarchy(_data.claimState);
		// The label shows the day number, which is the row index plus one, not a reward amount.
		amountLabel.SetTextDirectly(_data.number.ToString());

		dailyLoginScreen = _dailyLogin;

	}

	public void Claim()
	{
		dailyLoginScreen.Claim();
	}

	private void SetClaimHeirarchy(ClaimState _state)
	{
		foreach (KeyValuePair<ClaimState, GameObject> item in heirarchies)
		{
			// Exactly one of the three hierarchies stays active.
			item.Value.SetActive(_state == item.Key);
		}
	}
}
