/*
 * A row in a friends list. The first two Init overloads turn an accepted friend or a pending one
 * into ProfileEntryData and pass it to the third, which fills the labels and sets which buttons
 * work; the gift and name buttons then hand the stored PlayFab id to the social screen.
 */
using System;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class UI_ProfileFriendListItem : MonoBehaviour
{
	[Serializable]
	public class ProfileEntryData
	{
		public string name = string.Empty;

		public int level;

		public string playFabId = string.Empty;

		public bool pending;

		public bool canSendGift;
	}

	[Header("Hierarchy")]
	[SerializeField]
	private UILocLabelBase nameLabel;

	[SerializeField]
	private UILocLabelBase levelLabel;

	[SerializeField]
	private SuperButton mainButton;

	[SerializeField]
	private SuperButton giftButton;

	[SerializeField]
	private GameObject pendingHierarchy;

	private ProfileEntryData friendDetails;

	private UI_Social parentProfileScreen;

	public void Init(UI_Social _parentProfileScreen, FriendInfo _friendDetails, bool _canSendGift)
	{
		ProfileEntryData profileEntryData = new ProfileEntryData();
		int value = 0;
		// Without a PlayerLevel statistic the level stays 0 and the row shows 1.
		if (PlayFabManager.GetStatistic(_friendDetails.Profile.Statistics, "PlayerLevel", out value))
		{
			profileEntryData.level = value;
		}
		profileEntryData.name = _friendDetails.TitleDisplayName;
		profileEntryData.pending = false;
		profileEntryData.playFabId = _friendDetails.FriendPlayFabId;
		profileEntryData.canSendGift = _canSendGift;
		Init(_parentProfileScreen, profileEntryData);
	}

	public void Init(UI_Social _parentProfileScreen, PlayFabManager.PlayFabFriendDetails _friendDetails, bool _canSendGift)
	{
		ProfileEntryData profileEntryData = new ProfileEntryData();
		profileEntryData.name = _friendDetails.name;
		profileEntryData.playFabId = _friendDetails.playFabId;
		// Pending rows carry no level, so they show 1, and both buttons end up disabled.
		profileEntryData.pending = true;
		profileEntryData.canSendGift = _canSendGift;
		Init(_parentProfileScreen, profileEntryData);
	}

	public void Init(UI_Social _parentProfileScreen, ProfileEntryData _data)
	{
		friendDetails = _data;
		parentProfileScreen = _parentProfileScreen;
		nameLabel.SetTextDirectly(_data.name);
		// A stored level of 4 displays as 5.
		levelLabel.SetTextDirectly((_data.level + 1).ToString());
		// After both lines the main button works only when not pending, and the gift button only
		// when it is also allowed to gift; pending with canSendGift true disables both.
		mainButton.interactable = (giftButton.interactable = !_data.pending);
		giftButton.interactable = _data.canSendGift && !_data.pending;
		// The pending marker is optional on the prefab.
		if (pendingHierarchy != null)
		{
			pendingHierarchy.SetActive(_data.pending);
		}
	}

	public void GiftPressed()
	{
		parentProfileScreen.SendGift(friendDetails.playFabId);
	}

	public void OnNamePressed()
	{
		parentProfileScreen.ViewProfile(friendDetails.playFabId);
	}
}
