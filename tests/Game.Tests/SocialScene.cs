using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Server;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static BaseScene;
using static Scene;

/// <summary>
/// What a scene holds for the social, code and debug jobs, built in code on top of the Base scene:
/// the profile screen (UI_Social), the code scanning screen, the debug menu and the small
/// screens, with the serialized references their code reads. Also the other player's client,
/// for friends and gifts.
/// </summary>
public static class SocialScene
{
    // ---- screens ----

    /// <summary>The profile screen (Profile panel) with its tabs, pickers, lists and prefabs.</summary>
    public static UI_Social Social()
    {
        GameObject panel = Panel(PanelID.Profile);
        UI_Social social = panel.AddComponent<UI_Social>();
        Set(social, "tabContainer", Child("Tabs", panel.transform));
        Set(social, "wallScreen", Child("Wall", panel.transform));
        Set(social, "friendsListScreen", Child("Friends", panel.transform));
        Set(social, "inboxScreen", Child("Inbox", panel.transform));
        UITabGroup tabs = Child("TabGroup", panel.transform).AddComponent<UITabGroup>();
        for (int i = 0; i < 3; i++)
            Child("Tab" + i, tabs.transform).AddComponent<UITab>();
        Set(social, "tabs", tabs);
        Set(social, "myCodeLabel", Label("MyCode", panel.transform));
        Set(social, "anim", panel.AddComponent<Animator>());
        Set(social, "friendProfileOn", "friendProfileOn");
        Set(social, "friendProfileOff", "friendProfileOff");

        Set(social, "themeSelectScreen", Child("ThemeSelect", panel.transform, false));
        Set(social, "hatchimalSelectScreen", Child("HatchimalSelect", panel.transform, false));
        Set(social, "stickerSelectScreen", Child("StickerSelect", panel.transform, false));
        UI_ThemeSelectEntry theme = Prefab<UI_ThemeSelectEntry>("ThemeEntry");
        Set(theme, "themeIcon", theme.gameObject.AddComponent<Image>());
        Set(theme, "selectedRoot", Child("Selected", theme.transform));
        Set(social, "themeSelectPrefab", theme);
        Set(social, "themeSelectRoot", Child("ThemeRoot", panel.transform).transform);
        UI_HatchimalSelectEntry pet = Prefab<UI_HatchimalSelectEntry>("HatchimalEntry");
        Set(pet, "hatchimalIcon", pet.gameObject.AddComponent<Image>());
        Set(pet, "selectedRoot", Child("Selected", pet.transform));
        Set(social, "hatchimalSelectPrefab", pet);
        Set(social, "hatchimalSelectRoot", Child("HatchimalRoot", panel.transform).transform);
        UI_StickerSelectEntry sticker = Prefab<UI_StickerSelectEntry>("StickerSelectEntry");
        Set(sticker, "sprite", sticker.gameObject.AddComponent<Image>());
        Set(sticker, "selectedRoot", Child("Selected", sticker.transform));
        Set(social, "stickerSelectPrefab", sticker);
        Set(social, "stickerSelectRoot", Child("StickerRoot", panel.transform).transform);
        Set(social, "sendStickerButton", Button("SendSticker", panel.transform));

        UI_ProfileFriendListItem friend = Prefab<UI_ProfileFriendListItem>("FriendEntry");
        Set(friend, "nameLabel", Label("Name", friend.transform));
        Set(friend, "levelLabel", Label("Level", friend.transform));
        Set(friend, "mainButton", Button("Main", friend.transform));
        Set(friend, "giftButton", Button("Gift", friend.transform));
        Set(friend, "pendingHierarchy", Child("Pending", friend.transform));
        Set(social, "friendListItemPrefab", friend);
        Set(social, "friendListParent", Child("FriendList", panel.transform).transform);
        Set(social, "addFriendButton", Child("AddFriend", panel.transform));
        Set(social, "noFriendHierarchy", Child("NoFriends", panel.transform));

        UI_MessageEntry message = Prefab<UI_MessageEntry>("MessageEntry");
        Set(message, "senderNameLabel", Label("Sender", message.transform));
        Set(social, "giftRoot", Child("Gifts", panel.transform).transform);
        Set(social, "messageEntryPrefab", message);
        Set(social, "messageCountLabel", Label("MessageCount", panel.transform));
        Set(social, "noGiftsHierarchy", Child("NoGifts", panel.transform));

        UI_StickerEntry wallEntry = Prefab<UI_StickerEntry>("StickerEntry");
        Set(wallEntry, "sticker", wallEntry.gameObject.AddComponent<Image>());
        Set(wallEntry, "sender", Label("Sender", wallEntry.transform));
        Set(social, "stickerPrefab", wallEntry);
        Set(social, "myHeirarchy", Profile("MyProfile", panel.transform));
        Set(social, "friendHeirarchy", Profile("FriendProfile", panel.transform));
        Set(social, "noWallHeirarchy", Child("NoWall", panel.transform));

        GameObject codePanel = Panel(PanelID.FriendCode);
        Set(codePanel.AddComponent<UIFriendCode>(), "friendCodeLabel", Label("Code", codePanel.transform));

        Set(UIMaster.instance, "socialScreen", social);
        return social;
    }

