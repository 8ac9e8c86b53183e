/*
 * Drives a social screen with three tabs (wall, friends list, inbox), a side panel for choosing a
 * favorite theme, Hatchimal or sticker, and two profile layouts: the player's own and a friend's.
 * The first SetMyProfileDetails call runs Init once. It then pushes the player's profile through
 * ApplyProfileDetails, which fills labels, favorite previews, the sticker wall, gifts and friends.
 * Tab and profile-view changes take two steps: a pending value is stored, then applied at once or
 * after an animator trigger. Server calls go through GameMaster.PlayFabManager, and their
 * callbacks hide the spinning blocker and update myProfile and the shared player data.
 */
using UnityEngine;
using MeldaRia;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using TMPro;

public class UI_Social : MonoBehaviour
{
    /// <summary>
    /// The values match the indices passed to tabs.SelectTab and to the int overload of
    /// SetTabScreen, so a UI button can pick a tab by number.
    /// </summary>
    public enum RightPanelScreens
    {
        Wall = 0,
        FriendsList = 1,
        Inbox = 2,
    }

    #region Right Panel: Main

    [Header("Social - Heirarchys")]
    [SerializeField] private GameObject tabContainer = null;
    [SerializeField] private GameObject wallScreen = null;
    [SerializeField] private GameObject friendsListScreen = null;
    [SerializeField] private GameObject inboxScreen = null;

    [SerializeField] private UITabGroup tabs = null;

    [Header("Social - My Code")]
    [SerializeField] private UILocLabelBase myCodeLabel = null;

    [Header("Social - Animation")]
    [SerializeField] private Animator anim = null;

    [SerializeField] private string tabTransitionTrigger = "Transition";

    /// <summary>
    /// Maps each tab to its root object; it is filled once by Init.
    /// </summary>
    private Dictionary<RightPanelScreens, GameObject> tabScreens = new Dictionary<RightPanelScreens, GameObject>();

    private RightPanelScreens currentTab;
    /// <summary>
    /// currentTab is the screen shown now, and pendingTab is the one chosen but not yet applied
    /// while the transition animation plays.
    /// </summary>
    private RightPanelScreens pendingTab;
    private GameObject CurrentTabScreen { get { return tabScreens[currentTab]; } }

    private bool initted = false;

    /// <summary>
    /// The player's own profile as last received or locally updated. Gift, sticker and favorite
    /// callbacks edit it and re-apply it, and QuitPressed and ViewProfile reuse it without a fetch.
    /// </summary>
    private GetProfileDetailsResult myProfile = new GetProfileDetailsResult();

    /// <summary>
    /// Runs once, from the first SetMyProfileDetails call. The initted flag guards it because
    /// Dictionary.Add throws on a duplicate key and the error events would otherwise be subscribed
    /// twice. Pools get their parent transforms before anything builds entries, and the tab map is
    /// filled before SetTabScreen looks screens up.
    /// </summary>
    private void Init()
    {
        FriendsListInit();
        FavoritesInit();
        GiftingInit();
        HatchiErrorUtils.OnErrorShown += OnErrorShown;
        HatchiErrorUtils.OnErrorDismissed += OnErrorDismissed;
        tabScreens.Add(RightPanelScreens.Wall, wallScreen);
        tabScreens.Add(RightPanelScreens.FriendsList, friendsListScreen);
        tabScreens.Add(RightPanelScreens.Inbox, inboxScreen);
        SetTabScreen(RightPanelScreens.Wall, true);

        SetFavoritesScreen(FavoritePanels.None);
        initted = true;
    }

    private void OnEnable()
    {
        // Each time the panel opens, it shows the friend code and returns to the wall tab.
        myCodeLabel.SetTextDirectly(PlayerDataManager.HatchPlayerData.miscData.friendCode);
        SetTabScreen(RightPanelScreens.Wall, true);
        OnEnableProfile();
        Set3DCharacterActive(true);
        // This is reset after the tab call. If the previous refresh is over 20 seconds old, the
        // wall switch on enable still fetches; switches within the next 20 seconds do not.
        timeOfLastRefresh = Time.time;
    }

    /// <summary>
    /// Entry point for the player's own profile: it triggers Init on first use, caches the result
    /// for later re-application and draws it into the Mine layout.
    /// </summary>
    public void SetMyProfileDetails(GetProfileDetailsResult _result)
    {
        if (!initted)
        {
            Init();
        }

        myProfile = _result;
        ApplyProfileDetails(ProfileView.Mine, _result);
    }

    public void SetTabScreen(int _screen)
    {
        // The int comes straight from a UI event; for example, 2 selects Inbox.
        RightPanelScreens screen = (RightPanelScreens)_screen;
        SetTabScreen(screen);
    }

    private float timeOfLastRefresh = 0;

