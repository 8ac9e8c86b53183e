using System.Collections;
using UnityEngine;


/// <summary>For UIMinigameHatching.</summary>
public class MinigameHatching : MinigameBase
{
    //
    //  Public
    //

    public enum States
    {
        None = -1,
        Rubbing = 0,
        Tapping,
        Rocking,
        NUM_STATES
    }

    public enum ColorChannels
    {
        Red = 0,
        Green,
        Blue,
        None
    }

    /// <summary>Do not set directly. Use EnterState()</summary>
    public States PreviousState { get; set; }

    /// <summary>Do not set directly. Use EnterState()</summary>
    public States CurrentState { get; set; }

    /// <summary>Character we're about to reveal.</summary>
    public ItemData UnlockedCharacter
    {
        get { return targetUnlockChracter; }
    }

    public override UIMinigame UIObject
    {
        get
        {
            return UIMaster.MinigameHatching;
        }
    }

    public override PanelID UIPanel
    {
        get
        {
            return PanelID.MinigameHatching;
        }
    }

    protected virtual bool CanExitOnTitleScreen
    {
        get
        {
            return false;
        }
    }

    [Header("Gameplay Settings")]
    [SerializeField]
    private float timeBetweenMinigames;


    //  [RocknRoll]
    [Header("Gameplay - Rolling")]
    [SerializeField]
    private GameObject rollTarget;          //  Moves the visual indicator
    [SerializeField]
    private Transform rollTargetPivot;      // Part of rollTarget
    [SerializeField]
    private Animator animRollTarget;        // Part of rollTarget

    [SerializeField]
    private float nearTiltTargetThreshold;   //  Within this many degrees you get "close" audio and vibrations

    [Header("Hierarcy")]
    [SerializeField]
    private GameObject eggHierarchy;
    [SerializeField]
    private EggHatchingArt egg;
    [SerializeField]
    private Transform characterArtContainer;
    public Animator cameraAnim;

    //  Audio
    [Header("Audio")]
    [SerializeField]
    private string audioGlobalAura;
    [SerializeField]
    private string audioEggHatch;
    [SerializeField]
    private string audioEggRoundUp;
    [SerializeField]
    private string audioEggRevealCommon;
    [SerializeField]
    private string audioEggRevealRare;
    [SerializeField]
    private string audioEggRevealEpic;

    //
    //  Private
    //
    internal CharacterArt characterArt;         // Character being displayed on the egg
    private ItemData targetUnlockChracter;      // Defines this character

    private float betweenTimer = 0.0f;      // Time spent between minigames

    private int activeMinigame = 0;         // How many active minigame eggs we have

    private EggHatchMinigame currentMinigame;
    private float currentProgress;


    //  [Rubbing]
    [Header("Gameplay - Rubbing")]
    [SerializeField]
    private float rubbingBeforeCompletion = 100.0f;    //  How many rubs to turn 360 degrees, AKA 100%
    [SerializeField]
    private float rubbingRollDamp = 5.0f;  //  While not rubbing, this is the rate of decay to rolling

    //  [RocknRoll]
    [SerializeField]
    private int winTiltCount = 4;
    [SerializeField]
    private float rollingRollDamp = 5.0f;  //  Rate of decay for target

    [Header("Minigames")]
    [SerializeField]
    private int minigamesToOpen = 3;

    // ================ FUNCTIONS ================

    public override void Init()
    {
        base.Init();
        eggHierarchy.SetActive(true);

        //  Ensure we don't have two
        rollTarget.SetActive(false);

        //  Create one
        if (this.characterArt == null)
        {
            //  Find unlock character defs
            for (int i = 0; i < EORData.genericReward.items.Count; i++)
            {
                targetUnlockChracter = GameMaster.InventoryManager.GetItemDefaults(EORData.genericReward.items[i].ItemId);
                if (targetUnlockChracter.ItemClass == ItemTypes.Character)
                {
                    break;
                }
            }

            // Art is created only once per instance. Later Init calls reuse the existing
            // characterArt and unlock target.
            characterArt = Instantiate(ResourceManager.GetCharacterArt(targetUnlockChracter.PlacementData.ItemObjectResource));
            MeldaRia.Transforms.ParentAndResetTransform(characterArt.transform, characterArtContainer);
            MeldaRia.Transforms.SetLayerRecursively(characterArt.transform, 13);
            StartCoroutine(PlayIntroAnim());

            // Begin look at character
            egg.SetCameraLookTarget(characterArt.AllBones["c_spine_00_JNT_SKL"]);

            // Determine if the hatchling is a new species, and set the animation accordingly. The
            // hatchling is already in the inventory, so a new species is owned once.
            bool isNew = GameMaster.InventoryManager.GetDefaultOwnedCount(targetUnlockChracter.ItemId_Hash) <= 1;
            egg.SetRarity(targetUnlockChracter.Rarity, isNew);
        }



        MinigameManager.Begin();
    }
    IEnumerator PlayIntroAnim()
    {
        // Intro animations start a frame later, after the instantiated art has been parented and
        // set up.
        yield return new WaitForEndOfFrame();

        egg.PlayIntroAnim();
        characterArt.PlayIntroAnim();
        cameraAnim.Play("Intro");
    }