    /// <summary>The older profile screen (UI_ProfileScreen), off until shown, with its pages and prefabs.</summary>
    public static UI_ProfileScreen OlderProfile()
    {
        GameObject go = Child("ProfileScreen", PanelManager.Instance.transform, false);
        go.AddComponent<Animator>();
        UI_ProfileScreen profile = go.AddComponent<UI_ProfileScreen>();
        Set(profile, "usernameText", Label("Username", go.transform));
        Set(profile, "playerLevelText", Label("Level", go.transform));
        UITabGroup tabs = Child("Tabs", go.transform).AddComponent<UITabGroup>();
        for (int i = 0; i < 3; i++)
            Child("Tab" + i, tabs.transform).AddComponent<UITab>();
        Set(profile, "screenTabGroup", tabs);
        Set(profile, "pageProfile", Child("PageProfile", go.transform));
        Set(profile, "pageFriends", Child("PageFriends", go.transform));
        Set(profile, "pageInbox", Child("PageInbox", go.transform));
        Set(profile, "characterNameText", Label("CharacterName", go.transform));
        Set(profile, "hatchimalPreview", Child("Preview", go.transform).AddComponent<UI_3DPreview>());
        Set(profile, "characterSelectRoot", Child("CharacterSelect", go.transform));
        Set(profile, "characterButtonsRoot", Child("CharacterButtons", go.transform).transform);
        Set(profile, "characterButtonPrefab", Prefab<UI_ButtonBase>("CharacterButton"));
        Set(profile, "changeThemeButton", Child("ChangeTheme", go.transform));
        Set(profile, "changeHatchimalButton", Child("ChangeHatchimal", go.transform));
        Set(profile, "friendListItemPrefab", Prefab<UI_ProfileFriendListItem>("FriendEntry"));
        Set(profile, "friendListParent", Child("FriendList", go.transform).transform);
        Set(profile, "poolTransform", Child("Pool", go.transform).transform);
        return profile;
    }

    /// <summary>
    /// The code-test app's scene objects on top of the launched game: the app (UI_TestApp), its
    /// camera scanner and its results screen. The app signs in when it starts.
    /// </summary>
    public static UI_TestAppCodeScanning TestApp()
    {
        GameObject app = new GameObject("TestApp");
        app.SetActive(false);
        UI_TestApp testApp = app.AddComponent<UI_TestApp>();
        GameObject blocker = Child("SpinningBlocker", app.transform, false);
        GameObject message = Child("MessagePopup", app.transform, false);
        GameObject scannerGo = Child("Scanner", app.transform);
        GameObject resultsGo = Child("Results", app.transform, false);
        Set(testApp, "spinningBlocker", blocker);
        Set(testApp, "enableOnStartup", new[] { scannerGo });
        Set(testApp, "disableOnStartup", new[] { resultsGo, message });
        Set(testApp, "messagePopup", message);
        Set(testApp, "messageBodyText", Child("Body", message.transform).AddComponent<Text>());
        Set(testApp, "popupShowOnError", new[] { Child("ErrorOnly", message.transform) });

        UI_TestAppScanResults results = resultsGo.AddComponent<UI_TestAppScanResults>();
        Set(results, "testApp", testApp);
        Set(results, "enableWhenRegularCode", new[] { Child("Regular", resultsGo.transform) });
        Set(results, "enableWhenFriendCode", new[] { Child("Friend", resultsGo.transform) });
        foreach (string text in new[] { "scannedCodeText", "toyNameText", "rewardsText", "friendText" })
            Set(results, text, Child(text, resultsGo.transform).AddComponent<Text>());

        UI_TestAppCodeScanning scanner = scannerGo.AddComponent<UI_TestAppCodeScanning>();
        Set(scanner, "testApp", testApp);
        Set(scanner, "testAppScanResults", results);
        Set(scanner, "spinningBlocker", blocker);
        Set(scanner, "enableWhenRegularCode", new[] { Child("Regular", scannerGo.transform) });
        Set(scanner, "enableWhenFriendCode", new[] { Child("Friend", scannerGo.transform) });
        Set(scanner, "camTexture", Camera(scannerGo.transform));
        app.SetActive(true);
        return scanner;
    }