    /// <summary>
    /// Refetches the player's own profile at most once per 20 seconds of game time before
    /// switching. For example, with the last refresh at 100 s, a press at 125 s (25 &gt; 20) shows
    /// the blocker and switches only in the success callback. A press at 110 s switches at once.
    /// </summary>
    public void SetTabScreen(RightPanelScreens _screen, bool _immediate = false)
    {
        if (Time.time - timeOfLastRefresh > 20f)
        {
            UIMaster.SpinningBlocker.Show();

            GameMaster.PlayFabManager.GetProfileDetails(GameMaster.PlayFabManager.LoginDetails.playFabId,
                (_r) =>
                {
                    RefreshProfileSuccess(_r);
                    SetTab(_screen, _immediate);
                },
                RefreshProfileFailed);
        }
        else
        {
            SetTab(_screen, _immediate);
        }
    }

    /// <summary>
    /// The tab button is selected right away. The screen swap happens now when immediate; otherwise
    /// it waits until ApplyPendingTabScreen is called after the animator trigger.
    /// </summary>
    private void SetTab(RightPanelScreens _screen, bool _immediate = false)
    {
        pendingTab = _screen;
        tabs.SelectTab((int)_screen);
        if (_immediate)
        {
            ApplyPendingTabScreen();
        }
        else
        {
            anim.SetTrigger(tabTransitionTrigger);
        }
    }

    /// <summary>
    /// Hides the screen shown so far, then promotes pendingTab and shows its screen; with no change
    /// pending, it simply re-shows the same screen.
    /// </summary>
    public void ApplyPendingTabScreen()
    {
        if (CurrentTabScreen)
        {
            CurrentTabScreen.SetActive(false);
        }

        currentTab = pendingTab;
        CurrentTabScreen.SetActive(true);
    }

    public void Set3DCharacterActive(bool _active)
    {
        // Both previews are toggled together, whichever profile layout is visible.
        GetProfileHeirarchy(ProfileView.Mine).favoriteHatchiPreview.gameObject.SetActive(_active);
        GetProfileHeirarchy(ProfileView.Friends).favoriteHatchiPreview.gameObject.SetActive(_active);
    }

    public void QuitPressed()
    {
        // From a friend's profile, quitting returns to the player's own cached profile instead of
        // leaving the screen.
        if (profileView == ProfileView.Friends)
        {
            SetProfileView(ProfileView.Mine, myProfile);
        }
        else
        {
            PanelManager.Instance.NavigateBack();
        }
    }

    /// <summary>
    /// Stores the fresh profile in the shared player data and restarts the 20-second window;
    /// myProfile itself is not replaced here.
    /// </summary>
    private void RefreshProfileSuccess(GetProfileDetailsResult _result)
    {
        PlayerDataManager.HatchPlayerData.profileData = _result;
        timeOfLastRefresh = Time.time;
        UIMaster.SpinningBlocker.Hide();
    }

    /// <summary>
    /// Only the success path calls SetTab, so after a failed fetch the tab stays as it was.
    /// </summary>
    private void RefreshProfileFailed(HatchiPlayFabError _error)
    {
        HatchiErrorUtils.DisplayGenericCategorizedError(_error, null);
        UIMaster.SpinningBlocker.Hide();
    }

    private void OnErrorShown()
    {
        // Hides the 3D previews while an error is on screen.
        Set3DCharacterActive(false);
    }

