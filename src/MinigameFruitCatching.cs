/*
 * Runs a fruit-catching round in which rows of fruit fall from the top bound and the player's
 * basket catches them. Start builds one pool per fruit ID and splits the prefabs into good and bad
 * sets. Begin resets combo, kit and gold count and creates a fresh player character. Each
 * InProgress frame pulls nearby fruit toward the basket, splats fruit that falls below fruitMinY,
 * and spawns rows on a fixed interval from a kit layout chosen by score-based difficulty, or a
 * Bonus kit when a rush is queued. A catch changes lives, combo and score, and every fruit leaving
 * play goes back to its pool through RemoveFruit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MinigameFruitCatching : MinigameBase
{
    [Header("Heirarchy")]
    [SerializeField]
    private FruitCatchingCharacter characterPrefab;

    [SerializeField]
    private Transform characterRoot;

    [SerializeField]
    private Transform fruitRoot;

    [Header("Gameplay")]
    [SerializeField]
    private AnimationCurve badFruitChance;

    [SerializeField]
    private float spawnInterval = 0.2f;

    /// <summary>
    /// x is the horizontal half-width of the pull zone; y is how far above the player's collider
    /// the zone reaches.
    /// </summary>
    [SerializeField]
    private Vector2 basketPullDist = new Vector2(0.8f, 2.0f);

    /// <summary>
    /// Multiplier passed to FruitMagnet, scaling both the sideways pull and the extra fall per
    /// frame.
    /// </summary>
    [SerializeField]
    private float basketPullForce = 0.8f;

    /// <summary>
    /// Cap on comboCount, which multiplies every good catch's points; it also sizes the combo meter
    /// in Start.
    /// </summary>
    [SerializeField]
    private int maxCombo = 5;


    [Header("Prefabs")]
    [SerializeField]
    private MinigameFruit[] fruitPrefabs;

    [Header("Bounds")]
    [SerializeField]
    private float minX = -14.0f;
    [SerializeField]
    private float maxX = 14.0f;

    [SerializeField]
    private float fruitSpawnY = 10.0f;
    [SerializeField]
    private float fruitMinY = -10.0f;
    [SerializeField]
    private float fruitSpawnOffset = 1.0f;

    /// <summary>
    /// Time on the ElapsedRoundTime clock when the next row is due; each spawned row advances it by
    /// spawnInterval.
    /// </summary>
    private float nextSpawnTime = 0.0f;

    [Header("Difficulty")]
    [SerializeField]
    private int[] difficultyLevels;
    private FruitCatchingKitList.FruitKitType kitDifficulty = FruitCatchingKitList.FruitKitType.Easy;

    private FruitCatchingCharacter playerCharacter = null;

    /// <summary>
    /// Both maps are keyed by FruitID, so fruitPrefabs must hold at most one prefab per ID.
    /// </summary>
    private Dictionary<MinigameFruit.FruitIDs, MinigameFruit> fruitPrefabDic = new Dictionary<MinigameFruit.FruitIDs, MinigameFruit>();
    private Dictionary<MinigameFruit.FruitIDs, ObjectPool<MinigameFruit>> fruitPool = new Dictionary<MinigameFruit.FruitIDs, ObjectPool<MinigameFruit>>();
    /// <summary>
    /// Fruit currently in play; RemoveFruit recycles a fruit only if it is still in this list.
    /// </summary>
    private List<MinigameFruit> activeFruit = new List<MinigameFruit>();

    private MinigameFruit[] badFruit = null;
    private MinigameFruit[] goodFruit = null;

    private FruitCatchingKit currentFruitKit = null;        // The FruitCatchingKit that is currently being spawned
    private int rowsSpawned = 0;                            // How many rows of fruit have been spawned in the current kit
    private Vector3 minVec3;
    private Vector3 maxVec3;

    private int comboCount = 0;
    /// <summary>
    /// comboCount stops at maxCombo while streakCount keeps counting until ResetCombo.
    /// </summary>
    private int streakCount = 0;
    private int goldFruitsCaught = 0;

    /// <summary>
    /// Queue asks for a Bonus kit on the next LoadNextKit; current marks fruit spawned from the kit
    /// now running.
    /// </summary>
    private bool comboRushTimeQueue = false;
    private bool comboRushTimeCurrent = false;


    public override UIMinigame UIObject
    {
        get
        {
            return UIMaster.MinigameFruitCatching;
        }
    }

    public override PanelID UIPanel
    {
        get
        {
            return PanelID.MinigameFruitCatching;
        }
    }

    public float MinX
    {
        get { return minX; }
    }
    public float MaxX
    {
        get { return maxX; }
    }
    public float MinY
    {
        get { return fruitMinY; }
    }
    public float MaxY
    {
        get { return fruitSpawnY; }
    }


    public override void Exit()
    {
        base.Exit();
        BGMusicManager.SetMusic(BGMusicManager.Music.None);
    }

    void Start()
    {
        goodFruit = Array.FindAll(fruitPrefabs, x => x.NutritionType == MinigameFruit.NutritionTypes.Good);
        badFruit = Array.FindAll(fruitPrefabs, x => x.NutritionType == MinigameFruit.NutritionTypes.Bad);

        // Pool all our fruit
        for (int i = 0; i < fruitPrefabs.Length; ++i)
        {
            // Dictionary.Add throws if two prefabs share a FruitID.
            fruitPrefabDic.Add(fruitPrefabs[i].FruitID, fruitPrefabs[i]);
            fruitPool[fruitPrefabs[i].FruitID] = new ObjectPool<MinigameFruit>();
            fruitPool[fruitPrefabs[i].FruitID].SetAttachTransform(fruitRoot);
            fruitPool[fruitPrefabs[i].FruitID].Prefill(fruitPrefabs[i], 2);
        }

        // Row endpoints at the spawn height, shifted right by fruitSpawnOffset; with the defaults
        // they sit at x = -13 and x = 15.
        minVec3 = new Vector3(minX + fruitSpawnOffset, fruitSpawnY, 0.0f);
        maxVec3 = new Vector3(maxX + fruitSpawnOffset, fruitSpawnY, 0.0f);

        UIMaster.MinigameCommon.InitComboMeter(UIMaster.MinigameFruitCatching.comboIcon, maxCombo);
    }
    public override void Begin()
    {
        base.Begin();

        BGMusicManager.SetMusic(BGMusicManager.Music.MinigameFruit);

        // Clearing the kit makes the first row of a new game load a kit at Easy difficulty.
        kitDifficulty = FruitCatchingKitList.FruitKitType.Easy;
        currentFruitKit = null;

        ResetCombo();
        goldFruitsCaught = 0;

        // Destroying the previous character keeps exactly one player when Begin runs again.
        if (playerCharacter)
        {
            GameObject.Destroy(playerCharacter.gameObject);
        }
        playerCharacter = GameObject.Instantiate(characterPrefab, characterRoot, false);
    }


    protected override void OnRoundStateChanged(MinigameState _oldState, MinigameState _newState)
    {
        base.OnRoundStateChanged(_oldState, _newState);

        switch (_newState)
        {
            case MinigameState.PreRound:
                UIMaster.MinigameCommon.SetPauseButtonEnabled(true);

                break;
            case MinigameState.InProgress:
                // Spawning is scheduled from this moment, on ElapsedRoundTime, the same clock the
                // Update loop compares against, so the first row comes on time.
                nextSpawnTime = this.ElapsedRoundTime;
                break;
            default:
                break;
        }
    }

    private void FruitMagnet(float _dTime, MinigameFruit _fruit, float _forceMultiplier = 1.0f)
    {
        Vector3 fruitPos = _fruit.Position;
        // The pull zone runs from 1 unit below the collider to basketPullDist.y above it. Inside
        // it the fruit's x moves toward the collider by diff*dt*force: diff 0.5, dt 0.02 and force
        // 0.8 give 0.008. Its y also gets Physics.gravity.y*dt*force, which speeds its fall while
        // gravity points down.
        if (fruitPos.y < playerCharacter.colldierPosition.y + basketPullDist.y)
        {
            if (fruitPos.y > playerCharacter.colldierPosition.y - 1.0f)
            {
                float diff = fruitPos.x - playerCharacter.colldierPosition.x;
                if (Mathf.Abs(diff) < basketPullDist.x)
                {
                    fruitPos.x -= diff * _dTime * _forceMultiplier;
                    fruitPos.y += Physics.gravity.y * _dTime * _forceMultiplier;
                    _fruit.Position = fruitPos;
                }
            }
        }
    }

    private void FruitSplat(MinigameFruit _fruit)
    {
        // Dropping good fruit breaks the combo; dropping bad fruit only plays a sound.
        switch (_fruit.NutritionType)
        {
            case MinigameFruit.NutritionTypes.Good:
                ResetCombo();
                AudioController.Play("MG_FruitImpact_Ground_Fresh");
                break;
            case MinigameFruit.NutritionTypes.Bad:
                AudioController.Play("MG_FruitImpact_Ground_Rotten");
                break;
            default:
                break;
        }

        FXMaster.EmitFX(FXTypes.Minigame_Fruit_Splat, _fruit.Position);
        RemoveFruit(_fruit);
    }

    protected override void UpdateMinigameInProgress(float _dTime)
    {
        base.UpdateMinigameInProgress(_dTime);

        for (int i = 0; i < activeFruit.Count; ++i)
        {
            MinigameFruit fruit = activeFruit[i];

            fruit.UpdateShadow();
            fruit.UpdateStinkLines();

            // Magnet!
            FruitMagnet(_dTime, fruit, basketPullForce);

            if (fruit.Position.y < fruitMinY)
            {
                FruitSplat(fruit);
                // RemoveFruit took this element out of activeFruit, so the next fruit now sits at
                // index i and must not be skipped.
                --i;
            }
        }

        // A long frame spawns several rows to catch up: with nextSpawnTime 1.0, interval 0.2 and
        // elapsed time 1.5, it spawns three rows and leaves nextSpawnTime at 1.6.
        while (this.ElapsedRoundTime > nextSpawnTime)
        {
            nextSpawnTime += spawnInterval;

            SpawnFruitRow();
        }
    }

    private void StartComboRushTime()
    {
        comboRushTimeQueue = true;

        rowsSpawned = 0;
        ResetCombo();
        // Raising the combo to 1 keeps rush catches from scoring PointValue*0, because rush fruit
        // never raises the combo themselves.
        IncreaseCombo(null);
        UIMaster.MinigameCommon.UpdateCombo(comboCount);

        LoadNextKit();
    }

    private void LoadNextKit()
    {
        // Difficulty rises at most one step per kit load, and only while the score exceeds the
        // current level's threshold; it never goes past Hard.
        if (kitDifficulty < FruitCatchingKitList.FruitKitType.Hard)
        {
            // Check the current game score to see if you get a harder kit
            if (Score > difficultyLevels[(int)kitDifficulty])
            {
                ++kitDifficulty;
            }
        }

        if (comboRushTimeQueue)
        {
            currentFruitKit = DataLoader.FruitCatchingKitList.GetRandomKit(FruitCatchingKitList.FruitKitType.Bonus);
        }
        else
        {
            currentFruitKit = DataLoader.FruitCatchingKitList.GetRandomKit(kitDifficulty);
        }
        // Moving the flag from queue to current means each rush request yields exactly one Bonus
        // kit.
        comboRushTimeCurrent = comboRushTimeQueue;
        comboRushTimeQueue = false;
        rowsSpawned = 0;
    }

    public MinigameFruit SpawnFruit(MinigameFruit _prefab, Vector3 _spawnPos)
    {
        // The pool indexer needs the prefab's FruitID to be among fruitPrefabs and throws if it is
        // not; Init runs after the transform is placed.
        MinigameFruit fruit = fruitPool[_prefab.FruitID].RetrieveOrCreate(_prefab, true);
        fruit.transform.position = _spawnPos;
        fruit.transform.rotation = MeldaRia.Consts.identity;
        fruit.Init();

        activeFruit.Add(fruit);

        return fruit;
    }

    public MinigameFruit SpawnFruit(MinigameFruit.FruitIDs _fruitID, Vector3 _spawnPos)
    {
        // None cells in a kit layout are empty slots, so SpawnFruitRow gets null and skips them.
        if (_fruitID == MinigameFruit.FruitIDs.None)
        {
            return null;
        }

        MinigameFruit result;
        if (fruitPrefabDic.TryGetValue(_fruitID, out result) == false)
        {
            Debug.LogError("No MinigameFruit prefab for " + _fruitID + ". Add a prefab to the list.");
            return null;
        }

        return SpawnFruit(result, _spawnPos);
    }

    public MinigameFruit SpawnFruit(MinigameFruit _prefab)
    {
        // Picks a random x across the full bounds, offset by this object's position, unlike rows,
        // which use minVec3 and maxVec3 directly.
        float spawnX = UnityEngine.Random.Range(minX, maxX);
        Vector3 spawnPos = new Vector3(spawnX, fruitSpawnY, 0) + this.transform.position;

        return SpawnFruit(_prefab, spawnPos);
    }

    public MinigameFruit SpawnFruit()
    {
        // Calc bad fruit chance
        float badFruitProb = badFruitChance.Evaluate(this.ElapsedMinigameTime);
        MinigameFruit fruitPrefab = null;
        if (UnityEngine.Random.Range(0.0f, 1.0f) < badFruitProb)
        {
            // Bad fruit
            fruitPrefab = EdUtils.GetRandom<MinigameFruit>(badFruit);
        }
        else
        {
            // Good fruit
            fruitPrefab = EdUtils.GetRandom<MinigameFruit>(goodFruit);
        }

        return SpawnFruit(fruitPrefab);
    }

    public void SpawnFruitRow()
    {
        // Loads a kit on the first row after Begin cleared it.
        if (currentFruitKit == null)
        {
            LoadNextKit();
        }

        // Reads kit cells as fruitKit[height*i + (height - rowsSpawned - 1)], so rows come out
        // bottom row of the layout first. Each column holds height cells, so height is the
        // column stride.
        int width = currentFruitKit.kitSize.x;
        int height = currentFruitKit.kitSize.y;
        for (int i = 0; i < width; ++i)
        {
            // With height 3, rowsSpawned 0 and column 1, this reads index 3*1 + 2 = 5. With width
            // 4, the lerp uses t = 0, 0.25, 0.5 and 0.75, giving x -13, -6, 1 and 8 with the
            // defaults, so the last column stops short of maxVec3.
            MinigameFruit fruit = this.SpawnFruit((MinigameFruit.FruitIDs)currentFruitKit.fruitKit[height * i + (height - rowsSpawned - 1)],
                Vector3.Lerp(minVec3, maxVec3, (float)i / (float)width));
            if (fruit)
            {
                fruit.isRushTimeFruit = comboRushTimeCurrent;
            }
        }

        ++rowsSpawned;
        // After the kit's last row, the next kit loads so the following call starts a fresh
        // layout.
        if (rowsSpawned == height)
        {
            LoadNextKit();
        }
    }

    public void RemoveFruit(MinigameFruit _fruit)
    {
        // Removal is guarded by the list, so removing a fruit twice never recycles it twice.
        if (activeFruit.Remove(_fruit))
        {
            fruitPool[_fruit.FruitID].Recycle(_fruit);
        }
    }

    private void IncreaseCombo(MinigameFruit _fruit)
    {
        ++streakCount;
        if (comboCount < maxCombo)
        {
            comboCount++;
        }

        UIMaster.MinigameCommon.UpdateCombo(comboCount);
    }

    private void ResetCombo()
    {
        comboCount = 0;
        streakCount = 0;

        UIMaster.MinigameCommon.UpdateCombo(comboCount);
    }

    public void PlayerCaughtFruit(MinigameFruit _fruit)
    {
        // Don't continue to collect this fruit if it's below the 'mouth'
        if (_fruit.Position.y < playerCharacter.colldierPosition.y)
        {
            return;
        }

        playerCharacter.OnCaughtFruit(_fruit);
        _fruit.OnCaughtByPlayer(playerCharacter);

        // Bad fruit costs a life, runs the lose check and breaks the combo.
        if (_fruit.NutritionType == MinigameFruit.NutritionTypes.Bad)
        {
            AddLife(-1);
            CheckForLose();
            ResetCombo();

            FXMaster.EmitFX(FXTypes.Minigame_Fruit_Catch_Bad, _fruit.Position);
        }
        else
        {
            // Rush fruit doesn't raise the combo, so the value set when the rush began stays in
            // force.
            if (!comboRushTimeQueue && !_fruit.isRushTimeFruit)
            {
                IncreaseCombo(_fruit);
            }

            FXMaster.EmitFX(FXTypes.Minigame_Fruit_Catch_Good, playerCharacter.BasketContainer.position);
            if (MinigameManager.CurrentState == MinigameStates.InPlay)
            {
                // The combo rises before scoring, so a first good catch from zero earns
                // PointValue*1; with PointValue 10 and combo 3 it earns 30. The flyout shows only
                // in play, but the score is always added.
                CreatePointsFlyout(_fruit.Position, UIMaster.MinigameFruitCatching.pointsFlyoutOffset, _fruit.PointValue * comboCount);
            }
            AddScore(_fruit.PointValue * comboCount);

            if (_fruit.IsGoldFruit)
            {
                ++goldFruitsCaught;
            }
        }

        RemoveFruit(_fruit);
    }

    public override void EOR()
    {
        // Removing from the end avoids shifting the list, and each removal returns the fruit to
        // its pool.
        while (activeFruit.Count > 0)
        {
            RemoveFruit(activeFruit[activeFruit.Count - 1]);
        }

        // Goal and achievement progress is reported only when the round scored something.
        if (Score > 0)
        {
            GoalSystem.ProgressGoals(Goal.GoalTypes.FriendshipFarmPlay, 1);
            GoalSystem.ProgressGoalsTowardsFixedTarget(Goal.GoalTypes.FriendshipFarmReachScore, Score);
            GoalSystem.ProgressGoalsTowardsFixedTarget(Goal.GoalTypes.FriendshipFarmCollectGoldFruits, goldFruitsCaught);

            GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.PartyPals, 1);
        }

        base.EOR();

        AudioController.Stop("MG_Player_Footstep");
    }
}