    /// <summary>The debug menu (Debug panel), its submenus and console.</summary>
    public static UI_Debug DebugMenu()
    {
        GameObject panel = Panel(PanelID.Debug);
        UI_Debug debug = panel.AddComponent<UI_Debug>();
        GameObject menu = Child("Menu", panel.transform, false);
        Set(debug, "menuHierarchy", menu);
        Set(debug, "debugButtonContentHierarchy", Child("DebugButton", panel.transform));
        Set(debug, "inventoryMenuButton", Child("InventoryButton", menu.transform));
        Set(debug, "cameraMenuButton", Child("CameraButton", menu.transform));
        Set(debug, "minigameMenuButton", Child("MinigameButton", menu.transform));
        Set(debug, "allSubmenus", new[] { Child("Currencies", menu.transform, false), Child("Minigames", menu.transform, false) });
        Set(debug, "playFabIDLabel", Child("PlayFabID", menu.transform).AddComponent<Text>());
        Set(debug, "enableDuringFTUE", new[] { Child("SkipTutorial", menu.transform) });
        Set(debug, "consoleText", Child("Console", menu.transform).AddComponent<Text>());
        Set(UIMaster.instance, "debugUI", debug);
        PanelManager.Instance.EnableScreen(PanelID.Debug);
        return debug;
    }

    /// <summary>The share button and the screenshot camera it asks.</summary>
    public static ShareScreenButton Share()
    {
        GameObject go = Child("Share", PanelManager.Instance.transform);
        ShareScreenSet set = go.AddComponent<ShareScreenSet>();
        set.cam = Child("ScreenshotCamera", go.transform).AddComponent<UnityEngine.Camera>();
        set.scoreText = Child("Score", go.transform).AddComponent<Text>();
        ShareScreenButton button = go.AddComponent<ShareScreenButton>();
        button.screenshotText = "Come and see my world!{0}";
        return button;
    }

    /// <summary>The rate-the-app prompt and the Rate popup it shows.</summary>
    public static RateMe Rate()
    {
        AddPopup<Popup>(Popup.PopupIDs.Rate);
        return Child("RateMe", PanelManager.Instance.transform).AddComponent<RateMe>();
    }

    /// <summary>The VIP screens that the profile button and the currency bar's VIP button open.</summary>
    public static void VipScreens()
    {
        Panel(PanelID.BecomeVIP);
        Panel(PanelID.VIPMoment);
    }

    static UI_Social.ProfileHeirarchy Profile(string _name, Transform _parent)
    {
        GameObject root = Child(_name, _parent);
        return new UI_Social.ProfileHeirarchy
        {
            profileScreen = root,
            vipRoot = Child("VIP", root.transform),
            themeBackground = Child("Theme", root.transform).AddComponent<Image>(),
            wallRoot = Child("Wall", root.transform).transform,
            favoriteHatchiPreview = Child("Preview", root.transform).AddComponent<UI_3DPreview>(),
            levelLabel = Label("Level", root.transform),
            displayNameLabel = Label("Name", root.transform),
            hatchimalNameLabel = Label("PetName", root.transform),
        };
    }

