/*
 * Builds the minigames in code. Screens adds the minigame panels to the Base canvas and ties their
 * buttons to the screens' methods. Assets gives the global resources database shared aura and
 * chest objects, and BuildScene makes the spawner with its list of prefab paths, which
 * MinigamePrefab turns into freshly built games. Each game builder composes the small helpers
 * (Game, Condition, StageCamera, Character, Particles), sets a component's fields by name, and
 * calls Wire on it only after its own fields are set. The three games with their own camera place
 * their pieces around Stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static BaseScene;

/// <summary>
/// The minigames, built in code as the scenes would hold them: their screens in the Base scene's
/// canvas (common, per game, select), the Minigames scene (a MinigameSpawner) with the four
/// minigame prefabs it loads by path ("Minigames/..."), the pieces those instantiate, and the
/// prefabs that the database assets name (the fruits' auras and the rewards screen's chest).
/// </summary>
public static class MinigameScenes
{
    /// <summary>Where the dance floor, the garden and the egg stand, out of the Base cameras' view.</summary>
    static readonly Vector3 Stage = new Vector3(0f, 500f, 0f);

    /// <summary>The minigame screens of the Base scene.</summary>
    internal static void Screens(Transform _canvas, UIMaster _ui)
    {
        // Built before the screens so the common screen's setup can take it as its reward entry
        // prefab; it also gets a RectTransform so it can sit in a canvas.
        UIMinigameRewardEntry entry = Prefab<UIMinigameRewardEntry>("RewardEntry");
        Wire(entry);
        Add<RectTransform>(entry.gameObject);
        UIMinigameCommon common = Screen<UIMinigameCommon>(_canvas, _ui, PanelID.MinigameBase, "minigameCommon", c =>
        {
            Add<Animator>(c.gameObject);
            UI_CurrencyFlyoutManager flyouts = Add<UI_CurrencyFlyoutManager>(Child("Flyouts", c.transform));
            // Each flyout field gets its own particle object, named after the field it fills,
            // before the flyout manager is wired.
            foreach (string pfx in new[] { "coinAwardPFXPrefab", "gemAwardPFXPrefab", "xpAwardPFXPrefab" })
                Set(flyouts, pfx, Particles(pfx));
            Wire(flyouts);
            Set(c, "minigameFlyoutManager", flyouts);
            Set(c, "rewardEntryPrefab", entry);
            // A straight line from (0, 0) to (1, 1), so the weight equals the progress: at 0.5 the
            // weight is 0.5.
            Set(c, "shiftBarProgressWeight", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(c, "shiftBarDuration", 0.2f);
            Set(c, "initialWait", 0.5f);
            Set(c, "genericRewardWait", 0.5f);
            Set(c, "levelUpTime", 0.5f);
            // The end of round's next button, on the end of round's screen.
            GameObject eor = Child("screenEOR", c.transform);
            Set(c, "screenEOR", eor);
            // Stored as a GameObject rather than a SuperButton, so the wiring further down has to
            // fetch the button back with GetComponent.
            Set(c, "eorNextButton", Button("eorNextButton", eor.transform).gameObject);
        });
        // These three screens need no setup beyond what Screen gives them; each is handed to its
        // UIMaster field.
        Screen<UIMinigameDanceParty>(_canvas, _ui, PanelID.MinigameDanceParty, "minigameDanceParty", null);
        Screen<UIMinigameFruitCatching>(_canvas, _ui, PanelID.MinigameFruitCatching, "minigameFruitCatching", null);
        Screen<UIMinigameEggSitting>(_canvas, _ui, PanelID.MinigameEggSitting, "minigameEggSitting", null);
        UIMinigameHatching hatching = Screen<UIMinigameHatching>(_canvas, _ui, PanelID.MinigameHatching, "minigameHatching", null);
        // A null field name leaves UIMaster with no reference to the select screen.
        UI_MinigameSelect select = Screen<UI_MinigameSelect>(_canvas, _ui, PanelID.MiniGameSelect, null, null);

        // The screens' buttons: play, pause (with its resume and quit), close, next and the end of
        // round's next on the common screen, next after a hatch, the select's games and back.
        Button("Play", Field<GameObject>(common, "screenStart").transform).onAnimFinish.AddListener(common.PlayPressed);
        Field<SuperButton>(common, "pauseButton").onAnimFinish.AddListener(common.Pause);
        Transform pause = Field<GameObject>(common, "ScreenPause").transform;
        // The pause screen starts hidden.
        pause.gameObject.SetActive(false);
        Button("Resume", pause).onAnimFinish.AddListener(common.Resume);
        Button("Quit", pause).onAnimFinish.AddListener(common.Quit);
        SuperButton close = Field<SuperButton>(common, "closeButton");
        close.onAnimFinish.AddListener(common.BackButtonPressed);
        // Close is on the screen shown before and after a round, not during it.
        close.transform.SetParent(Field<GameObject>(common, "screenGeneric").transform, false);
        Field<SuperButton>(common, "nextButton").onAnimFinish.AddListener(common.OnNextPressed);
        // Both the common screen's next and the end of round's next lead to the same
        // OnNextPressed.
        Field<GameObject>(common, "eorNextButton").GetComponent<SuperButton>().onAnimFinish.AddListener(common.OnNextPressed);
        Field<SuperButton>(hatching, "nextButton").onAnimFinish.AddListener(hatching.HatchingRewards);
        // The select screen gets buttons only for dance party and fruit catching, plus Back.
        Button("DanceParty", select.transform).onAnimFinish.AddListener(select.OnDancePartySelected);
        Button("FruitCatching", select.transform).onAnimFinish.AddListener(select.OnFruitCatchingSelected);
        Button("Back", select.transform).onAnimFinish.AddListener(select.BackButtonPressed);
    }

    /// <summary>
    /// Reads a named field through the member BaseScene.Field returns and casts its value; a wrong
    /// T throws InvalidCastException.
    /// </summary>
    static T Field<T>(object _target, string _field) => (T)BaseScene.Field(_target, _field).GetValue(_target);

    /// <summary>A screen of the Base UI: a Panel with its script, off, known to UIMaster.</summary>
    static T Screen<T>(Transform _canvas, UIMaster _ui, PanelID id, string uiMasterField, Action<T> setup) where T : MonoBehaviour
    {
        // The panel is created off, so the script's Awake waits until the panel is first turned
        // on.
        T screen = Add<T>(Panel(id, _canvas, false));
        // Setup runs before Wire, so every field it sets is already in place when the screen is
        // wired.
        setup?.Invoke(screen);
        Wire(screen, 1);
        if (uiMasterField != null)
            Set(_ui, uiMasterField, screen);
        return screen;
    }

    /// <summary>
    /// The fruits' auras and the rewards screen's chest (its opening animation relays the event
    /// that deals the cards), set on the database asset as its file would hold them.
    /// </summary>
    internal static void Assets()
    {
        // If no database asset is at this path, the foreach below throws a NullReferenceException.
        GlobalResourcesDatabase global = Resources.Load<GlobalResourcesDatabase>("Databases/GlobalResources");
        // Every nutrition entry gets the same Aura object, so all fruits share one aura.
        foreach (GlobalResourcesDatabase.NutritionData nutrition in global.nutritionData)
            nutrition.auraFX = Child("Aura", Prefabs);
        GameObject chest = Child("Chest", Prefabs);
        // The relay holds exactly one event; the clip event added below calls RelayEvent with
        // argument 0.
        Set(Add<AnimationEventRelay>(chest), "eventRelays", new UnityEvent[] { new UnityEvent() });
        Add<Animator>(chest).AddClipEvent(null, 1f, "RelayEvent", 0);
        // Every chest kind shares this one chest object and its animation.
        foreach (GlobalResourcesDatabase.ChestData data in global.chestData)
            data.openAnim = chest;
    }

    /// <summary>The Minigames scene: the spawner and its camera.</summary>
    internal static void BuildScene()
    {
        GameObject root = new GameObject("MinigameSpawner");
        // Twenty units back on -z; a camera looks along +z by default, so it faces the origin.
        Camera camera = Add<Camera>(Child("Camera", root.transform));
        camera.transform.position = new Vector3(0f, 0f, -20f);
        MinigameSpawner spawner = Add<MinigameSpawner>(root);
        spawner.minigameCamera = camera;
        // Each path must match a case in MinigamePrefab exactly, since any other path gets null
        // there.
        spawner.minigamePrefabDirs = new[] { "Minigames/HatchingEgg", "Minigames/DanceParty", "Minigames/EggSitting", "Minigames/FruitCatching" };
    }

    internal static GameObject MinigamePrefab(string path)
    {
        // Every call builds a new game; a path with no case falls through to null with no error.
        switch (path)
        {
            case "Minigames/DanceParty": return DanceParty();
            case "Minigames/FruitCatching": return FruitCatching();
            case "Minigames/EggSitting": return EggSitting();
            case "Minigames/HatchingEgg": return Hatching();
        }
        return null;
    }

    static MinigameBase.ConditionData Condition(MinigameBase.MinigameConditions condition, bool loss, float value = 0f)
    {
        // Every condition is displayed; value defaults to 0, as for the dance party's Rounds
        // condition.
        return new MinigameBase.ConditionData { condition = condition, displayed = true, isLossCondition = loss, value = value };
    }

    static T Game<T>(string name, params MinigameBase.ConditionData[] conditions) where T : MinigameBase
    {
        // A fresh root per call, named after the game; Hatching passes no conditions, so it gets
        // an empty array.
        GameObject go = new GameObject(name);
        T game = Add<T>(go);
        Set(game, "conditionData", conditions);
        return game;
    }

    /// <summary>
    /// A camera of the game's own, looking at the stage from five units away: a portrait screen
    /// sees 1.6 units either side of the middle and 2.9 above and below.
    /// </summary>
    static void StageCamera(MinigameBase game)
    {
        Camera camera = Add<Camera>(Child("Camera", game.transform));
        // Five units in front of Stage on -z, so a default camera looks along +z straight at the
        // stage.
        camera.transform.position = Stage + new Vector3(0f, 0f, -5f);
        Set(game, "overridecamera", camera);
    }

    static GameObject DanceParty()
    {
        // Losing three lives is a loss; the Rounds condition is not a loss and keeps value 0.
        MinigameDanceParty game = Game<MinigameDanceParty>("DanceParty",
            Condition(MinigameBase.MinigameConditions.Lives, true, 3), Condition(MinigameBase.MinigameConditions.Rounds, false));
        StageCamera(game);
        DancePartyNote[] notes = new DancePartyNote[3];
        GameObject[] lights = new GameObject[3];
        for (int i = 0; i < notes.Length; i++)
        {
            GameObject note = Child("Note" + i, game.transform);
            // Notes sit 1.2 apart in a row through Stage: i = 0, 1, 2 gives x = -1.2, 0 and 1.2.
            note.transform.position = Stage + new Vector3(1.2f * (i - 1), 0f, 0f);
            Add<BoxCollider>(note);
            notes[i] = Add<DancePartyNote>(note);
            // Each note carries its own dancer art, built under the note so it moves with it.
            Set(notes[i], "myCharacter", Character("Dancer", note.transform).GetComponent<CharacterArt>());
            // Lights are created off; the sound list below is fixed at three names, one for each
            // of the three notes built here.
            lights[i] = Child("Light" + i, game.transform, false);
        }
        Set(game, "notes", notes);
        Set(game, "noteLights", lights);
        Set(game, "noteSound", new[] { "MG_Note_0", "MG_Note_1", "MG_Note_2" });
        // Flat: 120 at time 0 and at time 10, so the value never changes over that span.
        Set(game, "BPM", AnimationCurve.Linear(0f, 120f, 10f, 120f));
        Set(game, "curtainObject", Child("Curtain", game.transform).transform);
        return game.gameObject;
    }

    static GameObject FruitCatching()
    {
        // Two loss conditions: three lives, and 60 on the Time condition.
        MinigameFruitCatching game = Game<MinigameFruitCatching>("FruitCatching",
            Condition(MinigameBase.MinigameConditions.Lives, true, 3), Condition(MinigameBase.MinigameConditions.Time, true, 60));
        Set(game, "hasRoundIntroExitTime", true);
        Set(game, "roundIntroTime", 0.5f);
        // This game gets no stage camera and nothing is placed at Stage; the character root goes
        // to y = -6 in world space.
        Transform characterRoot = Child("CharacterRoot", game.transform).transform;
        characterRoot.position = new Vector3(0f, -6f, 0f);
        Set(game, "characterRoot", characterRoot);
        Set(game, "fruitRoot", Child("FruitRoot", game.transform).transform);
        Set(game, "characterPrefab", FruitCharacter());
        List<MinigameFruit> fruits = new List<MinigameFruit>();
        // One fruit prefab per FruitIDs value, in the enum's value order, skipping the None and
        // COUNT markers, so a new enum value gets a prefab with no change here.
        foreach (MinigameFruit.FruitIDs id in Enum.GetValues(typeof(MinigameFruit.FruitIDs)))
            if (id != MinigameFruit.FruitIDs.None && id != MinigameFruit.FruitIDs.COUNT)
                fruits.Add(Fruit(id));
        Set(game, "fruitPrefabs", fruits.ToArray());
        Set(game, "difficultyLevels", new[] { 100, 300 });
        Set(game, "spawnInterval", 1f);
        return game.gameObject;
    }

    static FruitCatchingCharacter FruitCharacter()
    {
        // Built under Prefabs, not under the game, and handed to the game as its character prefab.
        GameObject go = Child("FruitCharacter", Prefabs);
        FruitCatchingCharacter character = Add<FruitCatchingCharacter>(go);
        // The trigger box, 0.8 wide and 1 tall, is the collider kept in targetCollider.
        BoxCollider2D mouth = Add<BoxCollider2D>(go);
        mouth.isTrigger = true;
        mouth.size = new Vector2(0.8f, 1f);
        Set(character, "targetCollider", mouth);
        Set(character, "maxSpeed", 0.5f);
        // The default character art is a separate object under Prefabs, not a child of this
        // character.
        Set(character, "defultCharacter", Character("DefaultCharacter", Prefabs).GetComponent<CharacterArt>());
        Wire(character, 1);
        return character;
    }

    static MinigameFruit Fruit(MinigameFruit.FruitIDs id)
    {
        GameObject go = Child("Fruit_" + id, Prefabs);
        MinigameFruit fruit = Add<MinigameFruit>(go);
        // Only the two rotten kinds are bad: they score 0 and play the sad emote, while every
        // other fruit is Good, scores 10 and plays the happy one.
        bool bad = id == MinigameFruit.FruitIDs.Apple_Rotten || id == MinigameFruit.FruitIDs.Rotten_Pumpkin;
        Set(fruit, "nutritionType", bad ? MinigameFruit.NutritionTypes.Bad : MinigameFruit.NutritionTypes.Good);
        Set(fruit, "fruitID", id);
        Set(fruit, "pointValue", bad ? 0 : 10);
        Set(fruit, "catchAudio", bad ? "MG_EmoteSad" : "MG_EmoteHappy");
        // The rigidbody and collider sit on the Body child while the shadow is its sibling, so the
        // physics moves Body and leaves the shadow's transform alone.
        GameObject body = Child("Body", go.transform);
        Add<Rigidbody2D>(body);
        Add<BoxCollider2D>(body);
        Set(fruit, "tranShadowImg", Add<SpriteRenderer>(Child("Shadow", go.transform)).transform);
        Wire(fruit);
        return fruit;
    }

    static GameObject EggSitting()
    {
        // The only loss condition is 60 on the Time condition; this game has no lives.
        MinigameEggSitting game = Game<MinigameEggSitting>("EggSitting", Condition(MinigameBase.MinigameConditions.Time, true, 60));
        Set(game, "hasRoundIntroExitTime", true);
        StageCamera(game);
        // Two Egg spots and one each for swing, pool, bed and tree; the two Egg locators share the
        // name Locator_Egg.
        MinigameEggSitting.ActivityType[] activities = { MinigameEggSitting.ActivityType.Egg, MinigameEggSitting.ActivityType.Egg,
            MinigameEggSitting.ActivityType.Swing, MinigameEggSitting.ActivityType.Pool, MinigameEggSitting.ActivityType.Bed, MinigameEggSitting.ActivityType.Tree };
        EggSittingLocator[] locators = new EggSittingLocator[activities.Length];
        for (int i = 0; i < locators.Length; i++)
        {
            GameObject spot = Child("Locator_" + activities[i], game.transform);
            // Spots step 0.5 across from x = -1.25 to 1.25 and alternate y = +1 for even i and -1
            // for odd, so i = 3, the Pool, sits at (0.25, -1) from Stage.
            spot.transform.position = Stage + new Vector3(-1.25f + 0.5f * i, i % 2 == 0 ? 1f : -1f, 0f);
            locators[i] = Add<EggSittingLocator>(spot);
            Set(locators[i], "activity", activities[i]);
        }
        Set(game, "locators", locators);
        Set(game, "hatchimalPrefab", Pet());
        // Flat at 5 from time 0 to time 100.
        Set(game, "eggSpawningFrequency", AnimationCurve.Linear(0f, 5f, 100f, 5f));
        return game.gameObject;
    }

    static GameObject Pet()
    {
        GameObject go = Child("Pet", Prefabs);
        // A 0.5 cube collider on the pet's root, beside the hatchimal script.
        Add<BoxCollider>(go).size = new Vector3(0.5f, 0.5f, 0.5f);
        EggSittingHatchimal hatchimal = Add<EggSittingHatchimal>(go);
        Set(hatchimal, "myCharacter", Character("Art", go.transform).GetComponent<CharacterArt>());
        // Min and max are equal, so every activity lasts exactly 0.5.
        Set(hatchimal, "activityTimeMin", 0.5f);
        Set(hatchimal, "activityTimeMax", 0.5f);
        Set(hatchimal, "emotionDeltaUp", 0.05f);
        Set(hatchimal, "emotionDeltaDown", 0.05f);
        // Each path is built from the field's name, e.g. Sprites/EggSitting_spriteSwing; a missing
        // file leaves that field null.
        foreach (string sprite in new[] { "spriteHappy", "spriteNormal", "spriteSad", "spriteSwing", "spritePool", "spriteBed", "spriteTree" })
            Set(hatchimal, sprite, Resources.Load<Sprite>("Sprites/EggSitting_" + sprite));
        Wire(hatchimal);
        return go;
    }

    static GameObject Hatching()
    {
        // No conditions are passed, so this game's condition list is empty.
        MinigameHatching game = Game<MinigameHatching>("HatchingEgg");
        Set(game, "hasInitialCountdownRound", false);
        Set(game, "timeBetweenMinigames", 0.5f);
        Set(game, "nearTiltTargetThreshold", 5f);
        Set(game, "winTiltCount", 2);
        // The sounds, by the audio database's names: the pet calling from the egg while it is
        // tended, a round won, the hatch, and the pet landing happy, whatever its rarity.
        Set(game, "audioGlobalAura", "Generic_HatchimalsHello");
        Set(game, "audioEggRoundUp", "MG_RoundUp");
        Set(game, "audioEggHatch", "MG_Perfect");
        foreach (string reveal in new[] { "audioEggRevealCommon", "audioEggRevealRare", "audioEggRevealEpic" })
            Set(game, reveal, "MG_EmoteHappy");
        StageCamera(game);
        // The pivot is a child of the roll target, so it moves with it.
        GameObject rollTarget = Child("RollTarget", game.transform);
        Set(game, "rollTarget", rollTarget);
        Set(game, "rollTargetPivot", Child("Pivot", rollTarget.transform).transform);
        // The egg hierarchy starts off, so its components, the animator included, do not wake
        // until it is turned on.
        GameObject hierarchy = Child("Egg", game.transform, false);
        Set(game, "eggHierarchy", hierarchy);
        EggHatchingArt egg = Add<EggHatchingArt>(hierarchy);
        // The hatch's clip lands the pet (its sound through the AudioHandler) and ends the reveal.
        Add<AudioHandler>(hierarchy);
        // Intro calls IntroAnimComplete at 1.5; Hatching calls VO_Hatch_Land at 0.8 and
        // FinishReveal at 1.0, so the landing always comes before the reveal ends.
        Set(egg, "eggAnim", Add<Animator>(hierarchy).AddClipEvent("Intro", 1.5f, "IntroAnimComplete")
            .AddClipEvent("Hatching", 0.8f, "VO_Hatch_Land").AddClipEvent("Hatching", 1f, "FinishReveal"));
        egg.mainCollider = Add<BoxCollider>(Child("EggCollider", hierarchy.transform));
        // The main box is centred on Stage, 1.5 wide, 2 tall and 1 deep, so its front face is at z
        // = -0.5 from Stage; GetComponent reaches that same box to set its size.
        egg.mainCollider.transform.position = Stage;
        egg.mainCollider.GetComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 1f);
        // One tap collider per row, each row field taking a one-element array.
        string[] rows = { "tapCollidersTop", "tapCollidersMiddle", "tapCollidersBottom" };
        for (int i = 0; i < rows.Length; i++)
        {
            BoxCollider tap = Add<BoxCollider>(Child(rows[i], hierarchy.transform, false));
            // Rows sit at y = 0.7, 0 and -0.7 from Stage and at z = -1, in front of the main box's
            // front face and so nearer the stage camera.
            tap.transform.position = Stage + new Vector3(0f, 0.7f - 0.7f * i, -1f);
            tap.size = new Vector3(0.4f, 0.4f, 0.1f);
            Set(egg, rows[i], new Collider[] { tap });
        }
        Set(egg, "maxEggRollAngle", 30f);
        // The X offset rises linearly from 0 to 0.5 as the input goes from 0 to 1; the Y offset
        // stays 0 and the wobble curve stays at 1.
        Set(egg, "tiltXPosOffset", AnimationCurve.Linear(0f, 0f, 1f, 0.5f));
        Set(egg, "tiltYPosOffset", AnimationCurve.Linear(0f, 0f, 1f, 0f));
        Set(egg, "eggWobbleCurve", AnimationCurve.Linear(0f, 1f, 1f, 1f));
        Set(egg, "wobbleDuration", 1f);
        // Three default gradients, one array entry each.
        Set(egg, "partySuppliesRarityGradients", new[] { new Gradient(), new Gradient(), new Gradient() });
        Set(egg, "tapSuccessPFXPrefab", Particles("TapSuccessPFX"));
        Set(egg, "tapPFXPrefab", Particles("TapPFX"));
        // The egg is wired before it is set on the game, and the game is wired last, once all its
        // fields, egg included, are in place.
        Wire(egg);
        Set(game, "egg", egg);
        Wire(game);
        return game.gameObject;
    }

    static GameObject Particles(string name)
    {
        // A bare ParticleSystem object under Prefabs, named by the caller, used as a particle
        // prefab.
        GameObject go = Child(name, Prefabs);
        Add<ParticleSystem>(go);
        return go;
    }

    /// <summary>Character art as the pets' prefabs hold it: an animator, joints and the spine bone.</summary>
    static GameObject Character(string name, Transform parent)
    {
        GameObject go = Child(name, parent);
        // The Animator goes on the same object as CharacterArt and is kept as charAnim.
        CharacterArt art = Add<CharacterArt>(go);
        Set(art, "charAnim", Add<Animator>(go));
        Transform joints = Child("Joints", go.transform).transform;
        Set(art, "jointsRoot", joints);
        // Only the spine bone is cached, as one BoneData pairing the bone's name with the Joints
        // child of that same name.
        Set(art, "cachedBoneData", new[] { new CharacterArt.BoneData { Name = "c_spine_00_JNT_SKL", Bone = Child("c_spine_00_JNT_SKL", joints).transform } });
        return go;
    }
}
