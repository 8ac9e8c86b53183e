/*
 * Drives the social and code-redemption flows end to end against a simulated game host and server.
 * Each Fact builds a world through Boot, presses UI methods or buttons, and advances simulated
 * time with EngineHost.Run. It then compares client state (panels, labels, PlayerDataManager data)
 * with the server player's records. VipWorld and OpenProfile are the shared setups. SocialScene
 * helpers create other server players, call server handlers on their behalf and type codes into
 * the scanning screen. Most tests end by asserting that Debug.ErrorCount is zero, so any error
 * logged along the way fails them.
 */
using System.Collections.Generic;
using PlayFab.Server;
using UnityEngine;
using Xunit;
using Zoo;
using static Scene;

/// <summary>Friends and codes: the profile screen, friend and toy codes, the camera, the debug menu, sharing and rating.</summary>
public class SocialTests : GameTest
{
    /// <summary>A new world that the server made VIP, signed in again so the client reads it.</summary>
    static void VipWorld(System.Action _before = null)
    {
        // The world must exist first, because the server grant below is keyed by its WorldId.
        Boot.NewWorld();
        // The optional callback runs in the first session, before the restart. Anything it asks of
        // the server, such as FavouriteThemeAndPet's free egg, is therefore saved by the time the
        // client signs in again.
        _before?.Invoke();
        // The grant changes only the server's record of the player. The client read its data at
        // sign-in, so without the Quit, Reset and Resume that follow, the social button would
        // still lead to the Become VIP panel, as ProfileWithoutVipOffersVip shows.
        PlayFabServerStandIn.GrantVip(WorldId);
        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Resume();
    }

    /// <summary>The profile screen opened from the main menu, as GoToSocial leaves it.</summary>
    static UI_Social OpenProfile()
    {
        UI_Social social = UIMaster.SocialScreen;
        // GoToSocial starts a panel transition. The half second of run time lets it finish, so
        // callers see Profile already enabled when this returns.
        UIMaster.MainMenu.GoToSocial();
        EngineHost.Run(0.5f);
        return social;
    }

    // ---- my profile (VIP only) ----

