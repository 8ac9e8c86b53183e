/*
 * Runs the minigame jobs end to end in a freshly booted world: each test loads a game the way the
 * select screen does, feeds it taps, drags, tilts and engine frames, and then checks its round
 * state, score, lives, screens and the server's copy of the player. Private helpers build on each
 * other: the Start helpers load a game and press Play, PlayTune, Drop and Drag supply input, and
 * QuitAndCollect ends a round and walks the reward screen. For the egg, ReceiveEgg must run before
 * OpenEgg, and OpenEgg before PlayStage. Game internals are read by field name through Get, and
 * every test ends by checking that no error was logged.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab.Server;
using UnityEngine;
using Xunit;
using static Scene;

/// <summary>The minigame jobs (choose, play, the four games, rewards), through a booted game.</summary>
public class MinigameTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test starts from its own
    /// new world.
    /// </summary>
    public MinigameTests()
    {
        Boot.NewWorld();
    }

    // ---- choose a minigame ----

    [Fact]
    public void ChoosingAMinigameLoadsItsSceneAndScreens()
    {
        PanelManager.Instance.EnableScreen(PanelID.MiniGameSelect);
        // Calls the Dance Party handler on the first select component found, as its button would.
        // This throws if the select screen holds no such component.
        Object.FindObjectsOfType<UI_MinigameSelect>()[0].OnDancePartySelected();

        // A PreBegin state with the loading screen gone means the start screen is up. This is the
        // same wait that MinigameScene.Load uses, capped at 10 seconds.
        Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentState == MinigameStates.PreBegin
            && !PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen), 10f));
        Assert.Equal(SceneHandlingManager.Scenes.Minigames, SceneHandlingManager.CurrentScene);
        MinigameDanceParty game = Assert.IsType<MinigameDanceParty>(MinigameManager.CurrentMinigameBase);
        // The game's own camera must be the active one, because MinigameScene's taps are projected
        // through GameMaster.ActiveCamera.
        Assert.Same(game.OverrideCamera, GameMaster.ActiveCamera);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MinigameBase));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MinigameDanceParty));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MiniGameSelect));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- play, pause, quit and leave ----

    [Fact]
    public void PlayPauseQuitAndLeaveAMinigame()
    {
        MinigameDanceParty game = MinigameScene.Load<MinigameDanceParty>(MinigameTypes.DanceParty);

        UIMaster.MinigameCommon.PlayPressed();
        // The state is checked with no frame run, so PlayPressed switches to InPlay at once.
        Assert.Equal(MinigameStates.InPlay, MinigameManager.CurrentState);
        Assert.False(UIMaster.MinigameCommon.IsOnStartScreen);
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Currency));
        // One second of play lets elapsed time build up before the pause.
        EngineHost.Run(1f);

        UIMaster.MinigameCommon.Pause();
        float elapsed = game.ElapsedMinigameTime;
        EngineHost.Run(1f);
        Assert.True(game.IsPaused);
        // An exact match after a full second shows that the elapsed clock does not move at all
        // while paused.
        Assert.Equal(elapsed, game.ElapsedMinigameTime);
        UIMaster.MinigameCommon.Resume();
        EngineHost.Run(0.5f);
        Assert.True(game.ElapsedMinigameTime > elapsed);

        UIMaster.MinigameCommon.Quit();
        // Quit ends the round at once. Reaching the end-of-round state then takes frames, capped
        // at 5 seconds.
        Assert.Equal(MinigameBase.MinigameState.GameOver, game.RoundState);
        Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentState == MinigameStates.EOR, 5f));
        // The time scale must be back at 1 when the round ends, whatever the pause did to it.
        Assert.Equal(1f, Time.timeScale);

        UIMaster.MinigameCommon.BackButtonPressed();
        Assert.True(EngineHost.RunUntil(() => SceneHandlingManager.CurrentScene == SceneHandlingManager.Scenes.Outdoor
            && !PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen), 10f));
        // The extra half second lets the manager settle to Inactive once the world is back.
        EngineHost.Run(0.5f);
        Assert.Equal(MinigameStates.Inactive, MinigameManager.CurrentState);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MinigameBase));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MinigameDanceParty));
        // Unity's bool conversion on an Object is false once it is destroyed. The minigame must
        // not outlive the return to the world.
        Assert.False(game);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- dance party ----

    static void PlayTune(MinigameDanceParty game, IEnumerable<int> tune)
    {
        // The note objects are read from the game's private array. Each tune value is an index
        // into it, so a tune of 2, 0, 1 taps notes[2], notes[0] and notes[1] in that order.
        DancePartyNote[] notes = Get<DancePartyNote[]>(game, "notes");
        // The tune is copied before the taps start. The list passed in may be the game's own list,
        // which gains a note when the round is won, and a List that changes during foreach throws.
        foreach (int note in tune.ToList())
            MinigameScene.Tap(notes[note].transform.position);
    }

    /// <summary>Loads Dance Party, presses Play and runs until the player's turn.</summary>
    static MinigameDanceParty StartDanceParty()
    {
        MinigameDanceParty game = MinigameScene.Load<MinigameDanceParty>(MinigameTypes.DanceParty);
        UIMaster.MinigameCommon.PlayPressed();
        // Waiting for InProgress lets the game finish before the player's answer starts.
        YourTurn(game);
        return game;
    }

    static void YourTurn(MinigameDanceParty game)
    {
        // Waits up to 10 seconds for the InProgress round state. The tests wait for it before
        // every answer.
        Assert.True(EngineHost.RunUntil(() => game.RoundState == MinigameBase.MinigameState.InProgress, 10f));
    }

    /// <summary>
    /// Returns the game's own list rather than a copy, so later reads see the notes that the game
    /// adds.
    /// </summary>
    static List<int> Tune(MinigameDanceParty game) => Get<List<int>>(game, "noteSounds");

    [Fact]
    public void DancePartyRepeatingTheTuneWinsTheRound()
    {
        MinigameDanceParty game = StartDanceParty();
        List<int> tune = Tune(game);
        List<int> played = tune.ToList();
        // The first round's tune has three notes.
        Assert.Equal(3, played.Count);

        PlayTune(game, played);

        Assert.Equal(1, game.Round);
        Assert.Equal(1, game.RoundsWon);
        // At 10 points a note, three correct notes give 30.
        Assert.Equal(30, Get<int>(game, "score"));
        Assert.Equal(played, tune.Take(3));
        // A won round keeps the first three notes and adds one, so the next tune has four.
        Assert.Equal(4, tune.Count);
        YourTurn(game);
        // A won round keeps all three lives.
        Assert.Equal(3, game.Lives);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void DancePartyWrongNotesCostLivesUntilTheGameEnds()
    {
        MinigameDanceParty game = StartDanceParty();
        DancePartyNote[] notes = Get<DancePartyNote[]>(game, "notes");

        for (int lives = 2; lives >= 0; lives--)
        {
            // Picks a note that differs from the tune's first note, with the note indices taken as
            // 0 to 2. A first note of 2 taps notes[0], and a first note of 0 taps notes[1].
            MinigameScene.Tap(notes[(Tune(game)[0] + 1) % 3].transform.position);
            // One wrong note ends the round at once, before any other frame runs.
            Assert.Equal(MinigameBase.MinigameState.PostRound, game.RoundState);
            EngineHost.Run(1f);
            // After a second, one life is gone: the loop expects 2, 1 and then 0 from the starting
            // 3.
            Assert.Equal(lives, game.Lives);
            // After the last life there is no next turn to wait for.
            if (lives > 0)
                YourTurn(game);
        }

        Assert.Equal(3, game.Round);
        Assert.Equal(0, game.RoundsWon);
        // Lost rounds never lengthen the tune, so it stays at its first three notes.
        Assert.Equal(3, Tune(game).Count);
        Assert.Equal(MinigameBase.MinigameState.GameOver, game.RoundState);
        Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentState == MinigameStates.EOR, 5f));
        // A game with no round won leaves a high score of 0.
        Assert.Equal(0, PlayerDataManager.HatchPlayerData.playerPrefs.highscores[MinigameTypes.DanceParty]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- fruit catching ----

    /// <summary>
    /// Loads Fruit Catching with one row of fruit a game (so that a test's own fruit falls alone),
    /// presses Play and runs until that row has fallen.
    /// </summary>
    static MinigameFruitCatching StartFruitCatching()
    {
        MinigameFruitCatching game = MinigameScene.Load<MinigameFruitCatching>(MinigameTypes.FruitCatching);
        // With a spawn interval of 1000, no second row arrives while a test runs, so only the
        // first row and the test's own fruit ever fall.
        BaseScene.Set(game, "spawnInterval", 1000f);
        UIMaster.MinigameCommon.PlayPressed();
        Assert.True(EngineHost.RunUntil(() => game.RoundState == MinigameBase.MinigameState.InProgress, 10f));
        // 2.5 seconds lets the first automatic row fall out of play before the test's own drops.
        EngineHost.Run(2.5f);
        return game;
    }

    /// <summary>
    /// The catching character is read from the game's private field.
    /// </summary>
    static FruitCatchingCharacter Catcher(MinigameFruitCatching game) => Get<FruitCatchingCharacter>(game, "playerCharacter");

    /// <summary>Drops a fruit from five units above the character's mouth and lets it fall.</summary>
    static void Drop(MinigameFruitCatching game, MinigameFruit.FruitIDs fruit)
    {
        // The fruit starts 5 units straight above colldierPosition, so it falls onto that point.
        // The 1.5 seconds that follow give it time to land.
        game.SpawnFruit(fruit, Catcher(game).colldierPosition + new Vector3(0f, 5f, 0f));
        EngineHost.Run(1.5f);
    }

    [Fact]
    public void FruitCatchingTiltToMoveAndCatchFruit()
    {
        MinigameFruitCatching game = StartFruitCatching();
        FruitCatchingCharacter character = Catcher(game);

        // A tilt of 0.5 held for 2 seconds pushes the character right until it stops at the right
        // bound.
        Input.SetAcceleration(new Vector3(0.5f, 0f, 0f));
        EngineHost.Run(2f);
        // The tilt is cleared so the character does not keep moving during the drops that follow.
        Input.SetAcceleration(Vector3.zero);
        // Compared to 3 decimal places, as a float position is.
        Assert.Equal(game.MaxX, character.transform.position.x, 3);

        Drop(game, MinigameFruit.FruitIDs.Apple);
        // A caught apple is worth 10.
        Assert.Equal(10, Get<int>(game, "score"));
        Drop(game, MinigameFruit.FruitIDs.Apple_Rotten);
        // A caught rotten apple costs one of the three lives.
        Assert.Equal(2, game.Lives);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FruitCatchingComboMultipliesPointsUntilAGoodFruitIsDropped()
    {
        MinigameFruitCatching game = StartFruitCatching();

        Drop(game, MinigameFruit.FruitIDs.Apple);
        Drop(game, MinigameFruit.FruitIDs.Gold_Apple);
        // The first apple scores 10. The gold apple, caught second in a row, scores 2 × 10 = 20,
        // for a total of 30.
        Assert.Equal(10 + 2 * 10, Get<int>(game, "score"));
        Assert.Equal(1, Get<int>(game, "goldFruitsCaught"));

        // An apple dropped at the left bound falls away from the character and is missed.
        game.SpawnFruit(MinigameFruit.FruitIDs.Apple, new Vector3(game.MinX, 0f, 0f));
        EngineHost.Run(1.5f);
        Drop(game, MinigameFruit.FruitIDs.Apple);
        // After the miss the next apple scores a plain 10 (30 + 10), not a multiplied amount.
        Assert.Equal(30 + 10, Get<int>(game, "score"));
        // Missing a good fruit costs no life.
        Assert.Equal(3, game.Lives);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FruitCatchingRottenFruitCostsLivesUntilTheGameEnds()
    {
        MinigameFruitCatching game = StartFruitCatching();

        for (int lives = 2; lives >= 0; lives--)
        {
            // Each rotten catch takes a life: 3 → 2 → 1 → 0, and the last one ends the game.
            Drop(game, MinigameFruit.FruitIDs.Apple_Rotten);
            Assert.Equal(lives, game.Lives);
        }

        Assert.Equal(MinigameBase.MinigameState.GameOver, game.RoundState);
        Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentState == MinigameStates.EOR, 5f));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void FruitCatchingKitsGetHarderOneStepAtATimeAsTheScoreRises()
    {
        MinigameFruitCatching game = StartFruitCatching();
        FruitCatchingKitList kits = DataLoader.FruitCatchingKitList;
        FruitCatchingKit Kit() => Get<FruitCatchingKit>(game, "currentFruitKit");
        // Assert.Same against GetRandomKit holds only while each difficulty yields one fixed kit
        // instance. The game starts on the easy kit.
        Assert.Same(kits.GetRandomKit(FruitCatchingKitList.FruitKitType.Easy), Kit());

        // Raising the score alone does not change the kit. The change comes as new rows are
        // spawned.
        game.SetScore(400);
        // Spawns up to 8 rows and stops as soon as the kit leaves Easy, so the check that follows
        // can see whether it went to Medium or jumped further.
        for (int row = 0; row < 8 && Kit() == kits.GetRandomKit(FruitCatchingKitList.FruitKitType.Easy); row++)
            game.SpawnFruitRow();
        Assert.Same(kits.GetRandomKit(FruitCatchingKitList.FruitKitType.Medium), Kit());
        // Eight more rows at the same score carry the kit one more step, to Hard.
        for (int row = 0; row < 8; row++)
            game.SpawnFruitRow();
        Assert.Same(kits.GetRandomKit(FruitCatchingKitList.FruitKitType.Hard), Kit());
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- egg sitting ----

    static MinigameEggSitting StartEggSitting()
    {
        MinigameEggSitting game = MinigameScene.Load<MinigameEggSitting>(MinigameTypes.EggSitting);
        UIMaster.MinigameCommon.PlayPressed();
        // Half a second after Play lets the first pets appear on their spots.
        EngineHost.Run(0.5f);
        return game;
    }

    /// <summary>
    /// The spots are read from the game's private locators array.
    /// </summary>
    static EggSittingLocator[] Spots(MinigameEggSitting game) => Get<EggSittingLocator[]>(game, "locators");

    /// <summary>Drags the pet (by touch, through the game's camera) onto a spot.</summary>
    static void Drag(EggSittingHatchimal pet, Vector3 to)
    {
        // Press on the pet, press again at the target (the touch held and moved), then release
        // there. That is three frames in all.
        MinigameScene.Press(pet.transform.position);
        MinigameScene.Press(to);
        MinigameScene.Release(to);
    }

    /// <summary>The activity the pet's icon asks for.</summary>
    static MinigameEggSitting.ActivityType Wish(EggSittingHatchimal pet)
    {
        // Matches the icon's sprite against the pet's fields named "sprite" plus the activity,
        // such as spriteSwing. It returns None when no field matches.
        Sprite icon = Get<SpriteRenderer>(pet, "iconActivity").sprite;
        foreach (MinigameEggSitting.ActivityType activity in new[] { MinigameEggSitting.ActivityType.Swing, MinigameEggSitting.ActivityType.Pool,
            MinigameEggSitting.ActivityType.Bed, MinigameEggSitting.ActivityType.Tree })
            if (icon == Get<Sprite>(pet, "sprite" + activity))
                return activity;
        return MinigameEggSitting.ActivityType.None;
    }

    [Fact]
    public void EggSittingTakingAPetToEachWishScoresIt()
    {
        MinigameEggSitting game = StartEggSitting();
        EggSittingLocator[] spots = Spots(game);
        EggSittingHatchimal pet = spots[0].MyHatchimal;
        // The first pet starts on the first spot.
        Assert.Equal(spots[0].transform.position, pet.transform.position);

        // Stops when the pet is destroyed (Unity's bool is then false) or after five moves.
        for (int moves = 0; pet && moves < 5; moves++)
        {
            // First throws if no spot offers the wished activity, which is the case when Wish
            // returns None.
            EggSittingLocator spot = spots.First(s => s.Activity == Wish(pet));
            Drag(pet, spot.transform.position);
            // After each drop, either the pet is gone, its wishes done, or it sits on the spot it
            // was taken to.
            Assert.True(!pet || spot.MyHatchimal == pet);
            // 0.6 seconds lets the pet take up its next wish before the icon is read again.
            EngineHost.Run(0.6f);
        }

        Assert.False(pet);
        Assert.True(spots.Last().IsFree);
        // One pet seen through all its wishes leaves a score of 2.
        Assert.Equal(2, Get<int>(game, "score"));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void EggSittingAPetDroppedOnATakenSpotGoesToTheClosestFreeOne()
    {
        MinigameEggSitting game = StartEggSitting();
        EggSittingLocator[] spots = Spots(game);
        EggSittingHatchimal first = spots[0].MyHatchimal, second = spots[1].MyHatchimal;
        // Two pets are present from the start, on the first two spots.
        Assert.True(second);

        Drag(first, spots[1].transform.position);

        Assert.Same(second, spots[1].MyHatchimal);
        // The taken spot keeps its pet, and the dropped pet moves to the Pool spot. By the test's
        // name, that is the free spot closest to spots[1].
        Assert.Same(first, spots.Single(s => s.Activity == MinigameEggSitting.ActivityType.Pool).MyHatchimal);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void EggSittingNewEggsComeOnlyToAFreeEggSpot()
    {
        MinigameEggSitting game = StartEggSitting();
        EggSittingLocator[] spots = Spots(game);
        int Pets() => Object.FindObjectsOfType<EggSittingHatchimal>().Length;
        EngineHost.Run(5f);
        // Five seconds bring no third pet while the egg spot is taken.
        Assert.Equal(2, Pets());

        EggSittingHatchimal first = spots[0].MyHatchimal;
        Drag(first, spots.Single(s => s.Activity == MinigameEggSitting.ActivityType.Bed).transform.position);
        // Moving the first pet to the bed frees its starting spot.
        Assert.True(spots[0].IsFree);
        EngineHost.Run(5f);

        Assert.Equal(3, Pets());
        // A new pet then arrives on the freed spot, distinct from the pet that left it.
        Assert.True(spots[0].MyHatchimal && spots[0].MyHatchimal != first);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void EggSittingEndsWhenTheTimeRunsOut()
    {
        MinigameEggSitting game = StartEggSitting();

        // The 61-second cap sits just above the game's run time, so the round has to end on the
        // clock.
        Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentState == MinigameStates.EOR, 61f));

        Assert.True(game.ElapsedMinigameTime > game.MinigameTime);
        Assert.Equal(MinigameBase.MinigameState.GameOver, game.RoundState);
        Assert.Equal(0, Debug.ErrorCount);
    }

    // ---- hatch an egg ----

    /// <summary>Gets the free egg from the server, as the first code screen does, and hands it to GoToEggHatch.</summary>
    static RewardResult ReceiveEgg()
    {
        AttemptHatchResult result = null;
        // The callback stores the server's answer, and the run that follows gives it up to 2
        // seconds to arrive.
        GameMaster.PlayFabManager.AttemptNoCodeHatch(r => result = r, null);
        Assert.True(EngineHost.RunUntil(() => result != null, 2f));
        // The hatching reward is taken out before every reward is handed on, so the caller can
        // compare the hatched item with it.
        RewardResult reward = result.rewards.GetReward(RewardReason.Hatching);
        MinigameManager.GoToEggHatch(result.rewards);
        return reward;
    }

    /// <summary>Confirms the egg popup and runs until the egg's intro ends (its animation's event).</summary>
    static MinigameHatching OpenEgg()
    {
        // Searches inactive children too (true) and expects exactly one egg popup.
        Popup popup = UIMaster.PopupManager.GetComponentsInChildren<Popup>(true).Single(p => p.popupId == Popup.PopupIDs.EggReceieved);
        Assert.True(popup.gameObject.activeSelf);
        // The popup's first button confirms it.
        popup.GetComponentInChildren<SuperButton>().onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentMinigameBase is MinigameHatching
            && !PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen), 10f));
        MinigameHatching game = (MinigameHatching)MinigameManager.CurrentMinigameBase;
        // The wait result is not asserted here; the next line makes the check after up to 3
        // seconds.
        EngineHost.RunUntil(() => game.RoundState == MinigameBase.MinigameState.InProgress, 3f);
        Assert.Equal(MinigameBase.MinigameState.InProgress, game.RoundState);
        return game;
    }

    /// <summary>Plays the stage the egg is on: rubs it, taps its three points, or rocks the device.</summary>
    static void PlayStage(MinigameHatching game)
    {
        // The stage is recorded on entry so the end can prove that it changed.
        MinigameHatching.States stage = game.CurrentState;
        EggHatchingArt egg = Get<EggHatchingArt>(game, "egg");
        if (stage == MinigameHatching.States.Rubbing)
        {
            Vector3 centre = GameMaster.ActiveCamera.WorldToScreenPoint(egg.mainCollider.transform.position);
            // Up to 90 pressed frames, alternating 60 pixels right and left of the egg's centre.
            // The loop stops early once the stage moves on.
            for (int frame = 0; frame < 90 && game.CurrentState == stage; frame++)
            {
                Input.SetMouse(centre + new Vector3(frame % 2 == 0 ? 60f : -60f, 0f, 0f), true);
                EngineHost.Step();
            }
            // The press is lifted so no touch carries into the next stage.
            Input.SetMouse(centre, false);
        }
        else if (stage == MinigameHatching.States.Tapping)
        {
            // Taps the first collider of each row, from top to bottom.
            foreach (string row in new[] { "tapCollidersTop", "tapCollidersMiddle", "tapCollidersBottom" })
                MinigameScene.Tap(Get<Collider[]>(egg, row)[0].transform.position);
        }
        else
        {
            for (int tilt = 0; tilt < 8 && game.CurrentState == stage; tilt++)
            {
                // Alternating full tilts, each held for 0.6 seconds, up to eight times or until
                // the stage changes.
                Input.SetAcceleration(new Vector3(tilt % 2 == 0 ? 1f : -1f, 0f, 0f));
                EngineHost.Run(0.6f);
            }
            Input.SetAcceleration(Vector3.zero);
        }
        // One more frame lets the state change register before the check.
        EngineHost.Step();
        Assert.NotEqual(stage, game.CurrentState);
    }

    [Fact]
    public void HatchingAnEggThroughItsThreeStages()
    {
        RewardResult reward = ReceiveEgg();
        // After the egg is received, the server holds it as pending until the hatch ends.
        Assert.NotNull(Server.Misc.pendingHatchData);
        MinigameHatching game = OpenEgg();
        // The rewards screen stays shut until Next is pressed after the reveal.
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Rewards));

        for (int stage = 0; stage < 3; stage++)
        {
            // Each stage begins when the state leaves None, and a stage must begin within 2
            // seconds.
            Assert.True(EngineHost.RunUntil(() => game.CurrentState != MinigameHatching.States.None, 2f));
            PlayStage(game);
        }

        Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentState == MinigameStates.EOR, 2f));
        EngineHost.Run(0.5f);
        Assert.Null(PlayerDataManager.HatchPlayerData.miscData.pendingHatchData);
        // The pending hatch is cleared on both the client and the server.
        Assert.Null(Server.Misc.pendingHatchData);
        // The hatched character is the item the server granted.
        Assert.Equal(reward.items[0].ItemId, game.UnlockedCharacter.ItemId);
        Assert.True(GameMaster.InventoryManager.GetDefaultOwnedCount(game.UnlockedCharacter.ItemId_Hash) > 0);

        // Next, then the rewards (a chest, opened by its animation), claimed: back to the world.
        SuperButton next = Get<SuperButton>(UIMaster.MinigameHatching, "nextButton");
        Assert.True(EngineHost.RunUntil(() => next.gameObject.activeSelf, 5f));
        Assert.False(Get<GameObject>(Get<EggHatchingArt>(game, "egg"), "eggArt").activeSelf);   // the shell gone at the reveal
        Assert.True(EngineHost.RunUntil(() => Get<GameObject>(Get<EggHatchingArt>(game, "egg"), "newPin").activeSelf, 2f));   // a species new to the player
        next.onClick.Invoke();
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Rewards));
        // 1.5 seconds lets the chest's animation open it.
        EngineHost.Run(1.5f);
        Assert.NotEmpty(UIMaster.RewardScreen.GetComponentsInChildren<UIRewardCard>());
        // The tap at the world origin goes through the reward screen before the claim.
        MinigameScene.Tap(Vector3.zero);
        UIMaster.RewardScreen.ClaimReward();
        Assert.True(EngineHost.RunUntil(() => SceneHandlingManager.CurrentScene == SceneHandlingManager.Scenes.Outdoor
            && !PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen), 10f));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Rewards));
        // Back in the world, the currency bar shows again.
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Currency));
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void HatchingWithoutAnAccelerometerNeverAsksToRockOrRepeatsAStage()
    {
        // SystemInfo is static and shared by every test, so the finally block restores it even if
        // an assert fails.
        SystemInfo.supportsAccelerometer = false;
        try
        {
            ReceiveEgg();
            MinigameHatching game = OpenEgg();
            List<MinigameHatching.States> stages = new List<MinigameHatching.States>();
            for (int stage = 0; stage < 3; stage++)
            {
                Assert.True(EngineHost.RunUntil(() => game.CurrentState != MinigameHatching.States.None, 2f));
                stages.Add(game.CurrentState);
                PlayStage(game);
            }

            Assert.DoesNotContain(MinigameHatching.States.Rocking, stages);
            // No stage repeats the one just before it.
            Assert.NotEqual(stages[0], stages[1]);
            Assert.NotEqual(stages[1], stages[2]);
            Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentState == MinigameStates.EOR, 2f));
        }
        finally
        {
            SystemInfo.supportsAccelerometer = true;
        }
    }

    [Fact]
    public void HatchingTapsCountOncePerPoint()
    {
        SystemInfo.supportsAccelerometer = false;
        try
        {
            ReceiveEgg();
            MinigameHatching game = OpenEgg();
            Assert.True(EngineHost.RunUntil(() => game.CurrentState != MinigameHatching.States.None, 2f));
            // Without an accelerometer there is no rocking, and stages do not repeat. So when the
            // first stage is not tapping, the stage after it is.
            if (game.CurrentState != MinigameHatching.States.Tapping)
            {
                PlayStage(game);
                Assert.True(EngineHost.RunUntil(() => game.CurrentState == MinigameHatching.States.Tapping, 2f));
            }
            EggHatchingArt egg = Get<EggHatchingArt>(game, "egg");
            Vector3 Point(string row) => Get<Collider[]>(egg, row)[0].transform.position;

            // Three taps on the top point count only once.
            for (int tap = 0; tap < 3; tap++)
                MinigameScene.Tap(Point("tapCollidersTop"));
            MinigameScene.Tap(Point("tapCollidersMiddle"));
            // The middle point does not finish the stage, since the bottom point is still
            // untouched.
            Assert.Equal(MinigameHatching.States.Tapping, game.CurrentState);
            MinigameScene.Tap(Point("tapCollidersBottom"));
            // The third distinct point ends the stage, and the state goes back to None.
            Assert.Equal(MinigameHatching.States.None, game.CurrentState);
            Assert.Equal(0, Debug.ErrorCount);
        }
        finally
        {
            SystemInfo.supportsAccelerometer = true;
        }
    }

    // ---- rewards and levels ----

    /// <summary>Quits, then steps through the reward screen with its Next button until it closes (one press when no level is left).</summary>
    static void QuitAndCollect(int _presses = 2)
    {
        UIMaster.MinigameCommon.Quit();
        Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentState == MinigameStates.EOR, 5f));
        GameObject next = Get<GameObject>(UIMaster.MinigameCommon, "eorNextButton");
        // Each press waits up to 10 seconds for the Next button to show. The default of two
        // presses covers a round that also opens a level screen.
        for (int presses = 0; presses < _presses; presses++)
        {
            Assert.True(EngineHost.RunUntil(() => next.activeSelf, 10f), "no Next button");
            UIMaster.MinigameCommon.OnNextPressed();
        }
        // Two seconds let the reward screen close.
        EngineHost.Run(2f);
    }

    [Fact]
    public void MinigameRewardsAreRolledShownAndAdded()
    {
        int coins = CurrencyManager.GetItemCount(Currency.Coins);
        MinigameDanceParty game = StartDanceParty();
        PlayTune(game, Tune(game));

        QuitAndCollect();

        // The 30 XP match the 30-point score, and the coins come to one per 10 points: 30 → 3.
        Assert.Equal(30, MinigameManager.EORData.xpEarned);
        Assert.Equal(3, MinigameManager.EORData.genericReward.coins);
        Assert.Equal(coins + 3, CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(30, PlayerDataManager.HatchPlayerData.playerPrefs.highscores[MinigameTypes.DanceParty]);
        ServerPlayer player = Server;
        // The server's coin balance and stats have to match the client's.
        Assert.Equal(coins + 3, player.VirtualCurrency["CO"]);
        Assert.Equal(30, player.Statistics["Minigame1XP"]);
        // Spaces are stripped so the check does not depend on how the saved data is spaced.
        Assert.Contains("\"DanceParty\":30", player.UserData["PlayerPrefs"].Replace(" ", ""));
        Assert.Equal(MinigameStates.EOR, MinigameManager.CurrentState);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AtTheLastMinigameLevelTheRoundsCoinsAreStillAdded()
    {
        // Dance Party (Minigame1) is at its fifth and last level: the round gives coins, no level.
        Server.Statistics["Minigame1Level"] = 5;
        // The coin count is read after the level is set, so it is the balance the round starts
        // from.
        int coins = CurrencyManager.GetItemCount(Currency.Coins);
        MinigameDanceParty game = StartDanceParty();
        PlayTune(game, Tune(game));

        // At the last level no level screen follows, so one press closes the rewards.
        QuitAndCollect(1);

        Assert.Equal(3, MinigameManager.EORData.genericReward.coins);
        Assert.Equal(coins + 3, CurrencyManager.GetItemCount(Currency.Coins));
        // The client and the server agree on the coin balance.
        Assert.Equal(Server.VirtualCurrency["CO"], CurrencyManager.GetItemCount(Currency.Coins));
        Assert.Equal(5, Server.Statistics["Minigame1Level"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void MinigameLevelUpGivesTheLevelsReward()
    {
        int coins = CurrencyManager.GetItemCount(Currency.Coins);
        MinigameDanceParty game = StartDanceParty();
        PlayTune(game, Tune(game));
        YourTurn(game);
        PlayTune(game, Tune(game));
        // Two won rounds: 30 for three notes plus 40 for four.
        Assert.Equal(70, Get<int>(game, "score"));

        QuitAndCollect();

        // 70 XP completes level 0 (50 XP, reward Coins_Small: 100 coins) and leaves 20; the score gives 7 coins.
        Assert.Single(MinigameManager.EORData.levelUpRewards);
        Assert.Equal(coins + 107, CurrencyManager.GetItemCount(Currency.Coins));
        ServerPlayer player = Server;
        Assert.Equal(coins + 107, player.VirtualCurrency["CO"]);
        Assert.Equal(1, player.Statistics["Minigame1Level"]);
        Assert.Equal(20, player.Statistics["Minigame1XP"]);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void AScoreBelowTheBestKeepsTheHighScore()
    {
        PlayerDataManager.HatchPlayerData.playerPrefs.highscores[MinigameTypes.DanceParty] = 100;
        MinigameDanceParty game = StartDanceParty();
        PlayTune(game, Tune(game));

        // No frame runs after Quit, so the stored high score and its text are checked straight
        // after it.
        UIMaster.MinigameCommon.Quit();

        Assert.Equal(100, PlayerDataManager.HatchPlayerData.playerPrefs.highscores[MinigameTypes.DanceParty]);
        // The screen shows the stored best, not the round's lower score.
        Assert.Equal("100", Get<UnityEngine.UI.Text>(UIMaster.MinigameCommon, "txtHighscore").text);
        Assert.Equal(0, Debug.ErrorCount);
    }
}
