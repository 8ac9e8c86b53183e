/*
 * Exercises the settings screen and the game systems behind it, each test booting a world and
 * acting as a player or a scene object would. The language and audio tests quit and reset the
 * engine to show that choices are saved and reloaded on the next launch. The sync tests add
 * currency, pause the engine so the event queue is sent, and compare the client's balances with
 * the server's player record. The tutorial tests jump between FTUE screens with
 * CompleteAllScreensTo and press the button each screen waits for, then check the bookmarks the
 * server stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClockStone;
using MoreMountains.NiceVibrations;
using PlayFab.Server;
using SwrveUnity;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;
using static BaseScene;
using static Scene;
using Scenes = SceneHandlingManager.Scenes;
using Screens = FTUE_Consts.ScreenLabels;

/// <summary>
/// Settings and the game's plumbing: language, sound and haptics, the FAQ behind the parental gate,
/// saving and syncing the event queue, changing scene, and the tutorial's steps.
/// </summary>
public class SettingsTests : GameTest
{
    static PanelManager Panels { get { return PanelManager.Instance; } }

    // ---- change language ----

    [Fact]
    public void ChangingLanguageRefreshesLabelsAndIsKept()
    {
        Boot.NewWorld();
        // The label shows the current language's own name, which makes it a direct read of which
        // language is active.
        UILocLabelBase label = SettingsScene.TranslatedLabel(LocIDs.Current_Language_Name);
        LocNotifier flags = new GameObject("Flags").AddComponent<LocNotifier>();
        // One step lets the new label take its first text before it is read.
        EngineHost.Step();
        Assert.Equal("English", Text(label));

        // English is followed by French in the language order.
        flags.ChangeToNextLanguage();
        Assert.Equal(LocLanguages.French, LocManager.instance.currentLanguage);
        Assert.Equal("Français", Text(label));

        flags.ChangeLanguage((int)LocLanguages.Japanese);
        // Changing by index refreshes existing labels without another step.
        Assert.Equal("日本語", Text(label));
        Assert.Equal(0, Debug.ErrorCount);

        // Saved at once: the next launch starts in the chosen language.
        EngineHost.Reset();
        Boot.Launch();
        Assert.Equal(LocLanguages.Japanese, LocManager.instance.currentLanguage);
    }

    [Fact]
    public void LanguageStepsWrapAroundBothEnds()
    {
        Boot.Launch();
        LocNotifier flags = new GameObject("Flags").AddComponent<LocNotifier>();

        // English is first in the order, so stepping back wraps to the last, Arabic, and stepping
        // forward from Arabic wraps back to English.
        flags.ChangeToPreviousLanguage();
        Assert.Equal(LocLanguages.Arabic, LocManager.instance.currentLanguage);

        flags.ChangeToNextLanguage();
        Assert.Equal(LocLanguages.English, LocManager.instance.currentLanguage);
    }

    // ---- music, sound and haptics ----

    [Fact]
    public void MusicSoundAndHapticsTogglesAreKeptBetweenRuns()
    {
        Boot.NewWorld();
        UI_Settings settings = Settings();
        Panels.EnableScreen(PanelID.Settings);
        Assert.False(Get<GameObject>(settings, "musicMutedHierarchy").activeSelf);
        Assert.True(Get<GameObject>(settings, "hapticsMutedHierarchy").activeSelf);   // haptics start off

        settings.ToggleMusic();
        settings.ToggleSFX();
        // Haptics are switched through the button's click event, while music and sound use the
        // toggle methods directly.
        Get<SuperButton>(settings, "hapticsButton").onClick.Invoke();

        Assert.False(GameMaster.AudioMixerControl.IsMusicEnabled());
        Assert.False(GameMaster.AudioMixerControl.IsSFXEnabled());
        Assert.True(Haptics.AreHapticsEnabled());
        Assert.True(Get<GameObject>(settings, "musicMutedHierarchy").activeSelf);
        Assert.True(Get<GameObject>(settings, "sfxMutedHierarchy").activeSelf);
        Assert.False(Get<GameObject>(settings, "hapticsMutedHierarchy").activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
        // A muted channel sits at -80 dB in the mixer; unmuted it is 0 dB, as the last lines show.
        Assert.Equal(-80f, MixerVolume("MusicVolume"));
        Assert.Equal(-80f, MixerVolume("SFXVolume"));

        // The main menu shown again keeps both silent.
        Panels.DisableScreenInstant(PanelID.MainMenu);
        Panels.EnableScreenInstant(PanelID.MainMenu);
        Assert.Equal(-80f, MixerVolume("MusicVolume"));
        Assert.Equal(-80f, MixerVolume("SFXVolume"));

        // The next run shows the same choices, and the mixer starts silent.
        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Launch();
        Assert.Equal(-80f, MixerVolume("MusicVolume"));
        Assert.Equal(-80f, MixerVolume("SFXVolume"));
        settings = Settings();
        Panels.EnableScreen(PanelID.Settings);
        Assert.True(Get<GameObject>(settings, "musicMutedHierarchy").activeSelf);
        Assert.True(Get<GameObject>(settings, "sfxMutedHierarchy").activeSelf);
        Assert.False(Get<GameObject>(settings, "hapticsMutedHierarchy").activeSelf);

        // Only music is switched back, so its volume returns to 0 dB while sound stays at -80 dB.
        settings.ToggleMusic();
        Assert.Equal(0f, MixerVolume("MusicVolume"));
        Assert.Equal(-80f, MixerVolume("SFXVolume"));
    }

    /// <summary>A volume of the game's audio mixer, in decibels.</summary>
    static float MixerVolume(string _parameter)
    {
        // GetFloat returns false when the mixer has no such exposed parameter, so the assert stops
        // the test from reading an unset value.
        Assert.True(Get<AudioMixer>(GameMaster.AudioMixerControl, "mixer").GetFloat(_parameter, out float volume));
        return volume;
    }

    [Fact]
    public void HapticsArePlayedOnlyWhileSwitchedOn()
    {
        Boot.Launch();
        UI_Settings settings = Settings();
        Panels.EnableScreen(PanelID.Settings);

        // Logged collects what is written to the log while the action runs; haptics start off, so
        // nothing is logged.
        Assert.DoesNotContain("Haptic:", Logged(() => Haptics.Play(HapticTypes.Success)));
        // Each toggle flips the setting, so the second one switches haptics off again.
        settings.ToggleHaptics();
        Assert.Contains("Haptic: Success", Logged(() => Haptics.Play(HapticTypes.Success)));
        settings.ToggleHaptics();
        Assert.DoesNotContain("Haptic:", Logged(() => Haptics.Play(HapticTypes.Success)));
    }

    // ---- FAQ behind the parental gate, privacy, terms and release notes ----

    [Fact]
    public void FaqOpensPastTheParentalGate()
    {
        Boot.NewWorld();
        UI_Settings settings = Settings();
        UI_ParentalGate gate = UIMaster.ParentalGate;
        Panels.EnableScreen(PanelID.Settings);

        settings.ShowFAQs();
        // The FAQ is not opened directly but asks for the parental gate first.
        Assert.True(Panels.IsScreenEnabled(PanelID.ParentalGate));

        // A birth year 30 years back passes the gate, and the FAQ opening shows only as a log
        // line.
        string log = Logged(() => EnterYear(DateTime.Now.Year - 30));
        Assert.Contains("Helpshift: would open the FAQ list", log);
        EngineHost.Run(0.5f);
        Assert.False(Panels.IsScreenEnabled(PanelID.ParentalGate));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void ParentalGatePassesOnlyFromThirteenAndLocksTheKeypadOnAWrongYear()
    {
        Boot.Launch();
        UI_ParentalGate gate = UIMaster.ParentalGate;
        CanvasGroup keypad = Get<CanvasGroup>(gate, "keypadCanvasGroup");
        int passed = 0;
        gate.Show(() => passed++);

        // Age is taken from the year alone: 12 years back is refused, and the keypad stays locked
        // while the refusal plays.
        EnterYear(DateTime.Now.Year - 12);
        Assert.Equal(0, passed);
        Assert.True(Panels.IsScreenEnabled(PanelID.ParentalGate));
        Assert.False(keypad.interactable);
        // A refused entry clears the digits, shown by the first one reading as an underscore.
        Assert.Equal("_", Text(Get<UILocLabelBase[]>(gate, "digitLabels")[0]));

        EngineHost.Run(1f);   // the refusal's wobble plays out
        Assert.True(keypad.interactable);
        // Exactly 13 years back passes, so the limit includes 13.
        EnterYear(DateTime.Now.Year - 13);
        Assert.Equal(1, passed);
    }

    [Fact]
    public void ClosingTheParentalGateDropsItsAction()
    {
        Boot.Launch();
        UI_ParentalGate gate = UIMaster.ParentalGate;
        int passed = 0;

        gate.Show(() => passed++);
        // Closing the gate must discard the pending action, not keep it for the next pass.
        Get<SuperButton>(gate, "closeButton").onClick.Invoke();
        EngineHost.Run(0.5f);
        Assert.False(Panels.IsScreenEnabled(PanelID.ParentalGate));

        // The gate is shown again with no action, so a later pass cannot run the dropped one.
        gate.Show();
        EnterYear(DateTime.Now.Year - 30);
        Assert.Equal(0, passed);
    }

    [Fact]
    public void PrivacyTermsAndReleaseNotesShowTheirPopups()
    {
        Boot.NewWorld();
        UI_Settings settings = Settings();
        Panels.EnableScreen(PanelID.Settings);

        settings.ShowPrivacy();
        Assert.Equal(Popup.PopupIDs.PrivacyPolicy, ShownPopup().popupId);
        // Privacy and terms popups are checked by the localisation id of their message.
        Assert.Equal(LocIDs.Privacy_Policy, PopupMessage());
        // Each popup is confirmed before the next is requested; otherwise the next would be queued
        // behind it.
        Panels.popupManager.PopupConfirmed();

        settings.ShowTerms();
        Assert.Equal(Popup.PopupIDs.TermsOfService, ShownPopup().popupId);
        Assert.Equal(LocIDs.Terms_Of_Service, PopupMessage());
        Panels.popupManager.PopupConfirmed();

        settings.ShowReleaseNotes();
        Popup notes = ShownPopup();
        Assert.Equal(Popup.PopupIDs.ReleaseNotes, notes.popupId);
        // Release notes are checked by their text, since their message is not a single
        // localisation id.
        Assert.StartsWith("Release notes", Text(Get<UILocLabelBase>(notes, "messageText")));
        Assert.True(Panels.IsScreenEnabled(PanelID.Popups));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheTitleShowsTheReleaseNotesOnceAVersionAndOnItsButton()
    {
        // The first launch shows them; Boot closes them with their button, as a player would.
        Boot.Launch();
        // Inactive popups are included because Boot has already closed the release notes by this
        // point.
        Popup notes = UIMaster.PopupManager.GetComponentsInChildren<Popup>(true).First(p => p.popupId == Popup.PopupIDs.ReleaseNotes);
        Assert.StartsWith("Release notes", Text(Get<UILocLabelBase>(notes, "messageText")));
        Assert.Null(ShownPopup());

        // Closed, they don't show again at the next launch of this version.
        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Launch();
        notes = UIMaster.PopupManager.GetComponentsInChildren<Popup>(true).First(p => p.popupId == Popup.PopupIDs.ReleaseNotes);
        // The label was never filled this launch, which shows the notes were not shown again for
        // this version.
        Assert.DoesNotContain("Release notes", Text(Get<UILocLabelBase>(notes, "messageText")));   // never shown

        // The title screen's button shows them on demand, reusing the same popup object.
        UIMaster.TitleScreen.ShowReleaseNotes();
        Assert.Same(notes, ShownPopup(Popup.PopupIDs.ReleaseNotes));
        Assert.StartsWith("Release notes", Text(Get<UILocLabelBase>(notes, "messageText")));
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- save and sync ----

    [Fact]
    public void PausingSendsTheQueuedEventsToTheServer()
    {
        Boot.NewWorld();
        // The server's coin balance is read before the change so the expectation is relative to
        // it.
        int coins = PlayFabServerStandIn.FindPlayer(WorldId).VirtualCurrency["CO"];
        CurrencyManager.AddItem(Currency.Coins, CurrencyManager.CurrencyModifyReasons.Debug, 50);
        // Adding coins only queues an event; nothing has reached the server yet.
        Assert.NotEmpty(QueuedEvents);

        // Pausing the engine triggers the save, which sends the queue; half a second lets the
        // answers come back.
        EngineHost.Pause(true);
        EngineHost.Run(0.5f);

        // Client: the queue is empty, every event answered, and Executed ran (the tutorial
        // bookmark's Executed hands the server's answer to analytics, which the save sends too).
        Assert.Empty(QueuedEvents);
        // The pending dictionary is read from PlayFabManager's own field, so events sent but not
        // yet answered would also fail the test.
        Assert.Empty(Get<Dictionary<string, PlayFabEvent>>(GameMaster.PlayFabManager, "pendingEvents"));
        Assert.Contains(SwrveComponent.Instance.SDK.sentEvents, e => e.Key.EndsWith(".FTUE.FTUE_Screen") && e.Value["bookmark"] == "WaitForLoadingScreen");
        Assert.Equal(coins + 50, CurrencyManager.GetItemCount(Currency.Coins));
        // Server: the coins and the bookmark are stored.
        ServerPlayer player = PlayFabServerStandIn.FindPlayer(WorldId);
        Assert.Equal(coins + 50, player.VirtualCurrency["CO"]);
        Assert.Contains("WaitForLoadingScreen", player.Ftue.bookmarks);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AnEventTheServerRefusesIsRevertedOnTheClient()
    {
        Boot.NewWorld();
        int coins = CurrencyManager.GetItemCount(Currency.Coins);
        // Subtracting coins + 10 leaves -10, for example 200 - 210, which the server refuses.
        CurrencyManager.AddItem(Currency.Coins, CurrencyManager.CurrencyModifyReasons.Debug, -(coins + 10));
        Assert.Equal(-10, CurrencyManager.GetItemCount(Currency.Coins));

        EngineHost.Pause(true);
        EngineHost.Run(0.5f);

        // After the refusal both server and client show the original balance, for example 200, and
        // not -10.
        Assert.Equal(coins, PlayFabServerStandIn.FindPlayer(WorldId).VirtualCurrency["CO"]);
        Assert.Equal(coins, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.DoesNotContain(QueuedEvents, e => e is PlayFabEvent_ModifyCurrency);   // the undo is not sent again
    }

    [Fact]
    public void ALongQueueIsSentWithoutWaitingForASave()
    {
        Boot.NewWorld();
        int coins = PlayFabServerStandIn.FindPlayer(WorldId).VirtualCurrency["CO"];

        // Each -1 is a separate event, 200 in all; the queue is sent on its own within half a
        // second, without a pause.
        for (int i = 0; i < 200; i++)
            CurrencyManager.AddItem(Currency.Coins, CurrencyManager.CurrencyModifyReasons.Debug, -1);
        EngineHost.Run(0.5f);

        Assert.True(PlayFabServerStandIn.FindPlayer(WorldId).VirtualCurrency["CO"] < coins);
        // Fewer than 200 events remain queued, so some were sent during the run.
        Assert.True(QueuedEvents.Count < 200);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- change scene ----

    [Fact]
    public void SwitchingSceneGoesThroughTheLoadingScreen()
    {
        Boot.NewWorld();
        SceneHandlerNotifier door = new GameObject("Door").AddComponent<SceneHandlerNotifier>();
        // The door's target scene is written into its field, and house data is set before the
        // interior is loaded.
        Set(door, "loadingScene", Scenes.Interior);
        PlacementManagerIndoor.HouseData.Init(7, 1, string.Empty);

        door.LoadScene();
        Assert.True(Panels.IsScreenEnabled(PanelID.LoadingScreen));
        // Both conditions must hold: the scene is current and the loading screen has closed.
        Assert.True(EngineHost.RunUntil(() => SceneHandlingManager.CurrentScene == Scenes.Interior
            && !Panels.IsScreenEnabled(PanelID.LoadingScreen), 5f));

        Assert.True(SceneManager.GetSceneByName("Interior").isLoaded);
        // Outdoor is unloaded, not just hidden behind Interior.
        Assert.False(SceneManager.GetSceneByName("Outdoor").isLoaded);
        Assert.Equal("Interior", SceneManager.GetActiveScene().name);
        Assert.True(AudioController.IsPlaying("Building_ArriveIndoor"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- tutorial steps ----

    [Fact]
    public void TheTutorialGoesOnThroughItsScreensObjectsAndKeepsTheMenuLockedUntilItEnds()
    {
        Boot.NewWorld();
        FTUEManager ftue = GameMaster.FTUEManager;
        UI_MainMenu menu = UIMaster.MainMenu;
        // During the tutorial the profile and achievements buttons are not interactable and the
        // offer button is hidden.
        SuperButton profile = Get<SuperButton>(menu, "btnProfile"), achievements = Get<SuperButton>(menu, "btnAchievements");
        GameObject offer = Get<SuperButton>(menu, "btnFPP").gameObject;
        EngineHost.Step();
        Assert.False(profile.interactable);
        Assert.False(achievements.interactable);
        Assert.False(offer.activeSelf);
        Assert.True(Get<SuperButton>(menu, "btnCodeScanning").interactable);   // the tutorial's first step

        // The main menu's prompt dresses the hatched pet; closing the customiser goes on.
        Give("S1_Draggle");
        ftue.CompleteAllScreensTo(Screens.WaitForCustomiseClose);
        Find(menu, "CustomisePet").GetComponent<SuperButton>().onClick.Invoke();
        Assert.True(Panels.IsScreenEnabled(PanelID.Customise));
        // Applying the customiser closes it, which completes its screen and moves on to
        // PlacingHouse.
        UIMaster.CustomiseScreen.Apply();
        EngineHost.Run(0.5f);
        Assert.Equal(Screens.PlacingHouse, ftue.CurrentScreen.screenLabel);
        Assert.False(Find(menu, "CustomisePet").activeSelf);

        // Once the house is being built the tutorial's prompt goes on; its core loop story shows
        // with its screen, and closing it goes on.
        ftue.CompleteAllScreensTo(Screens.HouseBuilt);
        // Single throws unless exactly one core loop notifier exists, including inactive ones.
        UI_CoreLoopNotifier coreLoop = Panels.GetComponentsInChildren<UI_CoreLoopNotifier>(true).Single();
        // The Continue button is a sibling of the notifier, found through the notifier's parent.
        Find(coreLoop.transform.parent, "Continue").GetComponent<SuperButton>().onClick.Invoke();
        Assert.Equal(Screens.SelectHouse, ftue.CurrentScreen.screenLabel);
        ftue.CompleteAllScreensTo(Screens.WaitForCoreLoopDismiss);
        Assert.True(Panels.IsScreenEnabled(PanelID.CoreLoopOverlay));
        // Hiding the overlay is what moves the tutorial past WaitForCoreLoopDismiss.
        UIMaster.CoreLoopOverlay.Hide();
        Assert.Equal(Screens.WaitForGoalSelection, ftue.CurrentScreen.screenLabel);

        // The minigames button goes on as it opens them; leaving them ends the tutorial.
        ftue.CompleteAllScreensTo(Screens.WaitForMinigameSelect_Open);
        Get<SuperButton>(menu, "btnMinigames").onClick.Invoke();
        EngineHost.Run(0.5f);
        Assert.True(Panels.IsScreenEnabled(PanelID.MiniGameSelect));
        Assert.Equal(Screens.WaitForMinigameSelect_ChooseGame, ftue.CurrentScreen.screenLabel);
        ftue.CompleteAllScreensTo(Screens.WaitForMinigameSelect_Close);
        // Leaving the minigame select through its back button completes the last screen and ends
        // the tutorial.
        Panels.GetComponentInChildren<UI_MinigameSelect>().BackButtonPressed();
        EngineHost.Run(0.5f);

        Assert.True(ftue.IsFTUECompleted);
        Assert.False(Panels.IsScreenEnabled(PanelID.FTUE));
        Assert.True(profile.interactable);
        Assert.True(achievements.interactable);
        Assert.True(offer.activeSelf);
        // Sync sends the queued bookmarks so the server's list is complete before it is compared.
        Sync();
        // Every screen in enum order but the first must be bookmarked, which shows no step was
        // skipped or stored twice.
        Assert.Equal(Enum.GetNames(typeof(Screens)).Skip(1), Server.Ftue.bookmarks);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void TheTutorialIsPickedUpWhereItWasLeft()
    {
        Boot.NewWorld();
        // Boot.NewWorld already passes the loading screen's step, so the first open screen is
        // ScanningFirstCode.
        Assert.Equal(Screens.ScanningFirstCode, GameMaster.FTUEManager.CurrentScreen.screenLabel);   // the loading screen's step is done
        GameMaster.FTUEManager.CompleteScreenIfMatching(Screens.ScanningFirstCode);
        // Syncing before the quit puts the completed bookmark on the server, which Resume then
        // reads.
        Sync();

        EngineHost.Quit();
        EngineHost.Reset();
        Boot.Resume();
        Assert.Equal(Screens.HatchingFirstEgg, GameMaster.FTUEManager.CurrentScreen.screenLabel);
    }

    [Fact]
    public void OnlyTheCurrentTutorialScreenIsCompleted()
    {
        Boot.NewWorld();
        FTUEManager ftue = GameMaster.FTUEManager;
        int queued = QueuedEvents.Count;

        // Both calls return false, one for a later screen and one for a completed one, and neither
        // queues an event.
        Assert.False(ftue.CompleteScreenIfMatching(Screens.HatchingFirstEgg));   // a later screen
        Assert.False(ftue.CompleteScreenIfMatching(Screens.WaitForLoadingScreen));   // a done one

        Assert.Equal(Screens.ScanningFirstCode, ftue.CurrentScreen.screenLabel);
        Assert.Equal(queued, QueuedEvents.Count);
    }
}