    protected override void UpdateCurrenyUI(bool _on)
    {
        if (_on)
        {
            UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Off, UI_MainMenu.Buttons.Currency_PlayerLvl | UI_MainMenu.Buttons.Currency_Visitors | UI_MainMenu.Buttons.Currency_Regular | UI_MainMenu.Buttons.Currency_Premiums | UI_MainMenu.Buttons.Currency_VIP, true);
        }
        else
        {
            UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Enabled, UI_MainMenu.Buttons.Currency_PlayerLvl | UI_MainMenu.Buttons.Currency_Visitors | UI_MainMenu.Buttons.Currency_Regular | UI_MainMenu.Buttons.Currency_Premiums | UI_MainMenu.Buttons.Currency_VIP, true);
            // UIMinigameCommon.Begin hid the bar, and a hatch has no common end of round to show it again.
            PanelManager.Instance.EnableScreenInstant(PanelID.Currency);
        }
    }

    public override void UpdateMinigame(float _dTime)
    {
        base.UpdateMinigame(_dTime);

        // We haven't started a minigame yet!
        if (CurrentState == States.None)
        {
            //  Tick down to our next minigame
            betweenTimer += _dTime;

            //  Update "between" states
            if (currentMinigame != null)
            {
                currentMinigame.UpdateEndMinigame(_dTime);
            }
            else
            {
                egg.RollEgg(_dTime);
            }

            //  Time to start the next minigame minigame!
            if (betweenTimer >= timeBetweenMinigames)
            {
                // The finished round's ending is completed before the next round replaces
                // currentMinigame.
                if (currentMinigame != null)
                {
                    currentMinigame.FinishEndMinigame();
                }

                EnterRandomState();
                betweenTimer = 0;
            }
        }
        // We have already started
        else
        {
            MinigameUpdate(_dTime);
            MinigameLateUpdate();
        }
    } //  UpdateMinigame()


    protected override void OnRoundStateChanged(MinigameState _oldState, MinigameState _newState)
    {
        base.OnRoundStateChanged(_oldState, _newState);

        switch (_newState)
        {
            case MinigameState.PreRound:
                break;
            case MinigameState.InProgress:
                EnterRandomState();
                break;
            default:
                break;
        }
    }

    public override void Begin()
    {
        base.Begin();
        UIObject.Begin();

        //
        //  AUDIO
        //
        // Play main bird song
        AudioController.Play(audioGlobalAura);
    }


    public void HatchimalHasLanded()
    {
        egg.PlayRaritySound(audioEggRevealCommon, audioEggRevealRare, audioEggRevealEpic);

        Haptics.Play(HapticTypes.HeavyImpact);
    }


    public override void EOR()
    {
        // Note: the normal end of round sound will play when the reward panel shows up (OnShowHatchimalReveal/Panel_Result.Begin)
        Haptics.Play(HapticTypes.Success);
        AudioController.Play(audioEggHatch);

        cameraAnim.Play("Hatching", 0, 0);
        egg.OnEggHatched();

        UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Enabled, UI_MainMenu.Buttons.GoToOutdoor, true);

        GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.HatchingFirstEgg);
        AudioController.Stop(audioGlobalAura);
        MinigameManager.SetPendingEggHatched();
        MinigameManager.EOR(false);
    } //  EOR()

    private void MinigameUpdate(float _dTime)
    {
        if (currentMinigame != null)
        {
            currentMinigame.UpdateMinigame(_dTime);
        }
    } //  MinigameUpdate()

    private void MinigameLateUpdate()
    {
        if (!egg)
        {
            return;
        }

        if (currentMinigame != null)
        {
            currentProgress = currentMinigame.GetMinigameProgress();
        }
        else
        {
            currentProgress = 0;
        }

        // Progress is not shown on the egg once all rounds are done.
        if (activeMinigame < minigamesToOpen)
        {
            switch (CurrentState)
            {
                case States.Rubbing:
                    egg.OnRubProgress(currentProgress);
                    break;
                case States.Rocking:
                    break;
                default:
                    break;
            }
        }
    } //  MinigameLateUpdate()

    /// <summary>
    /// Returns the new state taken. Sets the state to none for invalid selections.
    /// </summary>
    private States EnterRandomState()
    {
        //  Don't enter a new state if we're done
        if (activeMinigame >= minigamesToOpen)
        {
            return States.None;
        }

        States totalStates = States.NUM_STATES;

        //  Filter out states depending on supported accelerometers
        if (SystemInfo.supportsAccelerometer == false)
        {
            // Without an accelerometer, Rocking becomes the exclusive upper bound, so only Rubbing
            // and Tapping are picked.
            totalStates = States.Rocking;
        }

        States state = (States)Random.Range(0, (int)totalStates);

        //  Don't queue the same state and ensure we look for a new one if we land on the previous state
        while (state == PreviousState)
        {
            ++state;
            if (state == totalStates)
            {
                state = States.Rubbing;
            }
        }

        EnterState(state);
        return state;
    } //  EnterRandomState()

    private IEnumerator DEBUG_QUEUE_NEXT_MINIGAME(States _debugState)
    {
        yield return new WaitForSeconds(2.0f);
        EnterState(_debugState);
    }


    public void StageProgressAnimComplete()
    {
        EnterRandomState();
    }


    private void EnterState(States _newState)
    {
        switch (_newState)
        {
            case States.Rubbing:
                currentMinigame = new EggHatchMinigameRubbing(this, GameMaster.ActiveCamera, egg.mainCollider,
                    rubbingBeforeCompletion, rubbingRollDamp, egg);
                egg.SetInstruction(States.Rubbing);

                cameraAnim.SetTrigger("MG_Rubbing");
                break;
            case States.Tapping:
                currentMinigame = new EggHatchMinigameTapping(this, GameMaster.ActiveCamera, egg);
                egg.SetInstruction(States.Tapping);

                cameraAnim.SetTrigger("MG_Tapping");
                break;
            case States.Rocking:
                currentMinigame = new EggHatchMinigameRocking(this, winTiltCount, rollTarget, rollTargetPivot,
                    animRollTarget, nearTiltTargetThreshold, rollingRollDamp, egg);
                egg.SetInstruction(States.Rocking);

                cameraAnim.SetTrigger("MG_Rocking");
                break;
        }

        //  Track current state
        CurrentState = _newState;

        //  Start if we got a new one
        if (currentMinigame != null)
        {
            currentMinigame.StartMinigame();
        }

    } //  EnterState()


    private IEnumerator StartNextStateDelayed()
    {
        yield return new WaitForSeconds(timeBetweenMinigames);
        EnterRandomState();
    }


    /// <summary>
    /// Function finishes off current minigame. Call before you start the next state.
    /// </summary>
    public void FinishMinigame()
    {
        if (currentMinigame != null)
        {
            currentMinigame.StartEndMinigame();
        }

        egg.SetEggRollTarget(0);
        currentMinigame = null;

        PreviousState = CurrentState;
        CurrentState = States.None;

        activeMinigame++;

        if (minigamesToOpen > activeMinigame)
        {
            //
            //  Still has minigames to play
            //

            // Crack the egg if it's the first minigame
            if (activeMinigame == 1)
            {
                egg.SetState(EggHatchingArt.HatchingState.Hatching);
            }

            // Egg play spin fx
            egg.PlayStageProgressAnim();
            cameraAnim.Play("EggHatch_StageProgress");
            Haptics.Play(HapticTypes.MediumImpact);
            // The fraction of rounds finished. For example, after 1 of 3 rounds this is 0.333.
            egg.OnMinigameChanged((float)activeMinigame / minigamesToOpen);
            AudioController.Play(audioEggRoundUp);
        }
        else
        {
            EOR();
        }
    }


    public void OnShowRewards()
    {
        egg.OnShowRewards();
    }


    public void EggRollTargetReady()
    {
        ((EggHatchMinigameRocking)currentMinigame).RefreshRoalGoal();
    } //  EggRollTargetReady()
} //  Class MinigameHatching
