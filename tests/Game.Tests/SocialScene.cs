using System;
using System.Collections.Generic;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Server;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a scene holds for the social, code and debug jobs, built in code on top of the Base scene:
/// the profile screen (UI_Social), the code scanning screen, the debug menu and the small
/// helpers, with the serialized references their code reads. Also the other player's client,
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
        Set(social, "sendStickerButton", Child("SendSticker", panel.transform).AddComponent<SuperButton>());

        UI_ProfileFriendListItem friend = Prefab<UI_ProfileFriendListItem>("FriendEntry");
        Set(friend, "nameLabel", Label("Name", friend.transform));
        Set(friend, "levelLabel", Label("Level", friend.transform));
        Set(friend, "mainButton", Child("Main", friend.transform).AddComponent<SuperButton>());
        Set(friend, "giftButton", Child("Gift", friend.transform).AddComponent<SuperButton>());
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

        // The goal popups: coins added can complete a goal.
        GameObject goalGo = Child("GoalPopups", PanelManager.Instance.transform, false);
        UI_GoalPopups goals = goalGo.AddComponent<UI_GoalPopups>();
        Set(goals, "anim", goalGo.AddComponent<Animator>());
        Set(goals, "chapterUpdateHierarchy", Child("ChapterUpdate", goalGo.transform));
        Set(goals, "chapterUpdateTitleLabel", Label("Title", goalGo.transform));
        Set(goals, "newChapterHierarchy", Child("NewChapter", goalGo.transform));
        Set(goals, "newChapterTitleLabel", Label("NewTitle", goalGo.transform));
        Set(goals, "newChapterDescriptionLabel", Label("NewDescription", goalGo.transform));
        Set(UIMaster.instance, "goalPopups", goals);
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
        GameObject popupGo = Child("PopupRate", UIMaster.PopupManager.transform, false);
        Popup popup = popupGo.AddComponent<Popup>();
        popup.popupId = Popup.PopupIDs.Rate;
        Set(popup, "titleText", Label("Title", popupGo.transform));
        Set(popup, "messageText", Label("Message", popupGo.transform));
        return Child("RateMe", PanelManager.Instance.transform).AddComponent<RateMe>();
    }

    /// <summary>The currency bar (its VIP button) and the VIP screens it opens.</summary>
    public static UICurrencyBar CurrencyBar()
    {
        GameObject bar = Child("CurrencyBar", PanelManager.Instance.transform, false);
        UICurrencyBar currencyBar = bar.AddComponent<UICurrencyBar>();
        currencyBar.enableWhenVIP = Child("VIP", bar.transform);
        Panel(PanelID.BecomeVIP);
        Panel(PanelID.VIPMoment);
        Set(UIMaster.instance, "currencyBar", currencyBar);
        return currencyBar;
    }

    /// <summary>The rewards screen (Rewards panel) with its card prefab.</summary>
    public static UIRewards Rewards()
    {
        GameObject panel = Panel(PanelID.Rewards);
        UIRewards rewards = panel.AddComponent<UIRewards>();
        UIRewardCard card = Prefab<UIRewardCard>("RewardCard");
        Set(card, "animCard", card.gameObject.AddComponent<Animator>());
        Set(card, "labelReward", Label("Amount", card.transform));
        foreach (string type in new[] { "goCoinReward", "goGemReward", "goXpReward", "goItemReward" })
            Set(card, type, Child(type, card.transform));
        Set(card, "imgItemIcon", Child("Icon", card.transform).AddComponent<Image>());
        Set(rewards, "sbtnClaim", Child("Claim", panel.transform).AddComponent<SuperButton>());
        Set(rewards, "cardPoolContainer", Child("CardPool", panel.transform).transform);
        Set(rewards, "rewardCardPrefab", card);
        Set(rewards, "rewardCardContainer", Child("Row1", panel.transform).transform);
        Set(rewards, "rewardCardContainer2", Child("Row2", Child("SecondRow", panel.transform).transform).transform);
        Set(rewards, "maxRewardCardPerRow", 4);
        Set(rewards, "chestRoot", Child("Chest", panel.transform).transform);
        Set(UIMaster.instance, "rewardScreen", rewards);
        return rewards;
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
    /// options, the keypad's ten slots and the camera view, and the egg popup it leads to.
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
        Set(scanning, "closeButton", Child("Close", panel.transform).AddComponent<SuperButton>());
        Set(scanning, "codeOptionsFTUEAnim", Child("FTUEOptions", panel.transform).AddComponent<Animator>());
        Set(scanning, "codeOptionsFTUEButtons", new[] { Child("HasToy", panel.transform).AddComponent<SuperButton>(), Child("NoToy", panel.transform).AddComponent<SuperButton>() });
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
        Set(scanning, "enterManuallyConfirmButton", Child("Confirm", keypad.transform).AddComponent<SuperButton>());

        GameObject egg = Child("PopupEggReceieved", UIMaster.PopupManager.transform, false);
        Popup eggPopup = egg.AddComponent<Popup>();
        eggPopup.popupId = Popup.PopupIDs.EggReceieved;
        Set(eggPopup, "titleText", Label("Title", egg.transform));
        Set(eggPopup, "messageText", Label("Message", egg.transform));

        // The build menu, closed: rewards that add items ask whether it is open.
        Set(UIMaster.instance, "buildMenu", Panel(PanelID.InventorySelection).AddComponent<UI_InvSelection>());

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

    /// <summary>Types a code on the keypad, one key a character.</summary>
    public static void Type(UI_CodeScanning _scanning, string _code)
    {
        foreach (char c in _code)
            _scanning.AddCharacter(c.ToString());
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

    // ---- reading the screen ----

    /// <summary>The loc row of the popup message showing, or None.</summary>
    public static LocIDs PopupMessage()
    {
        Popup popup = ShownPopup();
        return popup == null ? LocIDs.None : (LocIDs)((UILocLabelBase)Field(popup, "messageText")).csvLineNo;
    }

    /// <summary>Presses the confirm button of the popup showing.</summary>
    public static void ConfirmPopup()
    {
        typeof(Popup).GetMethod("Confirm", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ShownPopup(), null);
        EngineHost.Step();
    }

    static Popup ShownPopup()
    {
        foreach (Popup popup in UIMaster.PopupManager.GetComponentsInChildren<Popup>(true))
            if (popup.gameObject.activeSelf)
                return popup;
        return null;
    }

    public static string Text(UILocLabelBase _label)
    {
        return _label.GetComponent<Text>().text;
    }

    // ---- helpers ----

    /// <summary>A screen under the canvas, known to PanelManager, off until shown.</summary>
    public static GameObject Panel(PanelID _id)
    {
        GameObject go = Child(_id.ToString(), PanelManager.Instance.transform, false);
        go.AddComponent<Panel>().id = _id;
        PanelManager manager = PanelManager.Instance;
        if (manager.panels.Length <= (int)_id)
            Array.Resize(ref manager.panels, (int)_id + 1);
        manager.panels[(int)_id] = go.GetComponent<Panel>();
        return go;
    }

    /// <summary>A prefab: an inactive object outside the screens, cloned by the pools.</summary>
    static T Prefab<T>(string _name) where T : Component
    {
        GameObject go = new GameObject(_name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    public static GameObject Child(string _name, Transform _parent, bool _active = true)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent, false);
        go.SetActive(_active);
        return go;
    }

    public static UILocLabelBase Label(string _name, Transform _parent)
    {
        GameObject go = Child(_name, _parent);
        go.AddComponent<Text>();
        return go.AddComponent<UILocLabelText>();
    }

    /// <summary>Sets a serialized field, private or inherited, as a scene file does.</summary>
    public static void Set(object _target, string _field, object _value)
    {
        FindField(_target, _field).SetValue(_target, _value);
    }

    public static object Field(object _target, string _field)
    {
        return FindField(_target, _field).GetValue(_target);
    }

    static FieldInfo FindField(object _target, string _field)
    {
        for (Type t = _target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
                return f;
        }
        throw new MissingFieldException(_target.GetType().Name, _field);
    }
}
