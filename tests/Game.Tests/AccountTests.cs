using System.IO;
using PlayFab.Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The account jobs of the title screen and the settings: create, import, view, forget and delete
/// a world, the demo world, the world ID, delete and reset, factory reset, return to title, quit.
/// </summary>
public class AccountTests : GameTest
{
    static UI_TitleScreen Title { get { return UIMaster.TitleScreen; } }

    static GameObject TitleObject(string _field)
    {
        return SettingsScene.Get<GameObject>(Title, _field);
    }

    static string TitleLabel(string _field)
    {
        return SettingsScene.Text(SettingsScene.Get<UILocLabelBase>(Title, _field));
    }

    /// <summary>The title screen offers a new world (no world is selected) instead of resuming one.</summary>
    static bool NewWorldOffered()
    {
        return SettingsScene.Get<GameObject[]>(Title, "enableOnNoAccounts")[0].activeSelf
            && !SettingsScene.Get<GameObject[]>(Title, "disableOnNoAccounts")[0].activeSelf;
    }

    /// <summary>Runs while the Base scene reloads, then checks the title screen is up.</summary>
    static void RunToTitle()
    {
        EngineHost.Run(1f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.SplashScreen));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
    }

    /// <summary>Creates a world, closes the app and opens it again on the title screen.</summary>
    static string NewWorldAndRelaunch()
    {
        Boot.NewWorld();
        string worldId = GameMaster.PlayFabManager.LoginDetails.worldId;
        EngineHost.Quit();
        EngineHost.Reset();
        AccountScene.Launch();
        return worldId;
    }

    [Fact]
    public void TitleScreenShowsTheRememberedWorld()
    {
        string worldId = NewWorldAndRelaunch();
        string worldName = PlayFabServerStandIn.FindPlayer(worldId).DisplayName;

        Assert.Equal(worldId, GameMaster.PlayFabManager.LoginDetails.worldId);
        Assert.Equal(worldName, TitleLabel("playerNameLabel"));
        Assert.True(TitleObject("worldSettingsRoot").activeSelf);
        Assert.Contains(worldId, TitleLabel("worldDetailsText"));
        Assert.False(NewWorldOffered());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void CreateANewWorldWithTheChosenName()
    {
        AccountScene.Launch();
        Title.OnTapToPlayPressed();
        Assert.True(TitleObject("createRoot").activeSelf);
        Assert.False(TitleObject("tapToPlayHierarchy").activeSelf);

        UI_WorldNameSelector[] columns = SettingsScene.Get<UI_WorldNameSelector[]>(Title, "worldName");
        Title.OnWorldNameShufflePressed();
        string next = SettingsScene.Text(SettingsScene.Get<UILocLabelBase>(columns[0], "nextLabel"));
        string prev = SettingsScene.Text(SettingsScene.Get<UILocLabelBase>(columns[2], "prevLabel"));
        columns[0].ScrollUp();
        columns[2].ScrollDown();
        Title.OnWorldNameChanged();
        Assert.Equal(next, columns[0].Value);
        Assert.Equal(prev, columns[2].Value);
        string shown = columns[0].Value + " " + columns[1].Value + " " + columns[2].Value;
        Assert.Equal(shown, SettingsScene.Get<TMPro.TextMeshProUGUI>(Title, "tmpWorldName").text);

        Title.CreateNewWorldPressed();
        Boot.RunToMainMenu();

        string worldId = GameMaster.PlayFabManager.LoginDetails.worldId;
        Assert.Equal(shown.Replace(" ", ""), PlayFabServerStandIn.FindPlayer(worldId).DisplayName);
        Assert.False(TitleObject("createRoot").activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void WorldNameWheelsWrapAround()
    {
        AccountScene.Launch();
        Title.OnTapToPlayPressed();
        UI_WorldNameSelector column = SettingsScene.Get<UI_WorldNameSelector[]>(Title, "worldName")[1];
        string first = column.Value;
        int count = SettingsScene.Get<string[]>(column, "options").Length;

        for (int i = 0; i < count; i++)
            column.ScrollUp();
        Assert.Equal(first, column.Value);
        for (int i = 0; i < count; i++)
            column.ScrollDown();
        Assert.Equal(first, column.Value);
    }

    [Fact]
    public void ImportAWorldByItsId()
    {
        string worldId = NewWorldAndRelaunch();
        GameMaster.PlayFabManager.SetLoginDetails(null);
        Assert.True(NewWorldOffered());

        Title.OnImportWorldPressed();
        Assert.True(TitleObject("importRoot").activeSelf);
        SettingsScene.Get<UnityEngine.UI.InputField>(Title, "importInput").text = worldId;
        Title.OnImportWorldConfirmPressed();
        EngineHost.Run(0.5f);

        Assert.Equal(worldId, GameMaster.PlayFabManager.LoginDetails.worldId);
        Assert.False(TitleObject("importRoot").activeSelf);
        Assert.True(TitleObject("tapToPlayHierarchy").activeSelf);
        Assert.Equal(PlayFabServerStandIn.FindPlayer(worldId).DisplayName, TitleLabel("playerNameLabel"));
        Assert.False(NewWorldOffered());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ImportOfAnUnknownIdIsRefused()
    {
        AccountScene.Launch();
        Title.OnImportWorldPressed();
        SettingsScene.Get<UnityEngine.UI.InputField>(Title, "importInput").text = "12345";
        Title.OnImportWorldConfirmPressed();
        EngineHost.Run(0.5f);

        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        Assert.True(TitleObject("importRoot").activeSelf);
        Assert.NotNull(AccountScene.Showing(Popup.PopupIDs.NetworkError));
    }

    [Fact]
    public void ForgetAWorldOnceItsIdIsTyped()
    {
        string worldId = NewWorldAndRelaunch();

        Title.ForgetWorldPressed();
        Popup popup = AccountScene.Showing(Popup.PopupIDs.ForgetWorld);
        UnityEngine.UI.InputField input = SettingsScene.Get<UnityEngine.UI.InputField>(popup, "inputField");
        GameObject confirm = SettingsScene.Get<Popup.PopupButtonData>(popup, "confirmButton").button.gameObject;
        input.text = worldId.Substring(1);
        Assert.False(confirm.activeSelf);
        input.text = worldId;
        Assert.True(confirm.activeSelf);
        AccountScene.Tap(Popup.PopupIDs.ForgetWorld);
        EngineHost.Run(0.2f);

        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        Assert.False(TitleObject("worldSettingsRoot").activeSelf);
        Assert.True(NewWorldOffered());
        Assert.NotNull(PlayFabServerStandIn.FindPlayer(worldId));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void DeleteAWorld()
    {
        string worldId = NewWorldAndRelaunch();

        Title.DeleteWorldPressed();
        AccountScene.Tap(Popup.PopupIDs.YesNo);
        EngineHost.Run(0.5f);

        Assert.Null(PlayFabServerStandIn.FindPlayer(worldId));
        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        Assert.False(TitleObject("worldSettingsRoot").activeSelf);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheDemoWorldCannotBeDeleted()
    {
        AccountScene.Launch();
        Title.ViewWorld(PlayFabManager.DemoWorldDetails);

        Title.DeleteWorldPressed();

        Popup popup = AccountScene.Showing(Popup.PopupIDs.Default);
        Assert.Equal((int)LocIDs.Title_CantDeleteDemoWorld, SettingsScene.Get<UILocLabelBase>(popup, "messageText").csvLineNo);
        Assert.Null(AccountScene.Showing(Popup.PopupIDs.YesNo));
        Assert.NotNull(PlayFabServerStandIn.FindPlayer(PlayFabManager.DemoWorldDetails.worldId));
    }

    [Fact]
    public void PlayTheDemoWorld()
    {
        Boot.NewWorld();
        SettingsScene.Settings().LoadDemoWorld();
        RunToTitle();
        Assert.Equal("DEMOWORLD", TitleLabel("playerNameLabel"));

        Title.LoadDemoWorld();
        Boot.RunToMainMenu();

        Assert.Equal(PlayFabManager.DemoWorldDetails.worldId, GameMaster.PlayFabManager.LoginDetails.worldId);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ShowMyWorldId()
    {
        Boot.NewWorld();
        AccountScene.AddPopupButtons();

        SettingsScene.Settings().TransferWorld();

        Popup_WorldID popup = (Popup_WorldID)AccountScene.Showing(Popup.PopupIDs.WorldID);
        Assert.Equal(GameMaster.PlayFabManager.LoginDetails.worldId, SettingsScene.Text(popup.worldIDLabel));
        AccountScene.Tap(Popup.PopupIDs.WorldID);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Popups));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void DeleteTheAccountAndReset()
    {
        Boot.NewWorld();
        string worldId = GameMaster.PlayFabManager.LoginDetails.worldId;
        PlayerPrefs.SetInt("HapticsEnabled", 1);

        SettingsScene.Settings().DeletePlayerPrefs();
        RunToTitle();

        Assert.Null(PlayFabServerStandIn.FindPlayer(worldId));
        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        Assert.False(PlayerPrefs.HasKey("HapticsEnabled"));
        Assert.False(Directory.Exists(SaveDataHandler.SaveDataDirectory));
        Assert.True(NewWorldOffered());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AFailedAccountDeleteIsTriedFiveTimesThenShown()
    {
        Boot.NewWorld();
        AccountScene.AddPopupButtons();
        GameMaster.PlayFabManager.DeleteAccount(null, null);
        EngineHost.Run(0.2f);
        int errorsShown = 0;
        HatchiErrorUtils.OnErrorShown += () => errorsShown++;

        SettingsScene.Settings().DeletePlayerPrefs();
        EngineHost.Run(1f);

        // Each failed call shows the network error (PlayFabManager), and the fifth is shown again.
        Assert.Equal(6, errorsShown);
        Assert.NotNull(AccountScene.Showing(Popup.PopupIDs.NetworkError));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
    }

    [Fact]
    public void FactoryResetForgetsTheWorld()
    {
        Boot.NewWorld();
        string worldId = GameMaster.PlayFabManager.LoginDetails.worldId;

        SettingsScene.Settings().FactoryReset();
        RunToTitle();

        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        Assert.NotNull(PlayFabServerStandIn.FindPlayer(worldId));
        Assert.True(NewWorldOffered());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ReturnToTitleKeepsTheWorld()
    {
        Boot.NewWorld();
        AccountScene.AddPopupButtons();
        string worldId = GameMaster.PlayFabManager.LoginDetails.worldId;

        SettingsScene.Settings().ReturnToTitle();
        AccountScene.Tap(Popup.PopupIDs.YesNo);
        RunToTitle();

        Assert.Equal(worldId, GameMaster.PlayFabManager.LoginDetails.worldId);
        Assert.False(NewWorldOffered());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void EscapeClosesTheOpenPanelThenQuits()
    {
        AccountScene.Launch();
        Title.OnTapToPlayPressed();

        PressEscape();
        Assert.False(TitleObject("createRoot").activeSelf);
        Assert.Null(AccountScene.Showing(Popup.PopupIDs.YesNo));

        PressEscape();
        AccountScene.Tap(Popup.PopupIDs.YesNo);
        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void MaintenanceOrAnUnsupportedVersionQuits(bool _maintenance, bool _versionSupported)
    {
        AccountScene.Launch();

        GameMaster.instance.OnPlayFabLoggedIn(new CheckInitialVersion { isMaintenenceInProgress = _maintenance, isVersionSupported = _versionSupported });
        Popup popup = AccountScene.Showing(Popup.PopupIDs.Default);
        LocIDs title = _maintenance ? LocIDs.Popup_Maintenence_Title : LocIDs.Error_UnsupportedVersion_Title;
        Assert.Equal((int)title, SettingsScene.Get<UILocLabelBase>(popup, "titleText").csvLineNo);
        AccountScene.Tap(Popup.PopupIDs.Default);

        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(0, Debug.ErrorCount);
    }

    static void PressEscape()
    {
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
    }
}
