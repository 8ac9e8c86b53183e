/*
 * The player's profile screen, with profile, friends and inbox pages. Each enable gathers the
 * character items, closes the character picker and shows page 0 with the player's own data. The
 * picker fills pooled buttons, one per character, and a click makes that character the previewed
 * favourite. The friends page rebuilds its rows from a PlayFab request, and a friend's profile
 * reuses page 0 in a view-only mode that ClosePressed leaves. The 3D preview is hidden during
 * popups and loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class UI_ProfileScreen : MonoBehaviour
{
	public enum ButtonsType
	{
		CharacterButtons,
		FriendsButtons
	}

	[Serializable]
	public class TempFriendHatchiPreset
	{
		public string temp_friendHatchimal = "S1_Girreo";

		public string temp_hatItem = "S1_Polar_Hat";

		public string temp_heldItem = "S1_Popsicle";
	}

	[Serializable]
	public class OfflineProfileData
	{
		public PlayFabManager.PlayFabFriendDetails friendDetails;

		public TempFriendHatchiPreset hatchiPreset;

		public int level;
	}

	[Header("General / Common")]
	[SerializeField]
	private UILocLabelBase usernameText;

	[SerializeField]
	private UILocLabelBase playerLevelText;

	[SerializeField]
	private UITabGroup screenTabGroup;

	[Header("Panels")]
	[SerializeField]
	private GameObject pageProfile;

	[SerializeField]
	private GameObject pageFriends;

	[SerializeField]
	private GameObject pageInbox;

	[Header("Character")]
	[SerializeField]
	private UILocLabelBase characterNameText;

	[SerializeField]
	private UI_3DPreview hatchimalPreview;

	[SerializeField]
	private GameObject characterSelectRoot;

	[SerializeField]
	private Transform characterButtonsRoot;

	[SerializeField]
	private UI_ButtonBase characterButtonPrefab;

	[SerializeField]
	private GameObject changeThemeButton;

	[SerializeField]
	private GameObject changeHatchimalButton;

	[Header("Friends List")]
	[SerializeField]
	private UI_ProfileFriendListItem friendListItemPrefab;

	[SerializeField]
	private Transform friendListParent;

	[Header("Pooling")]
	[SerializeField]
	private Transform poolTransform;

	[SerializeField]
	private OfflineProfileData[] offlineProfileData;

	private Animator animProfilePanel;

	/// <summary>
	/// Set by GetPlayerProfileSuccess and cleared by RefreshPlayerData and ClosePressed; it decides
	/// where ClosePressed goes.
	/// </summary>
	private bool viewingFriendsProfile = false;

	/// <summary>
	/// Rebuilt on every enable from character-type inventory items; each must be an
	/// InventoryItem_Hatchimal or the cast in OnEnable throws.
	/// </summary>
	private List<InventoryItem_Hatchimal> characters = new List<InventoryItem_Hatchimal>();

	/// <summary>
	/// Buttons currently taken from the pool, each subscribed to OnCharacterButtonClicked until
	/// RemoveAllCharacterButtons recycles them.
	/// </summary>
	private List<UI_ButtonBase> activeCharacterButtons = new List<UI_ButtonBase>();

	/// <summary>
	/// The last character chosen; null until one is selected, and used to restore the preview when
	/// the picker closes.
	/// </summary>
	private InventoryItem favoriteCharacter;

	private ObjectPool<UI_ButtonBase> characterButtonPool = new ObjectPool<UI_ButtonBase>();

	private void Awake()
	{
		animProfilePanel = GetComponent<Animator>();
		characterButtonPool.SetAttachTransform(characterButtonsRoot);
		characterButtonPool.SetPoolTransform(poolTransform);
	}

	private void OnEnable()
	{
		InventoryFilter inventoryFilter = new InventoryFilter();
		inventoryFilter.SetItemTypeFilter(ItemTypes.Character);
		InventoryItem[] filteredItems = GameMaster.InventoryManager.FilterItems(inventoryFilter, null).ToArray();
		characters.Clear();
		foreach (InventoryItem item in filteredItems)
		{
			characters.Add((InventoryItem_Hatchimal)item);
		}
		// RefreshPlayerData runs after HideCharacterSelect and, when any character exists, selects
		// characters[0], so the screen opens on the first character rather than the last choice.
		RefreshCharacter();
		HideCharacterSelect();
		ShowPage(0);
		RefreshPlayerData();
		screenTabGroup.SelectTab(0);
	}

	private void Start()
	{
	}

	public void SwitchTabs()
	{
		animProfilePanel.Play("Transition");
	}

	public void SwitchPageArt()
	{
		int page = -1;
		screenTabGroup.SelectTab(0);
		if (page >= 0)
		{
			ShowPage(page);
			if (page == 0)
			{
				RefreshPlayerData();
			}
		}
	}

	public void ShowPage(int _index)
	{
		// Indices 0, 1 and 2 are profile, friends and inbox; any other value hides all three.
		pageProfile.SetActive(_index == 0);
		pageFriends.SetActive(_index == 1);
		pageInbox.SetActive(_index == 2);
	}

	private void RefreshPlayerData()
	{
		// Leaves friend-view mode and shows again the buttons that GetPlayerProfileSuccess hides.
		viewingFriendsProfile = false;
		changeHatchimalButton.SetActive(true);
		changeThemeButton.SetActive(true);
		usernameText.SetTextDirectly(GameMaster.PlayFabManager.LoginDetails.worldName);
		playerLevelText.SetTextDirectly(PlayerProfileManager.CurrentLevelForDisplaying);
		if (characters.Count != 0)
		{
			SelectFavoriteCharacter(characters[0]);
		}
		else
		{
			// With no characters the preview is cleared but still shown below.
			hatchimalPreview.SetItemPreview(null);
		}
		hatchimalPreview.gameObject.SetActive(true);
	}

	private void RefreshCharacter()
	{
		// The name label shows the choose-character prompt until SelectFavoriteCharacter writes a
		// character's name.
		characterNameText.SetTextDirectly(LocManager.instance.Get(LocIDs.Profile_ChooseCharacter));
	}

	public void ShowCharacterSelect()
	{
		// Each call adds one button per character, so it relies on HideCharacterSelect having
		// emptied activeCharacterButtons; with no characters the picker stays closed.
		if (characters.Count != 0)
		{
			hatchimalPreview.SetItemPreview(null);
			foreach (InventoryItem character in characters)
			{
				AddCharacterButton(ButtonsType.CharacterButtons, character);
			}
			characterSelectRoot.SetActive(true);
		}
	}

	public void SelectFavoriteCharacter(InventoryItem _character)
	{
		favoriteCharacter = _character;
		// Set before PreviewItemTrans is read, so the components below come from this character's
		// preview; a null character throws here.
		hatchimalPreview.SetItemPreview(_character.ItemInfo);
		characterNameText.SetTextDirectly(LocManager.instance.Get(_character.ItemInfo.DisplayName));
		CharacterAccessories accessories = hatchimalPreview.PreviewItemTrans.GetComponent<CharacterAccessories>();
		CharacterArt art = hatchimalPreview.PreviewItemTrans.GetComponent<CharacterArt>();
		// Accessories are optional; when present they are linked to the preview's CharacterArt.
		if (accessories)
		{
			accessories.SetArt(art);
		}
	}

	public void HideCharacterSelect()
	{
		RemoveAllCharacterButtons(ButtonsType.CharacterButtons);
		// The favourite is restored only if the picker was open, because ShowCharacterSelect
		// cleared the preview; with no favourite yet, the preview stays empty.
		if (characterSelectRoot.activeSelf && favoriteCharacter != null)
		{
			SelectFavoriteCharacter(favoriteCharacter);
		}
		characterSelectRoot.SetActive(false);
	}

	private void AddCharacterButton(ButtonsType _type, InventoryItem _item)
	{
		switch (_type)
		{
		case ButtonsType.CharacterButtons:
			UI_ButtonBase characterButton = characterButtonPool.RetrieveOrCreate(characterButtonPrefab, true, false);
			MeldaRia.Transforms.ResetTransform(characterButton.transform);
			characterButton.Init(new UI_ButtonBase.ButtonInitData(_item, _item.ItemInfo, null));
			// Paired with the unsubscribe in RemoveAllCharacterButtons, so a pooled button reused
			// later does not call OnCharacterButtonClicked twice.
			characterButton.OnClickedEvent += OnCharacterButtonClicked;
			activeCharacterButtons.Add(characterButton);
			break;
		// No friend buttons are built here; RefreshFriends builds the friends list.
		case ButtonsType.FriendsButtons:
			break;
		}
	}

	private void RemoveAllCharacterButtons(ButtonsType _type)
	{
		switch (_type)
		{
		case ButtonsType.CharacterButtons:
			foreach (UI_ButtonBase activeCharacterButton in activeCharacterButtons)
			{
				activeCharacterButton.OnClickedEvent -= OnCharacterButtonClicked;
				characterButtonPool.Recycle(activeCharacterButton);
			}
			activeCharacterButtons.Clear();
			break;
		case ButtonsType.FriendsButtons:
			break;
		}
	}

	private void OnCharacterButtonClicked(UI_ButtonBase _button)
	{
		SelectFavoriteCharacter(_button.invItem);
		HideCharacterSelect();
	}

	public void OnAddFriendClicked()
	{
		// The preview stays hidden while the popup is up; only the No path shows it again, while
		// Yes moves on to code scanning.
		hatchimalPreview.gameObject.SetActive(false);
		UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfoYesNo(delegate
		{
			OpenFriendCodeScanning();
		}, delegate
		{
			CancelFriendScanning();
		})
		{
			messageLabelsID = LocIDs.Profile_OpenFriendCodeScanning
		});
	}

	private void OpenFriendCodeScanning()
	{
		// Scanning is initialised before the screen switches from Profile to CodeScanning.
		UIMaster.CodeScanning.Init(true);
		PanelManager.Instance.SwitchToScreen(PanelID.Profile, PanelID.CodeScanning);
	}

	private void CancelFriendScanning()
	{
		hatchimalPreview.gameObject.SetActive(true);
	}

	public void RefreshFriends()
	{
		// DestroyImmediate lowers the child count at once; with Destroy the count would not change
		// inside this loop and it would never end.
		while (friendListParent.childCount != 0)
		{
			UnityEngine.Object.DestroyImmediate(friendListParent.GetChild(0).gameObject);
		}
		// The blocker stays up until GetFriendsListCallback or ShowFriendsListError hides it.
		UIMaster.SpinningBlocker.Show(LocIDs.None);
		hatchimalPreview.gameObject.SetActive(false);
		GameMaster.PlayFabManager.GetFriendIds(GetFriendsListCallback, ShowFriendsListError);
	}

	public void GetFriendsListCallback(PlayFabFriendsListResult _result)
	{
		UIMaster.SpinningBlocker.Hide();
		hatchimalPreview.gameObject.SetActive(true);
		for (int i = 0; i < _result.friends.Count; i++)
		{
			// A row's gift and name buttons act through the profile screen that UIMaster holds; the
			// server refuses a second gift to a friend on the same day.
			UI_ProfileFriendListItem item = UnityEngine.Object.Instantiate(friendListItemPrefab, friendListParent);
			item.Init(UIMaster.SocialScreen, _result.friends[i], true);
		}
	}

	public void ShowFriendsListError(HatchiPlayFabError _err)
	{
		// Shared by the friends-list and profile requests; it hides the blocker but leaves the
		// preview as it was.
		UIMaster.SpinningBlocker.Hide();
		HatchiErrorUtils.DisplayError(_err, null);
	}

	public void LoadProfile(string _friendID)
	{
		GameMaster.PlayFabManager.GetProfileDetails(_friendID, GetPlayerProfileSuccess, ShowFriendsListError);
	}

	/// <summary>
	/// Shows the friend's name, level and favourite character on the profile page, without the
	/// buttons that change the player's own favourites; closing returns to the friends page.
	/// </summary>
	public void GetPlayerProfileSuccess(GetProfileDetailsResult _result)
	{
		viewingFriendsProfile = true;
		changeHatchimalButton.SetActive(false);
		changeThemeButton.SetActive(false);
		usernameText.SetTextDirectly(_result.profile.DisplayName);
		int level;
		PlayFabManager.GetStatistic(_result.profile.Statistics, "PlayerLevel", out level);
		// The stored level is zero-based, as in the friends list.
		playerLevelText.SetTextDirectly((level + 1).ToString());
		// Missing player data or a missing favourite clears the preview instead of failing.
		FavoriteHatchimalData favorite = _result.playerData != null ? _result.playerData.favoriteHatchimalData : null;
		hatchimalPreview.SetItemPreview(favorite != null ? GameMaster.InventoryManager.GetItemDefaults(favorite.hatchimalId) : null);
		ShowPage(0);
	}

	public void ClosePressed()
	{
		if (viewingFriendsProfile)
		{
			ShowPage(1);
			viewingFriendsProfile = false;
		}
		else
		{
			PanelManager.Instance.NavigateBack();
		}
	}
}