    private void OnErrorDismissed()
    {
        // The previews come back only when none of the friend code, code scanning or rewards
        // panels is open, so they stay hidden while any of those is up.
        if (!PanelManager.Instance.IsScreenEnabled(PanelID.FriendCode) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.CodeScanning) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.Rewards))
        {
            Set3DCharacterActive(true);
        }
    }
    #endregion //Right Panel: Main

    
    #region Favorites

    /// <summary>
    /// None closes the side panel and shows the tab container again; the values are the ints taken
    /// by the int overload of SetFavoritesScreen.
    /// </summary>
    public enum FavoritePanels
    {
        None = 0,
        Theme = 1,
        Hatchimal = 2,
        Sticker = 3,
    }

    public enum FavoriteTypes
    {
        Theme = 0,
        Hatchimal = 1,
    }

    /// <summary>
    /// Multiplying a millisecond count by this and flooring gives a whole-day index. For example,
    /// 90,000,000 ms gives about 1.04, floored to day 1.
    /// </summary>
    private const double MillisecondsToDaysFrac = 1.1574074074074074e-08;

    [Header("Favorites - Screens")]
    [SerializeField] private GameObject themeSelectScreen = null;
    [SerializeField] private GameObject hatchimalSelectScreen = null;
    [SerializeField] private GameObject stickerSelectScreen = null;

    [Header("Favorites - Theme")]
    [SerializeField] private UI_ThemeSelectEntry themeSelectPrefab = null;
    [SerializeField] private Transform themeSelectRoot = null;

    [Header("Favorites - Hatchimal")]
    [SerializeField] private UI_HatchimalSelectEntry hatchimalSelectPrefab = null;
    [SerializeField] private Transform hatchimalSelectRoot = null;

    [Header("Favorites - Stickers")]
    [SerializeField] private UI_StickerSelectEntry stickerSelectPrefab = null;
    [SerializeField] private Transform stickerSelectRoot = null;

    [SerializeField] private SuperButton sendStickerButton = null;

    private InventoryFilter hatchimalFilter = new InventoryFilter();
    private Dictionary<FavoritePanels, GameObject> favoriteScreens = new Dictionary<FavoritePanels, GameObject>();

    private ObjectPool<UI_ThemeSelectEntry> themeSelectPool = new ObjectPool<UI_ThemeSelectEntry>();
    private ObjectPool<UI_HatchimalSelectEntry> hatchimalSelectPool = new ObjectPool<UI_HatchimalSelectEntry>();
    private ObjectPool<UI_StickerSelectEntry> stickerSelectPool = new ObjectPool<UI_StickerSelectEntry>();

    /// <summary>
    /// Pending values are previews not yet committed. A null pendingTheme or pendingHatchimal means
    /// no preview, and the public getters below then fall back to the committed favorites.
    /// </summary>
    private ThemeTypes? pendingTheme;
    private StickerTypes pendingSticker;
    private FavoriteHatchimalData pendingHatchimal;
    
    private ThemeTypes favoriteTheme;
    private FavoriteHatchimalData favoriteHatchimal;

    /// <summary>
    /// A preview takes priority over the committed value, so selection highlights follow what the
    /// player is trying out.
    /// </summary>
    public ThemeTypes FavoriteTheme { get { return pendingTheme ?? favoriteTheme; } }
    public FavoriteHatchimalData FavoriteHatchimal { get { return pendingHatchimal ?? favoriteHatchimal; } }

    private FavoritePanels currentFavorite;
    /// <summary>
    /// Null for None, which has no entry in favoriteScreens.
    /// </summary>
    private GameObject CurrentFavoritesScreen { get { return favoriteScreens.ContainsKey(currentFavorite) ? favoriteScreens[currentFavorite] : null; } }

    /// <summary>
    /// Limits the Hatchimal list to character items and parents each pool under its list root; None
    /// gets no screen entry.
    /// </summary>
    private void FavoritesInit()
    {
        hatchimalFilter.SetItemTypeFilter(ItemTypes.Character);
        themeSelectPool.SetAttachAndPoolTransform(themeSelectRoot);
        hatchimalSelectPool.SetAttachAndPoolTransform(hatchimalSelectRoot);
        stickerSelectPool.SetAttachAndPoolTransform(stickerSelectRoot);

        favoriteScreens.Add(FavoritePanels.Theme, themeSelectScreen);
        favoriteScreens.Add(FavoritePanels.Hatchimal, hatchimalSelectScreen);
        favoriteScreens.Add(FavoritePanels.Sticker, stickerSelectScreen);
    }

    public void SetFavoritesScreen(int _type)
    {
        SetFavoritesScreen((FavoritePanels)_type);
    }

    /// <summary>
    /// Hides the open favorites screen and shows the new one. The tab row stays visible only when
    /// no favorites panel is open. The chosen panel's list is rebuilt each time, and None rebuilds
    /// nothing.
    /// </summary>
    public void SetFavoritesScreen(FavoritePanels _type)
    {
        if (CurrentFavoritesScreen)
        {
            CurrentFavoritesScreen.SetActive(false);
        }

        currentFavorite = _type;

        if (CurrentFavoritesScreen)
        {
            CurrentFavoritesScreen.SetActive(true);
        }

        tabContainer.SetActive(_type == FavoritePanels.None);

        RefreshFavoriteButtons(_type);
    }

    public void SetPendingSticker(StickerTypes _sticker)
    {
        // Highlights only the entry for the chosen sticker; the choice is sent later by
        // AddStickerToWall.
        pendingSticker = _sticker;
        for (int i = 0; i < stickerSelectPool.activeItems.Count; i++)
        {
            UI_StickerSelectEntry entry = stickerSelectPool.activeItems[i];
            entry.SetSelected(entry.sticker == pendingSticker);
        }
    }

    public void AddStickerToWall()
    {
        // The sticker goes to the player in pendingProfileDetails, the profile being shown or
        // switched to.
        GameMaster.PlayFabManager.AddStickerToWall(pendingSticker, pendingProfileDetails.profile.PlayerId, AddStickerSuccess, AddStickerFailed);
    }

    /// <summary>
    /// Acts only when the server reports an added sticker. The receipt goes into sentStickers,
    /// which CanSendPlayerSticker reads. Re-applying the pending profile redraws the wall and, in a
    /// friend's view, disables the send button for the rest of the server day.
    /// </summary>
    private void AddStickerSuccess(AddStickerToWallResult _result)
    {
        if (_result.stickerAdded != null)
        {
            GoalSystem.ProgressGoals(Goal.GoalTypes.SendSticker, 1);
            GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.HatchiPals, 1);
            GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Sticker_Sending);
            myProfile.playerData.sentStickers.Add(_result.receipt);

            pendingProfileDetails.playerData.wall.Add(_result.stickerAdded);
            ApplyProfileDetails();
        }
    }

    private void AddStickerFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayGenericCategorizedError(_error, null);
    }

    private void RefreshFavoriteButtons(FavoritePanels _type)
    {
        // Recycling first means repeated opens replace the entries instead of adding more.
        ClearFavoriteButtons(_type);
        switch (_type)
        {
            case FavoritePanels.Hatchimal:

                List<InventoryItem> allHatchimals = GameMaster.InventoryManager.FilterItems(hatchimalFilter);
                // Entries are matched by comparing each ItemId with the favorite's hatchimalId, so
                // more than one entry can be highlighted if several share that id.
                string favoriteId = FavoriteHatchimal != null ? FavoriteHatchimal.hatchimalId : null;

                for (int i = 0; i < allHatchimals.Count; i++)
                {
                    UI_HatchimalSelectEntry entry = hatchimalSelectPool.RetrieveOrCreate(hatchimalSelectPrefab, true, false);
                    entry.Init(this, allHatchimals[i]);
                    entry.SetSelected(favoriteId == allHatchimals[i].ItemId);
                    entry.transform.ResetTransform();
                }

                break;

            case FavoritePanels.Theme:
                // Halving from 64 visits the single-bit values 64, 32, 16, 8, 4 and 2, giving six
                // theme entries in that order; the loop stops before 1.
                for (int i = 64; i > 1; i >>= 1)
                {
                    ThemeTypes theme = (ThemeTypes)(i);
                    UI_ThemeSelectEntry entry = themeSelectPool.RetrieveOrCreate(themeSelectPrefab, true, false);
                    entry.Init(this, theme);
                    entry.SetSelected(theme == FavoriteTheme);
                    entry.transform.ResetTransform();
                }
                break;
            case FavoritePanels.Sticker:
                // Casts 1 through 4, giving four sticker entries.
                for (int i = 1; i < 5; i++)
                {
                    UI_StickerSelectEntry entry = stickerSelectPool.RetrieveOrCreate(stickerSelectPrefab, true, false);
                    entry.Init(this, (StickerTypes)i);
                    entry.transform.ResetTransform();
                }
                // The first active entry becomes the default choice, so a sticker is selected as
                // soon as the panel opens.
                SetPendingSticker(stickerSelectPool.activeItems[0].sticker);
                break;
        }
    }

    private void ClearFavoriteButtons(FavoritePanels _type)
    {
        // None has no pool, so nothing is cleared for it.
        switch (_type)
        {
            case FavoritePanels.Hatchimal:
                hatchimalSelectPool.RecycleAllActive();
                break;
            case FavoritePanels.Theme:
                themeSelectPool.RecycleAllActive();
                break;
            case FavoritePanels.Sticker:
                stickerSelectPool.RecycleAllActive();
                break;
        }
    }

    public void SetFavoriteTheme(ThemeTypes _theme)
    {
        // Only previews the theme; nothing is saved until ApplyFavoriteTheme.
        pendingTheme = _theme;
        SetThemePreview(_theme);
    }

    public FavoriteHatchimalData SetFavoriteHatchimal(FavoriteHatchimalData _data)
    {
        // A null value clears the preview to the no-favorite text; the stored value is returned to
        // the caller.
        pendingHatchimal = _data;
        SetHatchimalPreview(_data);
        return pendingHatchimal;
    }

    public void ApplyFavoriteTheme()
    {
        ApplyFavorite(FavoriteTypes.Theme);
    }

    public void ApplyFavoriteHatchimal()
    {
        ApplyFavorite(FavoriteTypes.Hatchimal);
    }

    public void RevertFavoriteTheme()
    {
        RevertFavorite(FavoriteTypes.Theme);
    }

    public void RevertFavoriteHatchimal()
    {
        RevertFavorite(FavoriteTypes.Hatchimal);
    }

    /// <summary>
    /// Commits the pending value locally first, then asks the server to save it, so a pending value
    /// must already be set through SetFavoriteTheme or SetFavoriteHatchimal. The success callbacks
    /// copy the committed value into myProfile and the shared profile data. A failure leaves the
    /// local commit in place and only shows the error.
    /// </summary>
    public void ApplyFavorite(FavoriteTypes _type)
    {
        switch (_type)
        {
            case FavoriteTypes.Hatchimal:
                favoriteHatchimal = pendingHatchimal;
                GameMaster.PlayFabManager.SetFavoriteHatchimal(favoriteHatchimal.hatchimalInstanceId, OnFavoriteHatchimalApplied, OnApplyFavoriteFailed);
                break;
            case FavoriteTypes.Theme:
                favoriteTheme = pendingTheme.Value;
                GameMaster.PlayFabManager.SetFavoriteTheme(pendingTheme.Value, OnFavoriteThemeApplied, OnApplyFavoriteFailed);
                break;
        }
    }

    private void OnApplyFavoriteFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayGenericCategorizedError(_error, null);
    }

    private void OnFavoriteThemeApplied(SetFavoriteThemeResult _result)
    {
        // Keeps myProfile and the shared player data in step with the saved theme.
        myProfile.playerData.favoriteTheme = favoriteTheme;
        PlayerDataManager.HatchPlayerData.profileData.playerData = myProfile.playerData;
    }

    private void OnFavoriteHatchimalApplied(SetFavoriteHatchimalResult _result)
    {
        myProfile.playerData.favoriteHatchimalData = favoriteHatchimal;
        PlayerDataManager.HatchPlayerData.profileData.playerData = myProfile.playerData;
    }

    /// <summary>
    /// Drops the preview so the getters return the committed value again, then redraws the preview
    /// from that value.
    /// </summary>
    public void RevertFavorite(FavoriteTypes _type)
    {
        switch (_type)
        {
            case FavoriteTypes.Hatchimal:
                pendingHatchimal = null;
                SetHatchimalPreview(favoriteHatchimal);
                break;
            case FavoriteTypes.Theme:
                pendingTheme = null;
                SetThemePreview(favoriteTheme);
                break;
        }
    }

    /// <summary>
    /// Allows one sticker per receiver per server day: any receipt to this player created on the
    /// current day index or later blocks sending. For example, a receipt at 1,000 ms and a server
    /// time of 80,000,000 ms both floor to day 0, so this returns false. At 90,000,000 ms the
    /// server is on day 1, so it returns true. No matching receipt returns true.
    /// </summary>
    private bool CanSendPlayerSticker(string _playerId)
    {
        List<StickerReceipt> giftReceipts = myProfile.playerData.sentStickers;
        for (int i = 0; i < giftReceipts.Count; i++)
        {
            if (giftReceipts[i].reciever == _playerId)
            {
                float nexTimestepInDays = Mathf.FloorToInt((float)(giftReceipts[i].timeCreated * MillisecondsToDaysFrac));
                float serverTimeInDays = Mathf.FloorToInt((float)(PlayFabManager.ServerNowMiliseconds * MillisecondsToDaysFrac));
                if (nexTimestepInDays >= serverTimeInDays)
                {
                    return false;
                }
            }
        }
        return true;
    }

    #endregion // Favorites

    #region Friends List

    [Header("Friends List")]
    [SerializeField] private UI_ProfileFriendListItem friendListItemPrefab = null;
    [SerializeField] private Transform friendListParent = null;
    [SerializeField] private GameObject addFriendButton = null;
    [SerializeField] private GameObject noFriendHierarchy = null;

    /// <summary>
    /// A single pool holds the confirmed and pending friend entries together.
    /// </summary>
    private ObjectPool<UI_ProfileFriendListItem> friendsListPool = new ObjectPool<UI_ProfileFriendListItem>();

    /// <summary>
    /// Holds the last friends result, passed in through ApplyProfileDetails for the player's own
    /// view.
    /// </summary>
    public PlayFabFriendsListResult FriendsList { get; private set; }

    private void FriendsListInit()
    {
        friendsListPool.SetAttachAndPoolTransform(friendListParent);
    }

    public void AddFriendPressed()
    {
        // The code scanning screen is initialised before the switch away from the Profile panel.
        UIMaster.CodeScanning.Init(true);
        PanelManager.Instance.SwitchToScreen(PanelID.Profile, PanelID.CodeScanning);
    }

    /// <summary>
    /// Rebuilds the whole list each time: confirmed friends first, then pending ones. The
    /// empty-state object shows only when both lists are empty. Each entry's gift state comes from
    /// myProfile's sent gifts at build time.
    /// </summary>
    private void SetFriendsList(PlayFabFriendsListResult _result)
    {
        UIMaster.SpinningBlocker.Hide();

        FriendsList = _result;

        friendsListPool.RecycleAllActive();
        noFriendHierarchy.SetActive(_result.friends.Count <= 0 && !(_result.pending.Count > 0));

        for (int i = 0; i < _result.friends.Count; i++)
        {
            AddFriendEntry(_result.friends[i]);
        }
        for (int i = 0; i < _result.pending.Count; i++)
        {
            AddFriendEntry(_result.pending[i]);
        }
    }

    private void GetFriendsFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayGenericCategorizedError(_error, null);
    }

    /// <summary>
    /// The two overloads take the PlayFab FriendInfo and the manager's own friend detail type, and
    /// both build the same kind of pooled entry.
    /// </summary>
    private UI_ProfileFriendListItem AddFriendEntry(FriendInfo _info)
    {
        bool canGift = CanSendPlayerGift(_info.FriendPlayFabId);
        UI_ProfileFriendListItem item = friendsListPool.RetrieveOrCreate(friendListItemPrefab, true, false);
        item.Init(this, _info, canGift);
        item.transform.ResetTransform();
        return item;
    }

    private UI_ProfileFriendListItem AddFriendEntry(PlayFabManager.PlayFabFriendDetails _info)
    {
        bool canGift = CanSendPlayerGift(_info.playFabId);
        UI_ProfileFriendListItem item = friendsListPool.RetrieveOrCreate(friendListItemPrefab, true, false);
        item.Init(this, _info, canGift);
        item.transform.ResetTransform();
        return item;
    }

    #endregion //Friends List

    #region Gifting
    [Header("Gifting - Heirarchy")]
    [SerializeField] private Transform giftRoot = null;
    [SerializeField] private UI_MessageEntry messageEntryPrefab = null;
    [SerializeField] private UILocLabelBase messageCountLabel = null;
    [SerializeField] private GameObject noGiftsHierarchy = null;

    private ObjectPool<UI_MessageEntry> messagePool = new ObjectPool<UI_MessageEntry>();

    /// <summary>
    /// SetGiftList stores an empty list in place of a null result.
    /// </summary>
    public List<GiftResult> Gifts { get; private set; }

    private void GiftingInit()
    {
        messagePool.SetAttachAndPoolTransform(giftRoot);
    }

    public void SendGift(string _toPlayer)
    {
        // The blocker stays up until one of the two callbacks hides it.
        UIMaster.SpinningBlocker.Show();
        GameMaster.PlayFabManager.SendGift(_toPlayer,
            SendGiftSuccess,
            SendGiftFailed);
    }

    /// <summary>
    /// The receipt goes into sentGifts. Re-applying the player's own profile then rebuilds the
    /// friends list, so CanSendPlayerGift re-evaluates that friend.
    /// </summary>
    private void SendGiftSuccess(SendGiftResult _result)
    {
        UIMaster.SpinningBlocker.Hide();
        myProfile.playerData.sentGifts.Add(_result.receipt);
        ApplyProfileDetails(ProfileView.Mine, myProfile);
        GoalSystem.ProgressGoals(Goal.GoalTypes.SendGift, 1);
        GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.HatchiPals, 1);
        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Gift_Sending);

    }

    private void SendGiftFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayGenericCategorizedError(_error, null);
    }

    /// <summary>
    /// Treats a null list as empty and rebuilds the inbox from scratch. The count label gets the
    /// number as its substitute string, for example "0" when empty.
    /// </summary>
    public void SetGiftList(List<GiftResult> _result)
    {
        UIMaster.SpinningBlocker.Hide();
        if (_result != null)
        {
            Gifts = _result;
        }
        else
        {
            Gifts = new List<GiftResult>();
        }

        messagePool.RecycleAllActive();

        noGiftsHierarchy.SetActive(Gifts.Count <= 0);

        if (Gifts.Count > 0)
        {
            for (int i = 0; i < Gifts.Count; i++)
            {
                UI_MessageEntry entry = messagePool.RetrieveOrCreate(messageEntryPrefab, true, false);
                entry.Init(this, Gifts[i]);
                entry.transform.ResetTransform();
            }
        }

        messageCountLabel.SetSubstituteStrings(new string[] { Gifts.Count.ToString() });
    }

    public void RefreshGiftsFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayGenericCategorizedError(_error, null);
    }

    public void OpenGift(int _giftId)
    {
        // The message id is passed to the server; success removes the matching gift locally.
        UIMaster.SpinningBlocker.Show();
        GameMaster.PlayFabManager.OpenGift(_giftId, OnOpenGiftSuccess, OnOpenGiftFailed);
    }

    /// <summary>
    /// Queues and shows the rewards, credits them to the account, and hides the 3D previews until
    /// OnGiftOpenFinished, the finish callback given to ShowAllRewards. The opened gift is removed
    /// from myProfile, and the profile is re-applied so the inbox drops it.
    /// </summary>
    private void OnOpenGiftSuccess(OpenGiftResult _result)
    {
        UIMaster.SpinningBlocker.Hide();
        RewardManager.QueueReward(_result.rewards);
        RewardManager.ShowAllRewards(RewardReason.PlayerGift, ChestTypes.None, OnGiftOpenFinished);
        _result.rewards.AddItemsToAccount();
        Set3DCharacterActive(false);
        myProfile.RemoveGift(_result.msgId);
        ApplyProfileDetails(ProfileView.Mine, myProfile);

        GoalSystem.ProgressGoals(Goal.GoalTypes.ReceiveGift, 1);
        GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.Gifted, 1);
        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Gift_Recciving);

    }
    private void OnGiftOpenFinished()
    {
        Set3DCharacterActive(true);
    }

    private void OnOpenGiftFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayGenericCategorizedError(_error, null);
    }

    /// <summary>
    /// Applies the same daily rule as CanSendPlayerSticker to sentGifts: one gift per receiver per
    /// server day index.
    /// </summary>
    private bool CanSendPlayerGift(string _playerId)
    {
        List<MessageReceipt> giftReceipts = myProfile.playerData.sentGifts;
        for (int i = 0; i < giftReceipts.Count; i++)
        {
            if (giftReceipts[i].reciever == _playerId)
            {
                float nexTimestepInDays = Mathf.FloorToInt((float)(giftReceipts[i].timeCreated * MillisecondsToDaysFrac));
                float serverTimeInDays = Mathf.FloorToInt((float)(PlayFabManager.ServerNowMiliseconds * MillisecondsToDaysFrac));
                if (nexTimestepInDays >= serverTimeInDays)
                {
                    return false;
                }
            }
        }
        return true;
    }

    #endregion // Gifting

    #region Profiles

    public enum ProfileView
    {
        Mine = 0,
        Friends = 1,
    }

    /// <summary>
    /// Serialized set of references for one profile layout; there are two instances, one for the
    /// player's own profile and one for a friend's.
    /// </summary>
    [System.Serializable]
    public class ProfileHeirarchy
    {
        public GameObject profileScreen;
        public GameObject vipRoot;
        public Image themeBackground;
        public Transform wallRoot;
        public UI_3DPreview favoriteHatchiPreview;
        public UILocLabelBase levelLabel;
        public UILocLabelBase displayNameLabel;
        public UILocLabelBase hatchimalNameLabel;
    }

    [Header("Profile - Prefabs")]
    [SerializeField] private UI_StickerEntry stickerPrefab = null;

    [Header("Profile - Animation")]
    [SerializeField] private string friendProfileOn = null;
    [SerializeField] private string friendProfileOff = null;

    [Header("Profile - Heirarchy")]
    [SerializeField] private ProfileHeirarchy myHeirarchy = null;
    [SerializeField] private ProfileHeirarchy friendHeirarchy = null;
    [SerializeField] private GameObject noWallHeirarchy = null;

    private ProfileView profileView;
    /// <summary>
    /// profileView is the layout shown now. pendingProfileView and pendingProfileDetails hold the
    /// requested one until ApplyProfileView, and previews, wall and favorites draw into the pending
    /// layout.
    /// </summary>
    private ProfileView pendingProfileView;
    private GetProfileDetailsResult pendingProfileDetails;
    private Dictionary<ProfileView, GameObject> profileScreens = new Dictionary<ProfileView, GameObject>();
    /// <summary>
    /// A single sticker pool serves both layouts; SetWallInfo re-parents it to whichever layout is
    /// active.
    /// </summary>
    private ObjectPool<UI_StickerEntry> wall = new ObjectPool<UI_StickerEntry>();

    private GameObject ProfileViewScreen { get { return profileScreens.ContainsKey(profileView) ? profileScreens[profileView] : null; } }

    private void OnEnableProfile()
    {
        SetFavoritesScreen(FavoritePanels.None);
    }

    public void SetThemePreview(ThemeTypes _type)
    {
        // NA is redirected: SetFavoriteTheme(Forest) stores Forest as the pending theme and calls
        // back here with Forest. Otherwise, the wallpaper goes on the pending layout and the
        // matching theme entry is highlighted.
        if (_type == ThemeTypes.NA)
        {
            SetFavoriteTheme(ThemeTypes.Forest);
            return;
        }

        ProfileHeirarchy heirarchy = GetActiveProfileHeirarchy();
        heirarchy.themeBackground.sprite = DataLoader.GlobalResources.GetThemeWallpaper(_type);

        List<UI_ThemeSelectEntry> entries = themeSelectPool.activeItems;
        for (int i = 0; i < entries.Count; i++)
        {
            entries[i].SetSelected(entries[i].Theme == _type);
        }
    }

    public void SetHatchimalPreview(FavoriteHatchimalData _data)
    {
        // A null favorite clears the model and label. Entries are matched by instance id, so only
        // that exact owned Hatchimal is highlighted.
        ItemData data = _data != null ? GameMaster.InventoryManager.GetItemDefaults(_data.hatchimalId) : null;

        ProfileHeirarchy heirarchy = GetActiveProfileHeirarchy();
        heirarchy.favoriteHatchiPreview.SetItemPreview(data);
        heirarchy.favoriteHatchiPreview.SetClothing(_data != null ? _data.clothing : null);
        heirarchy.hatchimalNameLabel.SetNewLocID(data != null ? data.DisplayName : LocIDs.Social_NoFavHatchimalText);

        List<UI_HatchimalSelectEntry> entries = hatchimalSelectPool.activeItems;
        for (int i = 0; i < entries.Count; i++)
        {
            entries[i].SetSelected(_data != null && entries[i].Hatchimal.InstanceId == _data.hatchimalInstanceId);
        }
    }

    public void SetWallInfo(List<PlayerWallInfo> _wall)
    {
        // Re-parenting comes first because both layouts share this pool. A null wall leaves the
        // pool empty and returns before noWallHeirarchy is touched, so that object keeps its
        // previous state; an empty list shows it.
        wall.SetAttachAndPoolTransform(GetActiveProfileHeirarchy().wallRoot);
        wall.RecycleAllActive();

        if (_wall == null)
        {
            return;
        }

        noWallHeirarchy.SetActive(_wall.Count <= 0);

        for (int i = 0; i < _wall.Count; i++)
        {
            UI_StickerEntry entry = wall.RetrieveOrCreate(stickerPrefab, true, false);
            entry.Init(this, _wall[i]);
            entry.transform.ResetTransform();
        }
    }

    public void ApplyProfileDetails()
    {
        // Re-applies whichever profile and view SetProfileView last stored.
        ApplyProfileDetails(pendingProfileView, pendingProfileDetails);
    }

    /// <summary>
    /// Fills one layout from a profile result. The level label shows the "PlayerLevel" statistic
    /// plus one: a value of 4 shows "5", and a missing statistic shows "1". Favorites go through
    /// the preview setters and are then committed, so pending and committed values match
    /// afterwards.
    /// </summary>
    public void ApplyProfileDetails(ProfileView _view, GetProfileDetailsResult _data)
    {
        ProfileHeirarchy target = GetProfileHeirarchy(_view);

        target.displayNameLabel.SetTextDirectly(_data.profile.DisplayName);
        int level = 0;
        if (!PlayFabManager.GetStatistic(_data.profile.Statistics, "PlayerLevel", out level))
        {
            level = 0;
        }
        target.levelLabel.SetTextDirectly((level + 1).ToString());

        if (_data.playerData != null && _data.playerData.favoriteHatchimalData != null)
        {
            SetFavoriteHatchimal(_data.playerData.favoriteHatchimalData);
            favoriteHatchimal = _data.playerData.favoriteHatchimalData;
        }
        else
        {
            SetFavoriteHatchimal(null);
        }

        if (_data.playerData != null)
        {
            // The preview runs before the commit, so a stored NA ends up as a pending Forest while
            // favoriteTheme keeps NA.
            SetFavoriteTheme(_data.playerData.favoriteTheme);
            favoriteTheme = _data.playerData.favoriteTheme;
        }
        else
        {
            favoriteTheme = ThemeTypes.Forest;
            SetFavoriteTheme(favoriteTheme);
        }


        SetWallInfo(_data.playerData != null ? _data.playerData.wall : null);

        // The own view rebuilds the inbox and friends list and shows the add-friend button. A
        // friend's view enables sticker sending only within the daily limit and shows that button
        // only when the player is friends with them.
        if (_view == ProfileView.Mine)
        {
            SetGiftList(_data.playerData.gifts);
            SetFriendsList(_data.friends);
            addFriendButton.SetActive(true);
        }
        else
        {
            bool canStick = CanSendPlayerSticker(_data.profile.PlayerId);
            sendStickerButton.interactable = canStick;
            addFriendButton.SetActive(false);

            bool isFriend = PlayerDataManager.IsFriendsWith(_data.profile.PlayerId);

            sendStickerButton.gameObject.SetActive(isFriend);

        }
    }

    public void ViewProfile(string _playFabId)
    {
        // The player's own ID uses the cached profile, so no fetch is made.
        if (_playFabId == GameMaster.PlayFabManager.LoginDetails.playFabId)
        {
            SetProfileView(ProfileView.Mine, myProfile);
        }
        else
        {
            UIMaster.SpinningBlocker.Show();
            // Other players are fetched, then shown in the friend layout on success.
            GameMaster.PlayFabManager.GetProfileDetails(_playFabId, ViewProfileSuccess, ViewProfileError);
        }
    }

    private void ViewProfileSuccess(GetProfileDetailsResult _result)
    {
        UIMaster.SpinningBlocker.Hide();
        SetProfileView(ProfileView.Friends, _result);
    }

    private void ViewProfileError(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayError(_error);
    }


    /// <summary>
    /// Hides the current screen, promotes the pending view and redraws it from the pending details,
    /// then shows only the active layout's profile screen.
    /// </summary>
    public void ApplyProfileView()
    {
        if (ProfileViewScreen)
        {
            ProfileViewScreen.SetActive(false);
        }

        profileView = pendingProfileView;

        ApplyProfileDetails();

        GetInactiveProfileHeirarchy().profileScreen.SetActive(false);
        GetActiveProfileHeirarchy().profileScreen.SetActive(true);


        if (ProfileViewScreen)
        {
            ProfileViewScreen.SetActive(true);
        }
    }

    public void UpdateProfileInfo(ProfileView _views, GetProfileDetailsResult _details)
    {
    }


    /// <summary>
    /// Stores the request and applies it at once when immediate or when the view is unchanged (a
    /// plain refresh). Otherwise, it only fires the matching animator trigger, and ApplyProfileView
    /// has to run later to make the switch.
    /// </summary>
    public void SetProfileView(ProfileView _profileView, GetProfileDetailsResult _details, bool _immediate = false)
    {
        pendingProfileDetails = _details;
        pendingProfileView = _profileView;

        if (_immediate || pendingProfileView == profileView)
        {
            ApplyProfileView();
        }
        else
        {
            switch (_profileView)
            {
                case ProfileView.Friends:
                    anim.SetTrigger(friendProfileOn);
                    break;

                case ProfileView.Mine:
                    anim.SetTrigger(friendProfileOff);
                    break;
            }
        }
    }

    /// <summary>
    /// Returns null only for values outside the enum.
    /// </summary>
    private ProfileHeirarchy GetProfileHeirarchy(ProfileView _view)
    {
        switch (_view)
        {
            case ProfileView.Friends: return friendHeirarchy;
            case ProfileView.Mine: return myHeirarchy;
        }
        return null;
    }

    private ProfileHeirarchy GetActiveProfileHeirarchy()
    {
        // Reads the pending view rather than the shown one, so drawing during a transition targets
        // the layout being switched to.
        switch (pendingProfileView)
        {
            case ProfileView.Friends: return friendHeirarchy;
            case ProfileView.Mine: return myHeirarchy;
        }
        return null;
    }

    private ProfileHeirarchy GetInactiveProfileHeirarchy()
    {
        // The opposite of GetActiveProfileHeirarchy; ApplyProfileView uses it to hide the other
        // layout.
        switch (pendingProfileView)
        {
            case ProfileView.Friends: return myHeirarchy;
            case ProfileView.Mine: return friendHeirarchy;
        }
        return null;
    }
    #endregion//Profiles
}