    /// <summary>
    /// The code scanning screen (CodeScanning panel): code options, the tutorial's free-egg
    /// options, the keypad's ten slots and the camera view.
    /// </summary>
    public static UI_CodeScanning CodeScanning()
    {
        GameObject panel = Panel(PanelID.CodeScanning);
        UI_CodeScanning scanning = panel.AddComponent<UI_CodeScanning>();
        Set(scanning, "codeOptionsAnim", Child("CodeOptions", panel.transform).AddComponent<Animator>());
        Set(scanning, "enableWhenRegularCode", new[] { Child("RegularCode", panel.transform) });
        Set(scanning, "enableWhenFriendCode", new[] { Child("FriendCode", panel.transform) });
        Set(scanning, "howToAnimSmall", Child("HowToSmall", panel.transform));
        Set(scanning, "howToAnimLarge", Child("HowToLarge", panel.transform));
        Set(scanning, "closeButton", Button("Close", panel.transform));
        Set(scanning, "codeOptionsFTUEAnim", Child("FTUEOptions", panel.transform).AddComponent<Animator>());
        Set(scanning, "codeOptionsFTUEButtons", new[] { Button("HasToy", panel.transform), Button("NoToy", panel.transform) });
        Set(scanning, "ftueBackToCodeOptionsButton", Child("FTUEBack", panel.transform));

        GameObject camera = Child("Camera", panel.transform, false);
        Set(scanning, "enableWhenCameraScan", new[] { camera });
        Set(scanning, "camTexture", Camera(camera.transform));
        Set(scanning, "scanSubmitButton", Child("Submit", camera.transform).transform);
        Set(scanning, "scanSubmit43Location", Child("Submit43", camera.transform).transform);

        GameObject keypad = Child("Keypad", panel.transform, false);
        Set(scanning, "enableWhenEnterManually", new[] { keypad });
        Text[] slots = new Text[10];
        for (int i = 0; i < slots.Length; i++)
            slots[i] = Child("Char" + i, keypad.transform).AddComponent<Text>();
        Set(scanning, "displayedChars", slots);
        Set(scanning, "enterManuallyConfirmButton", Button("Confirm", keypad.transform));
        Set(UIMaster.instance, "codeScanning", scanning);
        return scanning;
    }

    /// <summary>The camera view: the feed shown on an image, and the scan's text.</summary>
    public static WebCamTextureToCloudVision Camera(Transform _parent)
    {
        GameObject go = Child("CloudVision", _parent);
        WebCamTextureToCloudVision vision = go.AddComponent<WebCamTextureToCloudVision>();
        Set(vision, "apiKey", "SCENE-API-KEY");
        Set(vision, "mainTargetMaterial", Resources.Load<Material>("CodeScanning/CameraFeed"));
        Set(vision, "targetImages", new[] { go.AddComponent<Image>() });
        Set(vision, "textMesh", Child("ScanText", go.transform).AddComponent<TextMeshProUGUI>());
        return vision;
    }

    /// <summary>Opens the keypad, types a code on it, one key a character, and scans it.</summary>
    public static void EnterCode(UI_CodeScanning _scanning, string _code)
    {
        _scanning.OnEnterManuallyButtonPressed();
        foreach (char c in _code)
            _scanning.AddCharacter(c.ToString());
        _scanning.ScanCodeNow();
        EngineHost.Run(0.5f);
    }

    // ---- the other player ----

    /// <summary>
    /// Another player's world, made as the client makes one (RegisterPlayFabUser), then the test's
    /// player signed in again. Returns the new player as the server holds it.
    /// </summary>
    public static ServerPlayer OtherPlayer(string _name)
    {
        PlayFabManager.PlayFabLoginDetails me = GameMaster.PlayFabManager.LoginDetails;
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = "W-" + _name, Password = me.password, DisplayName = _name }, null, null);
        EngineHost.Step();
        SignIn(me.worldId, me.password);
        return PlayFabServerStandIn.FindPlayer("W-" + _name);
    }

    /// <summary>
    /// The other player's client calls a CloudScript function (as PlayFabManager sends them), then
    /// the test's player is signed in again.
    /// </summary>
    public static void CallAs(ServerPlayer _other, string _function, Dictionary<string, string> _parameters)
    {
        PlayFabManager.PlayFabLoginDetails me = GameMaster.PlayFabManager.LoginDetails;
        SignIn(_other.WorldId, _other.Password);
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = _function, FunctionParameter = _parameters }, null, null);
        EngineHost.Step();
        SignIn(me.worldId, me.password);
    }

    /// <summary>The other player asks to be friends, and the test's player's game accepts with their code.</summary>
    public static void BecomeFriends(ServerPlayer _other)
    {
        CallAs(_other, "FindFriendCodeHandler", new Dictionary<string, string> { { "code", PlayerDataManager.HatchPlayerData.miscData.friendCode } });
        GameMaster.PlayFabManager.ValidateFriendCode(_other.Misc.friendCode, null, null);
        EngineHost.Step();
    }

    static void SignIn(string _worldId, string _password)
    {
        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest { Username = _worldId, Password = _password }, null, null);
        EngineHost.Step();
    }
}
