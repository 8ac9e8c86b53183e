using System.Collections.Generic;
using PlayFab.Server;
using UnityEngine;
using Xunit;
using Zoo;

/// <summary>Friends and codes: the profile screen, friend and toy codes, the camera, the debug menu, sharing and rating.</summary>
public class SocialTests : GameTest
{
    /// <summary>A new world that the server made VIP, signed in again so the client reads it.</summary>
    static void VipWorld(System.Action _before = null)
    {
        Boot.NewWorld();
        _before?.Invoke();
        PlayFabServerStandIn.GrantVip(GameMaster.PlayFabManager.LoginDetails.worldId);
        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Resume();
    }

    /// <summary>The profile screen opened from the main menu, as GoToSocial leaves it.</summary>
    static UI_Social OpenProfile()
    {
        UI_Social social = SocialScene.Social();
        UIMaster.MainMenu.GoToSocial();
        EngineHost.Run(0.5f);
        return social;
    }

    static ServerPlayer Me()
    {
        return PlayFabServerStandIn.FindPlayer(GameMaster.PlayFabManager.LoginDetails.worldId);
    }

    // ---- Job 49: my profile (VIP only) ----

    [Fact]
    public void VipOpensMyProfile()
    {
        VipWorld();

        UI_Social social = OpenProfile();

        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Profile));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
        string code = PlayerDataManager.HatchPlayerData.miscData.friendCode;
        Assert.Equal(Me().Misc.friendCode, code);
        Assert.Equal(code, SocialScene.Text((UILocLabelBase)SocialScene.Field(social, "myCodeLabel")));

        // The tab swaps when the transition animation calls ApplyPendingTabScreen.
        social.SetTabScreen((int)UI_Social.RightPanelScreens.Inbox);
        social.ApplyPendingTabScreen();
        Assert.True(((GameObject)SocialScene.Field(social, "inboxScreen")).activeSelf);
        Assert.False(((GameObject)SocialScene.Field(social, "wallScreen")).activeSelf);
        PanelManager.Instance.EnableScreen(PanelID.FriendCode);
        Assert.Equal(code.Insert(5, "\n"), SocialScene.Text(UnityEngine.Object.FindObjectsOfType<UIFriendCode>()[0].GetComponentInChildren<UILocLabelBase>()));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ProfileWithoutVipOffersVip()
    {
        Boot.NewWorld();
        SocialScene.Social();
        SocialScene.CurrencyBar();

        UIMaster.MainMenu.GoToSocial();
        EngineHost.Run(0.5f);

        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.BecomeVIP));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Profile));
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- Job 50: add a friend by code ----

    [Fact]
    public void AddFriendByCodeSendsARequest()
    {
        VipWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        UI_Social social = OpenProfile();
        UI_CodeScanning scanning = SocialScene.CodeScanning();

        social.AddFriendPressed();
        scanning.OnEnterManuallyButtonPressed();
        SocialScene.Type(scanning, pal.Misc.friendCode);
        scanning.ScanCodeNow();
        EngineHost.Run(0.5f);

        Assert.Contains(pal.PlayFabId, Me().FriendRequestsSent);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemFriendSuccessOneWay, SocialScene.PopupMessage());
        SocialScene.ConfirmPopup();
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
        SocialScene.CallAs(pal, "FindFriendCodeHandler", new Dictionary<string, string> { { "code", Me().Misc.friendCode } });
        UI_Social social = OpenProfile();
        Assert.Single(social.FriendsList.pending);
        UI_CodeScanning scanning = SocialScene.CodeScanning();

        social.AddFriendPressed();
        scanning.OnEnterManuallyButtonPressed();
        SocialScene.Type(scanning, pal.Misc.friendCode);
        scanning.ScanCodeNow();
        EngineHost.Run(0.5f);

        Assert.Contains(pal.PlayFabId, Me().Friends);
        Assert.Contains(Me().PlayFabId, PlayFabServerStandIn.FindPlayer(pal.WorldId).Friends);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemFriendSuccessTwoWay, SocialScene.PopupMessage());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void OwnAndRepeatedFriendCodesAreRefused()
    {
        VipWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        UI_Social social = OpenProfile();
        UI_CodeScanning scanning = SocialScene.CodeScanning();
        social.AddFriendPressed();
        scanning.OnEnterManuallyButtonPressed();

        SocialScene.Type(scanning, Me().Misc.friendCode);
        scanning.ScanCodeNow();
        EngineHost.Run(0.5f);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemInvalid, SocialScene.PopupMessage());
        Assert.Empty(Me().FriendRequestsSent);
        SocialScene.ConfirmPopup();

        for (int i = 0; i < 2; i++)
        {
            social.AddFriendPressed();
            scanning.OnEnterManuallyButtonPressed();
            SocialScene.Type(scanning, pal.Misc.friendCode);
            scanning.ScanCodeNow();
            EngineHost.Run(0.5f);
            if (i == 0)
                SocialScene.ConfirmPopup();
        }
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemDuplicateFriendRequest, SocialScene.PopupMessage());
        Assert.Single(Me().FriendRequestsSent);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.CodeScanning));
    }

    // ---- Job 51: toy codes and the free first egg ----

    [Fact]
    public void ToyCodeIsRefused()
    {
        Boot.NewWorld();
        UI_CodeScanning scanning = SocialScene.CodeScanning();
        int items = Me().Inventory.Count;

        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.CodeScanning));
        scanning.FTUE_HasAPlushToy();
        scanning.OnEnterManuallyButtonPressed();
        SocialScene.Type(scanning, "abc123xyz");
        scanning.ScanCodeNow();
        EngineHost.Run(0.5f);

        Assert.Equal(LocIDs.CodeScanning_CodeRedeemInvalid, SocialScene.PopupMessage());
        Assert.Equal("A8C123XY2", GameMaster.PlayFabManager.lastCodeScanned);
        Assert.Empty(PlayerDataManager.HatchPlayerData.redeemedCodes);
        Assert.Equal(items, Me().Inventory.Count);
        Assert.Contains("\"hasCodeAtStart\":true", Me().UserData["PlayerPrefs"]);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FreeFirstEggHatchesAPet()
    {
        Boot.NewWorld();
        UI_CodeScanning scanning = SocialScene.CodeScanning();
        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);

        // The free-egg dialog is dismissed with a tap.
        scanning.FTUE_HasNoPlushToy();
        EngineHost.Run(0.2f);
        Tap();
        EngineHost.Run(0.5f);

        Assert.True(Me().Misc.openedFTUEEgg);
        Assert.True(PlayerDataManager.HatchPlayerData.miscData.openedFTUEEgg);
        string pet = Me().Inventory.Find(i => i.ItemClass == "Character").ItemInstanceId;
        Assert.NotNull(GameMaster.InventoryManager.Get(pet));
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemSuccess, SocialScene.PopupMessage());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FreeEggIsNotGivenTwice()
    {
        Boot.NewWorld();
        UI_CodeScanning scanning = SocialScene.CodeScanning();
        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);
        scanning.OnFreeEggDialogDismissed();
        EngineHost.Run(0.5f);
        int pets = Me().Inventory.FindAll(i => i.ItemClass == "Character").Count;
        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Resume();
        scanning = SocialScene.CodeScanning();

        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);
        Assert.False(((Animator)SocialScene.Field(scanning, "codeOptionsFTUEAnim")).gameObject.activeSelf);
        Assert.True(((SuperButton)SocialScene.Field(scanning, "closeButton")).interactable);
        scanning.OnFreeEggDialogDismissed();
        EngineHost.Run(0.5f);

        Assert.Equal(LocIDs.ErrorCode_SomethingWentWrong, SocialScene.PopupMessage());
        Assert.Equal(pets, Me().Inventory.FindAll(i => i.ItemClass == "Character").Count);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
    }

    // ---- Job 52: the camera ----

    [Fact]
    public void CameraScanWithoutNetworkFindsNoCode()
    {
        Boot.NewWorld();
        UI_CodeScanning scanning = SocialScene.CodeScanning();
        UIMaster.MainMenu.ScanCodeButtonPressed();
        EngineHost.Run(0.5f);
        scanning.FTUE_HasAPlushToy();

        scanning.OnScanButtonPressed();
        EngineHost.Run(0.5f);
        WebCamTextureToCloudVision camera = (WebCamTextureToCloudVision)SocialScene.Field(scanning, "camTexture");
        Assert.True(camera.gameObject.activeInHierarchy);
        scanning.ScanCodeNow();
        EngineHost.Run(0.5f);

        Assert.Null(camera.lastScannedText);
        Assert.StartsWith("Error: 'Cannot resolve destination host'", ((TMPro.TMP_Text)SocialScene.Field(camera, "textMesh")).text);
        Assert.Equal(LocIDs.CodeScanning_CodeRedeemNoText, SocialScene.PopupMessage());
        Assert.Null(GameMaster.PlayFabManager.lastCodeScanned);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- Job 53: a friend's profile, stickers, gifts, favourites, the older profile screen ----

    [Fact]
    public void ViewFriendAndSendSticker()
    {
        VipWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        SocialScene.BecomeFriends(pal);
        UI_Social social = OpenProfile();
        UI_ProfileFriendListItem entry = Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_ProfileFriendListItem>());

        // The view swaps when the friendProfileOn animation calls ApplyProfileView.
        entry.OnNamePressed();
        EngineHost.Run(0.5f);
        social.ApplyProfileView();
        UI_Social.ProfileHeirarchy friend = (UI_Social.ProfileHeirarchy)SocialScene.Field(social, "friendHeirarchy");
        Assert.True(friend.profileScreen.activeSelf);
        Assert.Equal("Pal", SocialScene.Text(friend.displayNameLabel));
        SuperButton send = (SuperButton)SocialScene.Field(social, "sendStickerButton");
        Assert.True(send.gameObject.activeSelf && send.interactable);

        social.SetFavoritesScreen((int)UI_Social.FavoritePanels.Sticker);
        UI_StickerSelectEntry wow = System.Array.Find(UnityEngine.Object.FindObjectsOfType<UI_StickerSelectEntry>(), e => e.sticker == StickerTypes.EmojiWow);
        wow.Clicked();
        social.AddStickerToWall();
        EngineHost.Run(0.5f);

        WallRecord stuck = Assert.Single(PlayFabServerStandIn.FindPlayer(pal.WorldId).Profile.wall);
        Assert.Equal((int)StickerTypes.EmojiWow, stuck.sticker);
        Assert.Equal(Me().PlayFabId, stuck.playerId);
        Assert.Single(friend.wallRoot.GetComponentsInChildren<UI_StickerEntry>());
        Assert.False(send.interactable);

        // My own sticker on their wall leads back to my profile.
        friend.wallRoot.GetComponentInChildren<UI_StickerEntry>().ViewProfile();
        social.ApplyProfileView();
        Assert.True(((UI_Social.ProfileHeirarchy)SocialScene.Field(social, "myHeirarchy")).profileScreen.activeSelf);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void SendAndOpenGifts()
    {
        VipWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        SocialScene.BecomeFriends(pal);
        SocialScene.CallAs(pal, "SendGiftHandler", new Dictionary<string, string> { { "playerId", Me().PlayFabId } });
        SocialScene.Rewards();
        UI_Social social = OpenProfile();
        int coins = CurrencyManager.GetItemCount(Currency.Coins);

        UI_ProfileFriendListItem friend = Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_ProfileFriendListItem>());
        friend.GiftPressed();
        EngineHost.Run(0.5f);
        Assert.Single(PlayFabServerStandIn.FindPlayer(pal.WorldId).Profile.gifts);
        Assert.False(((SuperButton)SocialScene.Field(Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_ProfileFriendListItem>()), "giftButton")).interactable);

        Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_MessageEntry>()).Open();
        EngineHost.Run(0.5f);

        Assert.Empty(Me().Profile.gifts);
        Assert.Empty(social.Gifts);
        Assert.True(CurrencyManager.GetItemCount(Currency.Coins) > coins);
        Assert.Equal(Me().VirtualCurrency["CO"], CurrencyManager.GetItemCount(Currency.Coins));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Rewards));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FavouriteThemeAndPet()
    {
        // A pet to choose: the free egg, asked for before the restart.
        VipWorld(() =>
        {
            GameMaster.PlayFabManager.AttemptNoCodeHatch(null, null);
            EngineHost.Step();
        });
        UI_Social social = OpenProfile();
        UI_Social.ProfileHeirarchy mine = (UI_Social.ProfileHeirarchy)SocialScene.Field(social, "myHeirarchy");

        social.SetFavoritesScreen((int)UI_Social.FavoritePanels.Theme);
        System.Array.Find(UnityEngine.Object.FindObjectsOfType<UI_ThemeSelectEntry>(), e => e.Theme == ThemeTypes.Ocean).Clicked();
        social.ApplyFavoriteTheme();
        EngineHost.Run(0.2f);
        social.SetFavoritesScreen((int)UI_Social.FavoritePanels.Hatchimal);
        UI_HatchimalSelectEntry pet = Assert.Single(UnityEngine.Object.FindObjectsOfType<UI_HatchimalSelectEntry>());
        pet.Clicked();
        social.ApplyFavoriteHatchimal();
        EngineHost.Run(0.5f);

        Assert.Equal((int)ThemeTypes.Ocean, Me().Profile.favoriteTheme);
        Assert.Equal(DataLoader.GlobalResources.GetThemeWallpaper(ThemeTypes.Ocean), mine.themeBackground.sprite);
        Assert.Equal(pet.Hatchimal.InstanceId, Me().Profile.favoriteHatchimalData.hatchimalInstanceId);
        Assert.Equal(pet.Hatchimal.InstanceId, PlayerDataManager.HatchPlayerData.profileData.playerData.favoriteHatchimalData.hatchimalInstanceId);
        Assert.NotNull(mine.favoriteHatchiPreview.PreviewItemTrans);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void OlderProfileScreenListsFriends()
    {
        Boot.NewWorld();
        ServerPlayer pal = SocialScene.OtherPlayer("Pal");
        SocialScene.BecomeFriends(pal);
        UI_ProfileScreen profile = SocialScene.OlderProfile();

        profile.gameObject.SetActive(true);
        profile.RefreshFriends();
        EngineHost.Run(0.5f);

        Assert.Equal(GameMaster.PlayFabManager.LoginDetails.worldName, SocialScene.Text((UILocLabelBase)SocialScene.Field(profile, "usernameText")));
        Assert.True(((GameObject)SocialScene.Field(profile, "pageProfile")).activeSelf);
        Assert.Equal(1, ((Transform)SocialScene.Field(profile, "friendListParent")).childCount);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- Job 54: the code-test app ----

    [Fact]
    public void TestAppSignsInAndScans()
    {
        Boot.Launch();
        UI_TestAppCodeScanning scanner = SocialScene.TestApp();
        Assert.True(EngineHost.RunUntil(() => GameMaster.ThumbnailGenerator.GenerationComplete, 10f));
        Assert.Equal("CODETESTAPP", GameMaster.PlayFabManager.LoginDetails.worldId);
        GameObject blocker = (GameObject)SocialScene.Field(scanner, "spinningBlocker");
        Assert.False(blocker.activeSelf);

        scanner.SetFriendCode(true);
        scanner.ScanCodeNow();
        EngineHost.Run(0.5f);

        Assert.False(blocker.activeSelf);
        Assert.True(scanner.gameObject.activeSelf);
        Assert.False(((UI_TestAppScanResults)SocialScene.Field(scanner, "testAppScanResults")).gameObject.activeSelf);
        Assert.Null(GameMaster.PlayFabManager.lastCodeScanned);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- Job 55: the debug menu ----

    [Fact]
    public void DebugMenuAddsCoinsLevelsAndAchievements()
    {
        Boot.NewWorld();
        UI_Debug debug = SocialScene.DebugMenu();
        int coins = CurrencyManager.GetItemCount(Currency.Coins);
        int level = PlayerProfileManager.CurrentLevel;

        debug.ShowDebugMenu(true);
        debug.DoubleCoins();
        debug.PlayerLevelUp();
        debug.Debug_ProgressAchievements();
        debug.PushAllEvents();
        EngineHost.Run(0.5f);

        Assert.Equal(Me().PlayFabId, ((UnityEngine.UI.Text)SocialScene.Field(debug, "playFabIDLabel")).text);
        Assert.Equal(coins + System.Math.Max(coins, 100), CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(coins + System.Math.Max(coins, 100), Me().VirtualCurrency["CO"]);
        Assert.Equal(level + 1, PlayerProfileManager.CurrentLevel);
        Assert.Equal(level + 1, Me().Level.level);
        Assert.Equal(1, GameMaster.AchievementManager.GetAchievement(AchievementTypes.HatchiPals).Level);
        Assert.True(Me().Achievements[((int)AchievementTypes.HatchiPals).ToString()].progress > 0);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void PasswordGatedDebugFunctionIsRefused()
    {
        Boot.NewWorld();
        UI_Debug debug = SocialScene.DebugMenu();
        int claims = Me().Misc.loginData.total;

        debug.Debug_RewardNextDailyReward();
        EngineHost.Run(0.5f);

        Assert.Equal(LocIDs.ErrorCode_UnknownError, SocialScene.PopupMessage());
        Assert.Equal(claims, Me().Misc.loginData.total);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
    }

    [Fact]
    public void DeleteOfflineDataReturnsToTitle()
    {
        Boot.NewWorld();
        UI_Debug debug = SocialScene.DebugMenu();
        string worldId = GameMaster.PlayFabManager.LoginDetails.worldId;

        debug.DeleteOfflineData();

        Assert.True(EngineHost.RunUntil(() => PanelManager.Instance.IsScreenEnabled(PanelID.SplashScreen), 5f));
        Assert.False(PlayerPrefs.HasKey("ThumbnailGeneratorVersion"));
        Assert.NotNull(PlayFabServerStandIn.FindPlayer(worldId));
    }

    // ---- Job 56: share a screenshot ----

    [Fact]
    public void ShareScreenshot()
    {
        Boot.NewWorld();
        ShareScreenButton share = SocialScene.Share();
        System.IO.StringWriter console = new System.IO.StringWriter();
        System.IO.TextWriter stdout = System.Console.Out;
        System.Console.SetOut(console);
        try
        {
            share.ShareScreenshot();
            EngineHost.Run(0.2f);
        }
        finally
        {
            System.Console.SetOut(stdout);
        }

        string file = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png");
        Assert.True(System.IO.File.Exists(file));
        Assert.Contains("Share sheet: \"Come and see my world!0 http://play.google.com/store/apps/details?id=" + Application.identifier + "\" with " + file, console.ToString());
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- Job 57: rate the app, region ----

    [Fact]
    public void RateTheApp()
    {
        Boot.NewWorld();
        RateMe rate = SocialScene.Rate();

        Assert.False(rate.ShowRateMe());
        Assert.Equal(LocIDs.None, SocialScene.PopupMessage());
        rate.InitRateMe();
        Assert.True(rate.ShowRateMe());

        Assert.Equal(LocIDs.RateUs_Enjoying, SocialScene.PopupMessage());
        Assert.Equal(RegionDetect.Regions.Unknown, RegionDetect.GetRegion());
        Assert.Equal("", PlayerPrefs.GetString("Reg", "unset"));
    }

    static void Tap()
    {
        Input.SetMouse(new Vector3(1, 1, 0), true);
        EngineHost.Step();
        Input.SetMouse(new Vector3(1, 1, 0), false);
        EngineHost.Step();
    }
}
