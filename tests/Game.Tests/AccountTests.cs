using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using PlayFab.Server;
using UnityEngine;
using Xunit;
using static Scene;

/// <summary>
/// The account jobs of the title screen and the settings: create, import, view, forget and delete
/// a world, the demo world, the world ID, delete and reset, factory reset, return to title, quit.
/// </summary>
public class AccountTests : GameTest
{
    static UI_TitleScreen Title { get { return UIMaster.TitleScreen; } }

    static GameObject TitleObject(string _field)
    {
        return Get<GameObject>(Title, _field);
    }

    static string TitleLabel(string _field)
    {
        return Text(Get<UILocLabelBase>(Title, _field));
    }

    /// <summary>The title screen offers a new world (no world is selected) instead of resuming one.</summary>
    static bool NewWorldOffered()
    {
        // Only the first object of each array is checked, and both must agree, so a screen that is
        // only half switched counts as not offering a new world.
        return Get<GameObject[]>(Title, "enableOnNoAccounts")[0].activeSelf
            && !Get<GameObject[]>(Title, "disableOnNoAccounts")[0].activeSelf;
    }

    /// <summary>Runs while the Base scene reloads, then checks the title screen is up.</summary>
    static void RunToTitle()
    {
        // The Base scene reload must finish inside this one run; the SplashScreen panel being up
        // and MainMenu being down is how the title state is told apart from the game.
        EngineHost.Run(1f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.SplashScreen));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
    }

    /// <summary>Creates a world (or plays on in the one running), closes the app and opens it again on the title screen.</summary>
    static string NewWorldAndRelaunch(bool _create = true)
    {
        if (_create)
            Boot.NewWorld();
        // The ID is read while the world still runs so that the caller can compare it with what
        // the relaunched app shows.
        string worldId = WorldId;
        // Quit ends the session first, Reset then discards the host's state, and Launch starts
        // afresh on the title screen, which must then find the world on its own.
        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Launch();
        return worldId;
    }

    [Fact]
    public void TitleScreenShowsTheRememberedWorld()
    {
        // A first session with a second of play; the next sign-in hears its play time.
        Stopwatch firstSession = Stopwatch.StartNew();
        Boot.NewWorld();
        // A real sleep, because play time is counted in clock ticks; the stopwatch spans it and so
        // gives the test an upper bound.
        Thread.Sleep(1000);
        EngineHost.Quit();
        firstSession.Stop();
        EngineHost.Reset();
        // A second session resumes the world and is then relaunched with no new world made, so the
        // third launch's sign-in reports the play time.
        Boot.Resume();
        string worldId = NewWorldAndRelaunch(false);
        string worldName = PlayFabServerStandIn.FindPlayer(worldId).DisplayName;

        Assert.Equal(worldId, WorldId);
        Assert.Equal(worldName, TitleLabel("playerNameLabel"));
        Assert.True(TitleObject("worldSettingsRoot").activeSelf);
        Assert.Contains(worldId, TitleLabel("worldDetailsText"));
        // LoginDetails.playTime is in ticks; for example, if firstSession took 1.3 s, any reported
        // time from 1.0 s to 1.3 s passes.
        TimeSpan played = TimeSpan.FromTicks(GameMaster.PlayFabManager.LoginDetails.playTime);
        Assert.InRange(played, TimeSpan.FromSeconds(1), firstSession.Elapsed);
        // TimeSpan.ToString() gives the constant format, for example "00:00:01.2500000" for 1.25
        // s, and the details label must contain exactly that text.
        Assert.Contains(played.ToString(), TitleLabel("worldDetailsText"));
        Assert.False(NewWorldOffered());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void CreateANewWorldWithTheChosenName()
    {
        Boot.Launch();
        // With no world remembered, tap to play opens the create panel in place of the tap-to-play
        // hierarchy.
        Title.OnTapToPlayPressed();
        Assert.True(TitleObject("createRoot").activeSelf);
        Assert.False(TitleObject("tapToPlayHierarchy").activeSelf);

        UI_WorldNameSelector[] columns = Get<UI_WorldNameSelector[]>(Title, "worldName");
        Title.OnWorldNameShufflePressed();
        // The neighbouring labels are read after the shuffle and before scrolling, so the checks
        // show that ScrollUp brings in the name shown as next and ScrollDown brings in the one
        // shown as previous.
        string next = Text(Get<UILocLabelBase>(columns[0], "nextLabel"));
        string prev = Text(Get<UILocLabelBase>(columns[2], "prevLabel"));
        columns[0].ScrollUp();
        columns[2].ScrollDown();
        Title.OnWorldNameChanged();
        Assert.Equal(next, columns[0].Value);
        Assert.Equal(prev, columns[2].Value);
        // The displayed name joins the three column values with spaces.
        string shown = columns[0].Value + " " + columns[1].Value + " " + columns[2].Value;
        Assert.Equal(shown, Get<TMPro.TextMeshProUGUI>(Title, "tmpWorldName").text);

        Title.CreateNewWorldPressed();
        Boot.RunToMainMenu();

        string worldId = WorldId;
        // The server stores the name with its spaces removed, for example "Red Fox Hill" becomes
        // "RedFoxHill".
        Assert.Equal(shown.Replace(" ", ""), PlayFabServerStandIn.FindPlayer(worldId).DisplayName);
        Assert.False(TitleObject("createRoot").activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void WorldNameWheelsWrapAround()
    {
        Boot.Launch();
        Title.OnTapToPlayPressed();
        UI_WorldNameSelector column = Get<UI_WorldNameSelector[]>(Title, "worldName")[1];
        string first = column.Value;
        int count = Get<string[]>(column, "options").Length;

        // Scrolling once per option in either direction must land back on the starting value; with
        // five options, five ScrollUp calls return to the first.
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
        // Clearing the login forgets the world locally while the server still holds its player, so
        // the title offers a new world and the import has something to find.
        GameMaster.PlayFabManager.SetLoginDetails(null);
        Assert.True(NewWorldOffered());

        Title.OnImportWorldPressed();
        Assert.True(TitleObject("importRoot").activeSelf);
        Get<UnityEngine.UI.InputField>(Title, "importInput").text = worldId;
        Title.OnImportWorldConfirmPressed();
        // Half a unit of run time lets the server lookup answer before the results are checked.
        EngineHost.Run(0.5f);

        Assert.Equal(worldId, WorldId);
        Assert.False(TitleObject("importRoot").activeSelf);
        Assert.True(TitleObject("tapToPlayHierarchy").activeSelf);
        Assert.Equal(PlayFabServerStandIn.FindPlayer(worldId).DisplayName, TitleLabel("playerNameLabel"));
        Assert.False(NewWorldOffered());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ImportOfAnUnknownIdIsRefused()
    {
        Boot.Launch();
        Title.OnImportWorldPressed();
        Get<UnityEngine.UI.InputField>(Title, "importInput").text = "12345";
        Title.OnImportWorldConfirmPressed();
        EngineHost.Run(0.5f);

        // A refused import signs nobody in, keeps the import panel open and shows the network
        // error popup.
        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        Assert.True(TitleObject("importRoot").activeSelf);
        Assert.NotNull(ShownPopup(Popup.PopupIDs.NetworkError));
    }

    [Fact]
    public void ForgetAWorldOnceItsIdIsTyped()
    {
        string worldId = NewWorldAndRelaunch();

        Title.ForgetWorldPressed();
        Popup popup = ShownPopup(Popup.PopupIDs.ForgetWorld);
        UnityEngine.UI.InputField input = Get<UnityEngine.UI.InputField>(popup, "inputField");
        GameObject confirm = Get<Popup.PopupButtonData>(popup, "confirmButton").button.gameObject;
        // One character short keeps the confirm button hidden; only the full ID reveals it.
        input.text = worldId.Substring(1);
        Assert.False(confirm.activeSelf);
        input.text = worldId;
        Assert.True(confirm.activeSelf);
        TapPopup(Popup.PopupIDs.ForgetWorld);
        EngineHost.Run(0.2f);

        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        Assert.False(TitleObject("worldSettingsRoot").activeSelf);
        Assert.True(NewWorldOffered());
        // Forgetting only clears the local login: the server player remains, unlike in
        // DeleteAWorld.
        Assert.NotNull(PlayFabServerStandIn.FindPlayer(worldId));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void DeleteAWorld()
    {
        string worldId = NewWorldAndRelaunch();

        Title.DeleteWorldPressed();
        TapPopup(Popup.PopupIDs.YesNo);
        EngineHost.Run(0.5f);

        Assert.Null(PlayFabServerStandIn.FindPlayer(worldId));
        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        Assert.False(TitleObject("worldSettingsRoot").activeSelf);
        // The spinning blocker shown during the delete must be gone once it completes.
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheDemoWorldCannotBeDeleted()
    {
        Boot.Launch();
        // Selects the demo world on the title screen without creating or importing anything.
        Title.ViewWorld(PlayFabManager.DemoWorldDetails);

        Title.DeleteWorldPressed();

        Popup popup = ShownPopup(Popup.PopupIDs.Default);
        // Both the ID the label was given and the text it resolved to are checked.
        Assert.Equal((int)LocIDs.Title_CantDeleteDemoWorld, Get<UILocLabelBase>(popup, "messageText").csvLineNo);
        Assert.Equal("Title Cant Delete Demo World", Text(Get<UILocLabelBase>(popup, "messageText")));
        // No yes/no confirmation is offered, so the demo world can't be deleted by accident.
        Assert.Null(ShownPopup(Popup.PopupIDs.YesNo));
        Assert.NotNull(PlayFabServerStandIn.FindPlayer(PlayFabManager.DemoWorldDetails.worldId));
    }

    [Fact]
    public void PlayTheDemoWorld()
    {
        Boot.NewWorld();
        // Loading the demo world from the settings returns to the title, which then names it.
        Settings().LoadDemoWorld();
        RunToTitle();
        Assert.Equal("DEMOWORLD", TitleLabel("playerNameLabel"));

        Title.LoadDemoWorld();
        Boot.RunToMainMenu();

        Assert.Equal(PlayFabManager.DemoWorldDetails.worldId, WorldId);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ShowMyWorldId()
    {
        Boot.NewWorld();

        // TransferWorld is the settings entry that shows the world ID popup.
        Settings().TransferWorld();

        Popup_WorldID popup = (Popup_WorldID)ShownPopup(Popup.PopupIDs.WorldID);
        Assert.Equal(WorldId, Text(popup.worldIDLabel));
        TapPopup(Popup.PopupIDs.WorldID);
        // Tapping the popup closes the whole Popups panel.
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Popups));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void DeleteTheAccountAndReset()
    {
        Boot.NewWorld();
        string worldId = WorldId;
        // A preference is set here so that the test can see that preferences are wiped.
        PlayerPrefs.SetInt("HapticsEnabled", 1);

        Settings().DeletePlayerPrefs();
        RunToTitle();

        Assert.Null(PlayFabServerStandIn.FindPlayer(worldId));
        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        Assert.False(PlayerPrefs.HasKey("HapticsEnabled"));
        // The local save folder is removed as well as the server account.
        Assert.False(Directory.Exists(SaveDataHandler.SaveDataDirectory));
        Assert.True(NewWorldOffered());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AFailedAccountDeleteIsTriedFiveTimesThenShown()
    {
        Boot.NewWorld();
        // The account is deleted directly first, with no callbacks, so that the delete started
        // from the settings afterwards is made to fail.
        GameMaster.PlayFabManager.DeleteAccount(null, null);
        EngineHost.Run(0.2f);
        int errorsShown = 0;
        // The counter is attached only after the first delete has run, so only the failures of the
        // settings delete are counted.
        HatchiErrorUtils.OnErrorShown += () => errorsShown++;

        Settings().DeletePlayerPrefs();
        EngineHost.Run(1f);

        // Each failed call shows the network error (PlayFabManager), and the fifth is shown again.
        Assert.Equal(6, errorsShown);
        Assert.NotNull(ShownPopup(Popup.PopupIDs.NetworkError));
        // A failed delete leaves the player in the game rather than returning to the title.
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
    }

    [Fact]
    public void FactoryResetForgetsTheWorld()
    {
        Boot.NewWorld();
        string worldId = WorldId;

        Settings().FactoryReset();
        RunToTitle();

        Assert.Null(GameMaster.PlayFabManager.LoginDetails);
        // A factory reset forgets the world locally but, unlike a delete, keeps the server player.
        Assert.NotNull(PlayFabServerStandIn.FindPlayer(worldId));
        Assert.True(NewWorldOffered());
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ReturnToTitleKeepsTheWorld()
    {
        WorldScene.NewWorld();
        string worldId = WorldId;
        UIMaster.StoreScreen.OpenOnTab(UI_Store.Tabs.Buildings);
        // One step lets the opened store tab build its buttons before one is looked up.
        EngineHost.Step();
        EconomyScene.ButtonFor("S1_Forest_House").Purchase();
        UIMaster.StoreScreen.AcceptPurchasePressed();
        EconomyScene.RunUntilIdle();
        TapPopup(Popup.PopupIDs.PurchaseSuccessful);
        WorldScene.DragFromBuildMenu(WorldScene.Owned("S1_Forest_House"), WorldScene.FirstPlotCentre, UI_InvSelection.Tabs.Buildings);
        UIMaster.InvSelection.HideInventory();
        // Left with the daily reward offered: its screen is torn down with the rest.
        Assert.True(UI_DailyLogin.CheckAndGiveDailyReward());

        Settings().ReturnToTitle();
        // Returning to the title asks for a yes/no confirmation first.
        TapPopup(Popup.PopupIDs.YesNo);
        RunToTitle();

        // The Base scene is loaded again alone, and the world is still remembered.
        Assert.Equal(SceneHandlingManager.Scenes.None, SceneHandlingManager.CurrentScene);
        // The outdoor world scene must be unloaded, not merely hidden.
        Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Outdoor").isLoaded);
        Assert.Equal(worldId, WorldId);
        Assert.False(NewWorldOffered());

        // Played again without a relaunch: the placed item's prefab outlived the scenes.
        Title.OnTapToPlayPressed();
        Boot.RunToMainMenu();
        // Exactly one placed item must exist, and it must be the house bought and placed above.
        Assert.Equal("S1_Forest_House", Assert.Single(GameMaster.PlacementManager.AllPlacedItems).InvItem.ItemInfo.ItemId);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void EscapeClosesTheOpenPanelThenQuits()
    {
        Boot.Launch();
        Title.OnTapToPlayPressed();

        // The first Escape only closes the create panel, without asking to quit.
        PressEscape();
        Assert.False(TitleObject("createRoot").activeSelf);
        Assert.Null(ShownPopup(Popup.PopupIDs.YesNo));

        PressEscape();
        // The second Escape, with nothing left open, asks to quit; confirming requests the quit
        // from the host.
        TapPopup(Popup.PopupIDs.YesNo);
        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>The server's title data with one value set (a copy of its data folder), while the action runs.</summary>
    void WithTitleData(string _key, string _value, System.Action _action)
    {
        string served = PlayFabServerStandIn.DataFolder;
        // The copy goes under the test's dataPath, so the served folder is never written to.
        string folder = Path.Combine(dataPath, "PlayFabData");
        Directory.CreateDirectory(folder);
        // File.Copy without overwrite throws if a file of that name is already there, so this
        // helper runs at most once for each dataPath.
        foreach (string file in Directory.GetFiles(served))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        JObject titleData = JObject.Parse(File.ReadAllText(Path.Combine(folder, "TitleData.json")));
        // The value is stored as a JSON string, so "true" is written in quotes and not as a
        // boolean.
        titleData[_key] = _value;
        File.WriteAllText(Path.Combine(folder, "TitleData.json"), titleData.ToString());
        // The server reads from the copy only until the action ends; finally restores the folder
        // even when an assertion fails.
        PlayFabServerStandIn.DataFolder = folder;
        try { _action(); }
        finally { PlayFabServerStandIn.DataFolder = served; }
    }

    [Theory]
    [InlineData("Maintenance", "true", LocIDs.Popup_Maintenence_Title)]
    [InlineData("LowestSupportedDataVersion", "0.1", LocIDs.Error_UnsupportedVersion_Title)]
    public void MaintenanceOrAnUnsupportedVersionQuits(string _key, string _value, LocIDs _title)
    {
        WithTitleData(_key, _value, () =>
        {
            Boot.Launch();
            Title.OnTapToPlayPressed();
            Title.CreateNewWorldPressed();
            // RunUntil returns false if no Default popup has appeared within 10, which fails the
            // test there and not in a later step.
            Assert.True(EngineHost.RunUntil(() => ShownPopup(Popup.PopupIDs.Default) != null, 10f));

            // The popup's title tells maintenance apart from an unsupported version, following
            // each InlineData row.
            Assert.Equal((int)_title, Get<UILocLabelBase>(ShownPopup(), "titleText").csvLineNo);
            TapPopup(Popup.PopupIDs.Default);
            Assert.True(EngineHost.QuitRequested);
            // Creating the world is stopped before the game reaches its main menu.
            Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
            Assert.Equal(0, Debug.ErrorCount);
        });
    }

    static void PressEscape()
    {
        // The key is held for one step and then released for another, so each call makes one
        // separate press.
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
    }
}