    [Fact]
    public void VipOpensMyProfile()
    {
        VipWorld();

        UI_Social social = OpenProfile();

        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Profile));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
        // The code is read from the client's loaded data and compared with the server's Misc
        // record, so a mismatch between them shows up here.
        string code = PlayerDataManager.HatchPlayerData.miscData.friendCode;
        Assert.Equal(Server.Misc.friendCode, code);
        Assert.Equal(code, Text(Get<UILocLabelBase>(social, "myCodeLabel")));
        // No sticker is sent to oneself: the button is in the picker, shown on a friend's profile.
        Assert.False(Get<SuperButton>(social, "sendStickerButton").gameObject.activeInHierarchy);

        // The tab swaps when the transition animation calls ApplyPendingTabScreen.
        social.SetTabScreen((int)UI_Social.RightPanelScreens.Inbox);
        // The run lets the transition reach ApplyPendingTabScreen. Checked before that, the wall
        // screen would still be the active one.
        EngineHost.Run(0.5f);
        Assert.True(Get<GameObject>(social, "inboxScreen").activeSelf);
        Assert.False(Get<GameObject>(social, "wallScreen").activeSelf);
        // The friend-code panel lays the same code out on two lines, breaking it after its fifth
        // character. A ten-character code "ABCDEFGHIJ" would show as "ABCDE", a line break, then
        // "FGHIJ".
        PanelManager.Instance.EnableScreen(PanelID.FriendCode);
        Assert.Equal(code.Insert(5, "\n"), Text(UnityEngine.Object.FindObjectsOfType<UIFriendCode>()[0].GetComponentInChildren<UILocLabelBase>()));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ProfileWithoutVipOffersVip()
    {
        // No VipWorld here, so the player is not VIP and the social button opens the Become VIP
        // offer instead of the profile.
        Boot.NewWorld();

        UIMaster.MainMenu.GoToSocial();
        EngineHost.Run(0.5f);

        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.BecomeVIP));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Profile));
        // The offer is closed through its child named "Close", invoking the SuperButton's onClick
        // just as a tap would. After the run, the offer panel must be gone.
        Find(PanelManager.Instance.panels[(int)PanelID.BecomeVIP], "Close").GetComponent<SuperButton>().onClick.Invoke();
        EngineHost.Run(0.5f);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.BecomeVIP));
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- add a friend by code ----

    [Fact]
    public void AddFriendByCodeSendsARequest()
    {
        VipWorld();
        // OtherPlayer adds a second player on the server named "Pal". Only its friend code and
        // PlayFabId are used here.
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        UI_Social social = OpenProfile();
        UI_CodeScanning scanning = UIMaster.CodeScanning;

        // AddFriendPressed opens the code scanning screen, and EnterCode then types the code into
        // it and submits.
        social.AddFriendPressed();
        SocialScene.EnterCode(scanning, pal.Misc.friendCode);

        // Pal never asked, so the outcome is only a recorded request and the one-way success
        // message, not a friendship.
        Assert.Contains(pal.PlayFabId, Server.FriendRequestsSent);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemFriendSuccessOneWay, PopupMessage());
        // Dismissing the success popup returns to the profile and closes the scanning screen.
        TapPopup();
        EngineHost.Run(0.5f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Profile));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.CodeScanning));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FriendWhoAskedFirstIsLinked()
    {
        VipWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        // Pal looks up this player's friend code through the server handler before the profile
        // opens. The friends list therefore loads with one pending request.
        SocialScene.CallAs(pal, "FindFriendCodeHandler", new Dictionary<string, string> { { "code", Server.Misc.friendCode } });
        UI_Social social = OpenProfile();
        Assert.Single(social.FriendsList.pending);
        // The request's row shows as pending.
        UI_ProfileFriendListItem row = Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_ProfileFriendListItem>());
        Assert.True(Get<GameObject>(row, "pendingHierarchy").activeSelf);
        UI_CodeScanning scanning = UIMaster.CodeScanning;

        // Entering the code of someone who already asked completes the link instead of sending a
        // request back.
        social.AddFriendPressed();
        SocialScene.EnterCode(scanning, pal.Misc.friendCode);

        // Both sides now list each other as friends: this player's Friends, and Pal's record
        // fetched through FindPlayer. The popup reports the two-way success.
        Assert.Contains(pal.PlayFabId, Server.Friends);
        Assert.Contains(Server.PlayFabId, PlayFabServerStandIn.FindPlayer(pal.WorldId).Friends);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemFriendSuccessTwoWay, PopupMessage());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void OwnAndRepeatedFriendCodesAreRefused()
    {
        VipWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        UI_Social social = OpenProfile();
        UI_CodeScanning scanning = UIMaster.CodeScanning;
        social.AddFriendPressed();

        // A player's own friend code is refused as invalid, and no request is recorded.
        SocialScene.EnterCode(scanning, Server.Misc.friendCode);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemInvalid, PopupMessage());
        Assert.Empty(Server.FriendRequestsSent);
        TapPopup();

        // Pal's code is entered twice. The first pass sends the request and its popup is tapped
        // away. The second pass's popup is left showing so its message can be checked.
        for (int i = 0; i < 2; i++)
        {
            social.AddFriendPressed();
            SocialScene.EnterCode(scanning, pal.Misc.friendCode);
            if (i == 0)
                TapPopup();
        }
        // The repeat is refused as a duplicate. Still exactly one request exists, and the scanning
        // screen stays open for another try.
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemDuplicateFriendRequest, PopupMessage());
        Assert.Single(Server.FriendRequestsSent);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.CodeScanning));
    }

    // ---- toy codes and the free first egg ----

    [Fact]
    public void ToyCodeIsRefused()
    {
        Boot.NewWorld();
        UI_CodeScanning scanning = UIMaster.CodeScanning;
        // The inventory size is taken before the scan to prove the refused code adds no item.
        int items = Server.Inventory.Count;

        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.CodeScanning));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen));
        // FTUE_HasAPlushToy takes the toy-code branch of the first-run choice. That choice is
        // saved as hasCodeAtStart in the PlayerPrefs JSON that the server keeps under
        // "PlayerPrefs".
        scanning.FTUE_HasAPlushToy();
        SocialScene.EnterCode(scanning, "abc123xyz");

        Assert.Equal(LocIDs.CodeScanning_CodeRedeemInvalid, PopupMessage());
        // The code is upper-cased before it is sent, and B and Z are stored as 8 and 2. So
        // "abc123xyz" is recorded as "A8C123XY2".
        Assert.Equal("A8C123XY2", GameMaster.PlayFabManager.lastCodeScanned);
        // Nothing is added to redeemedCodes, and the inventory count is unchanged.
        Assert.Empty(PlayerDataManager.HatchPlayerData.redeemedCodes);
        Assert.Equal(items, Server.Inventory.Count);
        Assert.Contains("\"hasCodeAtStart\":true", Server.UserData["PlayerPrefs"]);
        // The spinning blocker shown during the request must be cleared on the failure path too.
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FreeFirstEggHatchesAPet()
    {
        Boot.NewWorld();
        UI_CodeScanning scanning = UIMaster.CodeScanning;
        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);

        // The free-egg dialog is dismissed with a tap.
        scanning.FTUE_HasNoPlushToy();
        // The short run lets the free-egg dialog appear before TapScreen dismisses it. The longer
        // run after the tap lets the egg request complete.
        EngineHost.Run(0.2f);
        TapScreen();
        EngineHost.Run(0.5f);

        // openedFTUEEgg is set on both the server record and the client's miscData.
        Assert.True(Server.Misc.openedFTUEEgg);
        Assert.True(PlayerDataManager.HatchPlayerData.miscData.openedFTUEEgg);
        // The egg yields a Character item on the server. The client inventory must know the same
        // ItemInstanceId for the pet to count as hatched.
        string pet = Server.Inventory.Find(i => i.ItemClass == "Character").ItemInstanceId;
        Assert.NotNull(GameMaster.InventoryManager.Get(pet));
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemSuccess, PopupMessage());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FreeEggIsNotGivenTwice()
    {
        Boot.NewWorld();
        UI_CodeScanning scanning = UIMaster.CodeScanning;
        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);
        // OnFreeEggDialogDismissed is the same entry point the dismissing tap reaches, so the
        // first egg is claimed here.
        scanning.OnFreeEggDialogDismissed();
        EngineHost.Run(0.5f);
        // The number of Character items after one egg, for comparison after the second attempt.
        int pets = Server.Inventory.FindAll(i => i.ItemClass == "Character").Count;
        // The restart makes the client read openedFTUEEgg back from the server.
        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Resume();
        // The egg of the first run waits to hatch; its popup is put aside.
        UIMaster.PopupManager.ForceClosePanel(Popup.PopupIDs.EggReceieved);
        scanning = UIMaster.CodeScanning;

        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);
        // With the egg already opened, the first-run options animation is hidden and the close
        // button is usable.
        Assert.False(Get<Animator>(scanning, "codeOptionsFTUEAnim").gameObject.activeSelf);
        Assert.True(Get<SuperButton>(scanning, "closeButton").interactable);
        // Forcing the dismissal again still asks for an egg. The server refuses with the generic
        // error, the pet count stays the same, and the blocker is cleared.
        scanning.OnFreeEggDialogDismissed();
        EngineHost.Run(0.5f);

        Assert.Equal(LocIDs.ErrorCode_SomethingWentWrong, PopupMessage());
        Assert.Equal(pets, Server.Inventory.FindAll(i => i.ItemClass == "Character").Count);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
    }

    // ---- the camera ----

    /// <summary>Opens the camera on the code scanning screen, holds the text up before it and scans.</summary>
    static WebCamTextureToCloudVision ScanWithCamera(UI_CodeScanning _scanning, string _heldUp)
    {
        // OnScanButtonPressed activates the camTexture object. The assertion shows the camera is
        // live before anything is held up.
        _scanning.OnScanButtonPressed();
        EngineHost.Run(0.5f);
        WebCamTextureToCloudVision camera = Get<WebCamTextureToCloudVision>(_scanning, "camTexture");
        Assert.True(camera.gameObject.activeInHierarchy);
        // HoldUp sets the text the camera will read on the next scan. With null, nothing is in
        // view.
        WebCamTexture.HoldUp(_heldUp);
        // ScanCodeNow reads the frame, and the half second lets the recognition result and any
        // redemption request finish.
        _scanning.ScanCodeNow();
        EngineHost.Run(0.5f);
        return camera;
    }

    [Fact]
    public void AFriendsCodeReadByTheCameraFindsTheFriend()
    {
        VipWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        UI_Social social = OpenProfile();
        UI_CodeScanning scanning = UIMaster.CodeScanning;
        social.AddFriendPressed();

        // The code as it is printed, in two groups.
        WebCamTextureToCloudVision camera = ScanWithCamera(scanning, pal.Misc.friendCode.Insert(5, " "));

        Assert.Equal(pal.Misc.friendCode.Insert(5, " ") + "\n", camera.lastScannedText);
        Assert.Equal(pal.Misc.friendCode, GameMaster.PlayFabManager.lastCodeScanned);
        Assert.Contains(pal.PlayFabId, Server.FriendRequestsSent);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemFriendSuccessOneWay, PopupMessage());
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheCameraFindsNoTextWhenNothingIsHeldUpAndAToyCodeReadByItIsRefused()
    {
        Boot.NewWorld();
        UI_CodeScanning scanning = UIMaster.CodeScanning;
        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);
        scanning.FTUE_HasAPlushToy();

        // With nothing held up, no text is recorded and the label reads "[NO TEXT DETECTED]". The
        // NoText popup shows, and lastCodeScanned stays null, so no code reaches the server.
        WebCamTextureToCloudVision camera = ScanWithCamera(scanning, null);
        Assert.Null(camera.lastScannedText);
        Assert.Equal("[NO TEXT DETECTED]", Get<TMPro.TMP_Text>(camera, "textMesh").text);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemNoText, PopupMessage());
        Assert.Null(GameMaster.PlayFabManager.lastCodeScanned);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        // The popup is dismissed so the second scan's popup can be read on its own.
        TapPopup();

        int items = Server.Inventory.Count;
        // A toy code read by the camera is normalised exactly like the typed one, "A8C123XY2", and
        // is refused the same way without adding items.
        ScanWithCamera(scanning, "abc123xyz");
        Assert.Equal("A8C123XY2", GameMaster.PlayFabManager.lastCodeScanned);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemInvalid, PopupMessage());
        Assert.Equal(items, Server.Inventory.Count);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- a friend's profile, stickers, gifts, favourites, the older profile screen ----

    [Fact]
    public void ViewFriendAndSendSticker()
    {
        VipWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        // BecomeFriends links the two players on the server before the profile opens, so the
        // friends list shows exactly one row.
        SocialScene.BecomeFriends(pal);
        UI_Social social = OpenProfile();
        UI_ProfileFriendListItem entry = Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_ProfileFriendListItem>());

        // The view swaps when the friendProfileOn animation calls ApplyProfileView.
        Get<SuperButton>(entry, "mainButton").onClick.Invoke();
        EngineHost.Run(0.5f);
        // friendHeirarchy holds the widgets of the friend's profile view, filled once the
        // animation has applied it.
        UI_Social.ProfileHeirarchy friend = Get<UI_Social.ProfileHeirarchy>(social, "friendHeirarchy");
        Assert.True(friend.profileScreen.activeSelf);
        Assert.Equal("Pal", Text(friend.displayNameLabel));
        SuperButton send = Get<SuperButton>(social, "sendStickerButton");
        // The button is in the sticker picker, which is closed until opened.
        Assert.True(send.gameObject.activeSelf && send.interactable && !send.gameObject.activeInHierarchy);

        // Opening the sticker favorites panel is what brings the send button into the active
        // hierarchy.
        social.SetFavoritesScreen((int)UI_Social.FavoritePanels.Sticker);
        Assert.True(send.gameObject.activeInHierarchy);
        // The EmojiWow entry is found among all picker entries and selected with Clicked before
        // Send is pressed.
        UI_StickerSelectEntry wow = System.Array.Find(UnityEngine.Object.FindObjectsOfType<UI_StickerSelectEntry>(), e => e.sticker == StickerTypes.EmojiWow);
        wow.Clicked();
        send.onClick.Invoke();
        EngineHost.Run(0.5f);

        // Pal's server profile now holds exactly one wall record, with this sticker's enum value
        // and this player's id as sender. The friend's wall shows one entry, and the send button
        // is left non-interactable.
        WallRecord stuck = Assert.Single(PlayFabServerStandIn.FindPlayer(pal.WorldId).Profile.wall);
        Assert.Equal((int)StickerTypes.EmojiWow, stuck.sticker);
        Assert.Equal(Server.PlayFabId, stuck.playerId);
        Assert.Single(friend.wallRoot.GetComponentsInChildren<UI_StickerEntry>());
        Assert.False(send.interactable);

        // My own sticker on their wall leads back to my profile.
        friend.wallRoot.GetComponentInChildren<UI_StickerEntry>().ViewProfile();
        // ViewProfile on a sticker that this player sent switches to myHeirarchy's profile screen
        // rather than a friend's.
        EngineHost.Run(0.5f);
        Assert.True(Get<UI_Social.ProfileHeirarchy>(social, "myHeirarchy").profileScreen.activeSelf);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void SendAndOpenGifts()
    {
        VipWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        SocialScene.BecomeFriends(pal);
        // Pal sends this player a gift on the server before the profile opens, so the inbox loads
        // with one message.
        SocialScene.CallAs(pal, "SendGiftHandler", new Dictionary<string, string> { { "playerId", Server.PlayFabId } });
        UI_Social social = OpenProfile();
        int coins = CurrencyManager.GetItemCount(Currency.Coins);

        UI_ProfileFriendListItem friend = Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_ProfileFriendListItem>());
        // The row's gift button sends one gift to Pal and then disables itself. The row is looked
        // up again afterwards because the list may have been rebuilt.
        Get<SuperButton>(friend, "giftButton").onClick.Invoke();
        EngineHost.Run(0.5f);
        Assert.Single(PlayFabServerStandIn.FindPlayer(pal.WorldId).Profile.gifts);
        Assert.False(Get<SuperButton>(Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_ProfileFriendListItem>()), "giftButton").interactable);

        // The only message entry is Pal's gift, and Open claims it.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_MessageEntry>()).Open();
        EngineHost.Run(0.5f);

        // The gift is gone from both the server profile and the screen's Gifts. The coin balance
        // rose and equals the server's "CO" currency, and the Rewards panel shows what was given.
        Assert.Empty(Server.Profile.gifts);
        Assert.Empty(social.Gifts);
        Assert.True(CurrencyManager.GetItemCount(Currency.Coins) > coins);
        Assert.Equal(Server.VirtualCurrency["CO"], CurrencyManager.GetItemCount(Currency.Coins));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Rewards));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FavouriteThemeAndPet()
    {
        // A pet to choose: the free egg, asked for before the restart.
        VipWorld(() =>
        {
            // AttemptNoCodeHatch is called with no callbacks, and a single Step lets the server
            // grant the pet before VipWorld's restart loads it.
            GameMaster.PlayFabManager.AttemptNoCodeHatch(null, null);
            EngineHost.Step();
        });
        UI_Social social = OpenProfile();
        UI_Social.ProfileHeirarchy mine = Get<UI_Social.ProfileHeirarchy>(social, "myHeirarchy");

        social.SetFavoritesScreen((int)UI_Social.FavoritePanels.Theme);
        // A theme is chosen in two steps: the entry is selected with Clicked, then
        // ApplyFavoriteTheme saves it.
        System.Array.Find(UnityEngine.Object.FindObjectsOfType<UI_ThemeSelectEntry>(), e => e.Theme == ThemeTypes.Ocean).Clicked();
        social.ApplyFavoriteTheme();
        EngineHost.Run(0.2f);
        social.SetFavoritesScreen((int)UI_Social.FavoritePanels.Hatchimal);
        // Exactly one pet entry exists, the free egg's, and it is chosen and applied the same way.
        UI_HatchimalSelectEntry pet = Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_HatchimalSelectEntry>());
        pet.Clicked();
        social.ApplyFavoriteHatchimal();
        EngineHost.Run(0.5f);

        // The choices reach the server profile and the client's profileData. The theme wallpaper
        // sprite and a pet preview are shown on the player's own view.
        Assert.Equal((int)ThemeTypes.Ocean, Server.Profile.favoriteTheme);
        Assert.Equal(DataLoader.GlobalResources.GetThemeWallpaper(ThemeTypes.Ocean), mine.themeBackground.sprite);
        Assert.Equal(pet.Hatchimal.InstanceId, Server.Profile.favoriteHatchimalData.hatchimalInstanceId);
        Assert.Equal(pet.Hatchimal.InstanceId, PlayerDataManager.HatchPlayerData.profileData.playerData.favoriteHatchimalData.hatchimalInstanceId);
        Assert.NotNull(mine.favoriteHatchiPreview.PreviewItemTrans);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void OlderProfileScreenListsFriends()
    {
        // Give runs before the restart so the pet is loaded and the character picker has something
        // to list.
        VipWorld(() => Give("S1_Draggle"));
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        SocialScene.BecomeFriends(pal);
        // A stored PlayerLevel of 4 is displayed as "5" in both the row and the friend's details.
        pal.Statistics["PlayerLevel"] = 4;
        OpenProfile();   // the rows' gift and name buttons act through it
        // Passing true finds the older screen even while it is inactive, which it is until it is
        // switched on by hand below.
        UI_ProfileScreen profile = UIMaster.CanvasRectTransform.GetComponentInChildren<UI_ProfileScreen>(true);

        profile.gameObject.SetActive(true);
        // RefreshFriends fills the friends page from the server. The run lets that finish before
        // the labels are read.
        profile.RefreshFriends();
        EngineHost.Run(0.5f);

        Assert.Equal(GameMaster.PlayFabManager.LoginDetails.worldName, Text(Get<UILocLabelBase>(profile, "usernameText")));
        Assert.True(Get<GameObject>(profile, "pageProfile").activeSelf);
        UI_ProfileFriendListItem row = Assert.Single(Get<Transform>(profile, "friendListParent").GetComponentsInChildren<UI_ProfileFriendListItem>());
        Assert.Equal("Pal", Text(Get<UILocLabelBase>(row, "nameLabel")));
        Assert.Equal("5", Text(Get<UILocLabelBase>(row, "levelLabel")));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        // The pet picker: a button a pet.
        profile.ShowCharacterSelect();
        Assert.Single(Get<Transform>(profile, "characterButtonsRoot").GetComponentsInChildren<UI_ButtonBase>());
        // GiftPressed on the older screen's row sends a gift to Pal, just as the newer screen's
        // gift button does.
        row.GiftPressed();
        EngineHost.Run(0.5f);
        Assert.Single(PlayFabServerStandIn.FindPlayer(pal.WorldId).Profile.gifts);

        // The friend's details, then back to the friends page.
        profile.LoadProfile(pal.PlayFabId);
        EngineHost.Run(0.5f);
        Assert.Equal("Pal", Text(Get<UILocLabelBase>(profile, "usernameText")));
        Assert.Equal("5", Text(Get<UILocLabelBase>(profile, "playerLevelText")));
        Assert.False(Get<GameObject>(profile, "changeHatchimalButton").activeSelf);
        // ClosePressed returns to the friends page and leaves the screen active.
        profile.ClosePressed();
        Assert.True(Get<GameObject>(profile, "pageFriends").activeSelf);
        Assert.True(profile.gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- the code-test app ----

    [Fact]
    public void TestAppSignsInAndScans()
    {
        // Launch boots the code-test app rather than the game. RunUntil waits up to ten simulated
        // seconds for thumbnail generation before the checks below.
        Boot.Launch("TestApp");
        UI_TestAppCodeScanning scanner = UnityEngine.Object.FindObjectsOfType<UI_TestAppCodeScanning>()[0];
        Assert.True(EngineHost.RunUntil(() => GameMaster.ThumbnailGenerator.GenerationComplete, 10f));
        // The test app signs in under the fixed world id "CODETESTAPP".
        Assert.Equal("CODETESTAPP", WorldId);
        GameObject blocker = Get<GameObject>(scanner, "spinningBlocker");
        Assert.False(blocker.activeSelf);

        // A player's friend code held up before the camera: the results show who it finds.
        ServerPlayer demo = PlayFabServerStandIn.FindPlayer("YOUR_DEMO_WORLD_ID");
        // SetFriendCode(true) switches the scanner to reading friend codes.
        scanner.SetFriendCode(true);
        WebCamTexture.HoldUp(demo.Misc.friendCode);
        scanner.ScanCodeNow();
        EngineHost.Run(0.5f);

        // After the scan, the blocker is gone and the scanner hides itself in favour of its
        // results view. That view names the found player's id, and a friend request to that player
        // is recorded.
        Assert.False(blocker.activeSelf);
        Assert.False(scanner.gameObject.activeSelf);
        UI_TestAppScanResults results = Get<UI_TestAppScanResults>(scanner, "testAppScanResults");
        Assert.True(results.gameObject.activeSelf);
        Assert.Equal(demo.Misc.friendCode, GameMaster.PlayFabManager.lastCodeScanned);
        Assert.Contains("Friend ID: '" + demo.PlayFabId + "'", Get<UnityEngine.UI.Text>(results, "friendText").text);
        Assert.Contains(demo.PlayFabId, Server.FriendRequestsSent);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- the debug menu ----

    [Fact]
    public void DebugMenuAddsCoinsLevelsAndAchievements()
    {
        Boot.NewWorld();
        UI_Debug debug = UIMaster.DebugUI;
        int coins = CurrencyManager.GetItemCount(Currency.Coins);
        int level = PlayerProfileManager.CurrentLevel;

        // ShowDebugMenu fills the menu's labels, including the PlayFab id checked below.
        // PushAllEvents then sends the queued changes so the server can be compared.
        debug.ShowDebugMenu(true);
        debug.DoubleCoins();
        debug.PlayerLevelUp();
        debug.Debug_ProgressAchievements();
        debug.PushAllEvents();
        EngineHost.Run(0.5f);

        Assert.Equal(Server.PlayFabId, Get<UnityEngine.UI.Text>(debug, "playFabIDLabel").text);
        // DoubleCoins adds Math.Max(coins, 100), a floor of 100. With 40 coins the result is 40 +
        // 100 = 140; with 250 it is 250 + 250 = 500.
        Assert.Equal(coins + System.Math.Max(coins, 100), CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(coins + System.Math.Max(coins, 100), Server.VirtualCurrency["CO"]);
        Assert.Equal(level + 1, PlayerProfileManager.CurrentLevel);
        Assert.Equal(level + 1, Server.Level.level);
        // The server keys achievements by the enum's integer value as a string.
        Assert.Equal(1, GameMaster.AchievementManager.GetAchievement(AchievementTypes.HatchiPals).Level);
        Assert.True(Server.Achievements[((int)AchievementTypes.HatchiPals).ToString()].progress > 0);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void DebugHatchFromTheSettingsOpensTheFreeEgg()
    {
        Boot.NewWorld();
        // The Settings screen is enabled first so the check below can show that HatchEgg closes
        // it.
        UI_Settings settings = Settings();
        PanelManager.Instance.EnableScreen(PanelID.Settings);

        // HatchEgg claims the free egg but leaves it waiting to hatch. The server's
        // pendingHatchData lists the Character item, and the EggReceieved popup is shown.
        settings.HatchEgg();
        EngineHost.Run(0.5f);

        Assert.True(Server.Misc.openedFTUEEgg);
        Assert.NotNull(Server.Misc.pendingHatchData);
        string pet = Server.Inventory.Find(i => i.ItemClass == "Character").ItemId;
        Assert.Equal(pet, PlayerDataManager.HatchPlayerData.miscData.pendingHatchData.redeemedRewards.items[0].ItemId);
        Assert.NotNull(ShownPopup(Popup.PopupIDs.EggReceieved));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Settings));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void DebugSkipTutorialGivesTheFreePetAndEndsTheTutorial()
    {
        Boot.NewWorld();
        UI_Debug debug = UIMaster.DebugUI;
        Assert.False(GameMaster.FTUEManager.IsFTUECompleted);

        // SkipTutorial completes the first-run steps on both sides and hatches the free pet at
        // once. No pending hatch data is left, and no popup is shown.
        debug.SkipTutorial();
        EngineHost.Run(0.5f);

        Assert.True(GameMaster.FTUEManager.IsFTUECompleted);
        Assert.True(Server.Ftue.allComplete);
        Assert.True(Server.Misc.openedFTUEEgg);
        Assert.Null(Server.Misc.pendingHatchData);
        Assert.Null(PlayerDataManager.HatchPlayerData.miscData.pendingHatchData);
        string pet = Server.Inventory.Find(i => i.ItemClass == "Character").ItemInstanceId;
        Assert.NotNull(GameMaster.InventoryManager.Get(pet));
        Assert.Null(ShownPopup());
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        // The menu still on screen unlocks the profile and achievements.
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
        Assert.True(Get<SuperButton>(UIMaster.MainMenu, "btnProfile").interactable);
        Assert.True(Get<SuperButton>(UIMaster.MainMenu, "btnAchievements").interactable);

        // The code screen no longer offers the free egg.
        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);
        Assert.False(Get<Animator>(UIMaster.CodeScanning, "codeOptionsFTUEAnim").gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void PasswordGatedDebugFunctionIsRefused()
    {
        Boot.NewWorld();
        UI_Debug debug = UIMaster.DebugUI;
        int claims = Server.Misc.loginData.total;

        // The server refuses this debug call with the unknown-error message. The daily-login total
        // is unchanged, and the blocker is cleared.
        debug.Debug_RewardNextDailyReward();
        EngineHost.Run(0.5f);

        Assert.Equal(LocIDs.ErrorCode_UnknownError, PopupMessage());
        Assert.Equal(claims, Server.Misc.loginData.total);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
    }

    [Fact]
    public void DeleteOfflineDataReturnsToTitle()
    {
        Boot.NewWorld();
        UI_Debug debug = UIMaster.DebugUI;
        string worldId = WorldId;

        // DeleteOfflineData returns to the splash screen within five simulated seconds and removes
        // the local "ThumbnailGeneratorVersion" key. The server player itself is kept.
        debug.DeleteOfflineData();

        Assert.True(EngineHost.RunUntil(() => PanelManager.Instance.IsScreenEnabled(PanelID.SplashScreen), 5f));
        Assert.False(PlayerPrefs.HasKey("ThumbnailGeneratorVersion"));
        Assert.NotNull(PlayFabServerStandIn.FindPlayer(worldId));
    }

    // ---- share a screenshot ----

    [Fact]
    public void ShareScreenshot()
    {
        Boot.NewWorld();
        ShareScreenButton share = UnityEngine.Object.FindObjectsOfType<ShareScreenButton>()[0];
        // Logged captures the log written while the callback runs, because the share sheet request
        // shows up there as a line.
        string log = Logged(() =>
        {
            share.ShareScreenshot();
            EngineHost.Run(0.2f);
        });

        // The screenshot is written as screenshot.png under Application.persistentDataPath. The
        // same path appears at the end of the logged share line.
        string file = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png");
        Assert.True(System.IO.File.Exists(file));
        // The logged message is the share text, then the store address built from
        // Application.identifier, then the file path.
        Assert.Contains("Share sheet: \"Come and see my world!0 http://play.google.com/store/apps/details?id=" + Application.identifier + "\" with " + file, log);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- rate the app, region ----

    [Fact]
    public void RateTheApp()
    {
        Boot.NewWorld();
        RateMe rate = UnityEngine.Object.FindObjectsOfType<RateMe>()[0];

        // The game initialises it as it starts.
        Assert.True(rate.ShowRateMe());

        Assert.Equal(LocIDs.RateUs_Enjoying, PopupMessage());

        // No declines: the popup closes and no store page opens.
        string log = Logged(() => Find(ShownPopup(), "No").GetComponent<SuperButton>().onClick.Invoke());
        Assert.Null(ShownPopup());
        Assert.DoesNotContain("OpenURL", log);
    }

    [Fact]
    public void TheRegionIsTheMachinesAndOnlyAKnownOneIsKept()
    {
        // ResetStatics clears the cached region so GetRegion starts its detection afresh.
        Boot.ResetStatics();
        // The machine's culture is saved and restored in finally, so later tests run under it even
        // if an assertion fails.
        System.Globalization.CultureInfo machine = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            // A machine with no region set finds none, and looks again next time.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // Under the invariant culture no region is found. "Reg" is still written, since the
            // "unset" fallback is not returned, but it holds no region name, and the next call
            // detects again.
            Assert.Equal(RegionDetect.Regions.Unknown, RegionDetect.GetRegion());
            Assert.Equal("", PlayerPrefs.GetString("Reg", "unset"));

            // An en-GB culture yields GB, which is stored under "Reg".
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            Assert.Equal(RegionDetect.Regions.GB, RegionDetect.GetRegion());
            Assert.Equal("GB", PlayerPrefs.GetString("Reg"));

            // Once found, the region stays for the run.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            Assert.Equal(RegionDetect.Regions.GB, RegionDetect.GetRegion());
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = machine;
        }
    }
}
