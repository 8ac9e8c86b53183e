/*
 * Drives the egg's visuals across the hatching minigames. Minigames set a roll target directly or
 * through SpringEgg's rub wobble, then call RollEgg each frame to smooth the egg's angle and move
 * it along tilt curves. OnMinigameChanged, OnEggHatched and FinishReveal step the crack, wobble
 * and party animators and the rarity display through the stages. OnEnable resets everything to the
 * pre-hatch look and caches the rub emission modules that ToggleRubFX needs, so rub effects can't
 * be toggled before the first enable. Start creates the tap effects and a copy of the tracing
 * items that GetTracingItem draws from.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;

public class EggHatchingArt : MonoBehaviour
{
    [System.Serializable]
    public class RubProgressEvent : UnityEvent<float> {}

    public enum HatchingState
    {
        PreHatch,
        Hatching,
        PostHatch,
    }

    [Header("General")]
    public Collider mainCollider;
    public GameObject rewardHatchimal;
    public GameObject eggArt;
    public Transform eggPivot;
    [SerializeField] Animator eggAnim;
    [SerializeField] Animator eggOverlayAnim;
    [SerializeField] Animator eggWobbleAnim;
    [SerializeField] GameObject[] rarityHierarchies;
    [SerializeField] GameObject flasher;
    [SerializeField] LookAtConstraint cameraLookConstraint;

    [Header("Rolling")]
    [SerializeField] float maxEggRollAngle;
    [SerializeField] AnimationCurve tiltXPosOffset;
    [SerializeField] AnimationCurve tiltYPosOffset;

    [Header("UI")]
    [SerializeField] GameObject[] rarityTags;
    [SerializeField] GameObject rarityPin;
    [SerializeField] Animator rarityPinAnim;
    [SerializeField] GameObject newPin;
    [SerializeField] Animator instructionAnim;
    public GameObject instructionLocator;

    [Header("Tap Points")]
    [SerializeField] Collider[] tapCollidersTop;
    [SerializeField] Collider[] tapCollidersMiddle;
    [SerializeField] Collider[] tapCollidersBottom;
    [SerializeField] GameObject tapSuccessPFXPrefab;
    [SerializeField] GameObject tapPFXPrefab;
    
    [Header("Tracing Items")]
    [SerializeField] DrawTextureErase[] tracingItems;

    [Header("Egg Rubbing")]
    [SerializeField] AnimationCurve eggWobbleCurve;
    [SerializeField] float wobbleSpeed;
    [SerializeField] float wobbleRotSpeed;
    [SerializeField] float maxTilt;
    [SerializeField] float wobbleDuration;
    [SerializeField] float wobbleFrequency;

    [Header("PFX")]
    [SerializeField] Animator animPartySupplies;
    [SerializeField] ParticleSystem[] pfxPartySupplies;
    [SerializeField] Gradient[] partySuppliesRarityGradients;
    [SerializeField] ParticleSystem stageClearedPFX;
    [SerializeField] Transform rubPFXRoot;
    [SerializeField] ParticleSystem[] rubPFX;
    [SerializeField] TrailRenderer rubTrail;

    HatchingState currentState;
    int characterRarityIndex;
    bool isNewCharacter;

    private static readonly int animHashTap = Animator.StringToHash("Tap");
    private static readonly int animHashRub = Animator.StringToHash("Rub");
    private static readonly int animHashRock = Animator.StringToHash("Rock");

    /// <summary>
    /// Built once on the first OnEnable and reused, so ToggleRubFX can switch emission without
    /// fetching modules each call.
    /// </summary>
    ParticleSystem.EmissionModule[] rubPFXEmissionModules;
    ParticleSystem tapSuccessPFX;

    /// <summary>
    /// A working copy of tracingItems: GetTracingItem removes each pick, so each item is handed out
    /// at most once after Start.
    /// </summary>
    List<DrawTextureErase> tracingItemsList;

    #region Rolling
    Vector3 rollEuler;
    Vector3 rollPos;
    /// <summary>
    /// currentRoll chases rollTarget through SmoothDamp, and rollVelocity is SmoothDamp's running
    /// velocity. All are in degrees around z.
    /// </summary>
    float currentRoll;
    float rollTarget;
    float rollVelocity;
    float rollDamp;

    public float GetMaxEggTiltAngle() { return maxEggRollAngle; }
    #endregion

    #region Start/Enable
    void Start()
    {
        // Tracing items
        tracingItemsList = new List<DrawTextureErase>(tracingItems);

        // Tap PFX
        GameObject go = GameObject.Instantiate(tapSuccessPFXPrefab);
        // A single success effect, moved to each tap point when played.
        tapSuccessPFX = go.GetComponent<ParticleSystem>();

        // Tapping
        for (int i = 0; i < tapCollidersTop.Length; i++)
            GameObject.Instantiate(tapPFXPrefab, tapCollidersTop[i].transform);

        for (int i = 0; i < tapCollidersMiddle.Length; i++)
            GameObject.Instantiate(tapPFXPrefab, tapCollidersMiddle[i].transform);

        for (int i = 0; i < tapCollidersBottom.Length; i++)
            GameObject.Instantiate(tapPFXPrefab, tapCollidersBottom[i].transform);
    }

    void OnEnable()
    {
        // Rub PFX
        if (rubPFXEmissionModules == null)
        {
            rubPFXEmissionModules = new ParticleSystem.EmissionModule[rubPFX.Length];
            for (int i = 0; i < rubPFXEmissionModules.Length; i++)
                rubPFXEmissionModules[i] = rubPFX[i].emission;
        }

        // Shows only the first rarity hierarchy; OnMinigameChanged later switches to the one at
        // the rarity index plus 1.
        for (int i = 0; i < rarityHierarchies.Length; i++)
            rarityHierarchies[i].SetActive(i == 0);

        // Egg
        eggArt.SetActive(true);
        ToggleRubFX(false);

        // UI
        newPin.SetActive(false);
        rarityPin.SetActive(false);
        instructionLocator.SetActive(false);

        // Initial state
        eggOverlayAnim.SetInteger("CrackIndex", 0);
        eggWobbleAnim.SetInteger("WobbleIndex", 0);
        animPartySupplies.SetInteger("StageIndex", 0);
        rollPos = MeldaRia.Consts.Vec3Zero;
        rollEuler = MeldaRia.Consts.Vec3Zero;

        // Since PreHatch is the enum's default, this also resets tilt and the wobble timer through
        // SetState's leaving-state switch.
        SetState(HatchingState.PreHatch);
    }

    public void SetCameraLookTarget(Transform _target)
    {
        ConstraintSource source = new ConstraintSource();
        source.sourceTransform = _target;
        source.weight = 1f;

        // The first call adds a source with full weight; later calls replace source 0.
        if (cameraLookConstraint.sourceCount == 0)
        {
            cameraLookConstraint.AddSource(source);
        }
        else
        {
            cameraLookConstraint.SetSource(0, source);
        }
    }

    /// <summary>
    /// An explicit cast, so it throws if the current minigame is not a hatching one.
    /// </summary>
    MinigameHatching HatchingMinigame => (MinigameHatching)MinigameManager.CurrentMinigameBase;
    UIMinigameHatching HatchingMinigameUI => (UIMinigameHatching)MinigameManager.CurrentMinigameBase.UIObject;

    #endregion

    #region State Controls
    public void PlayIntroAnim()
    {
        eggAnim.Play("Intro");
    }

    public void IntroAnimComplete()
    {
        HatchingMinigame.ProgressRoundState(false);
    }

    public void PlayStageProgressAnim()
    {
        eggAnim.Play("EggHatch_StageProgress");
    }

    Vector3 prevRubDir;
    float wobbleProgress;
    float wobbleTimer;
    float wobble;
    float tiltAmount;

    /// <summary>
    /// Calcultes the position and rotation of the 1 side snap of the egg when the user rubs
    /// </summary>
    /// <param name="_deltaTime">deltaTime from Update</param>
    public void SpringEgg(float _deltaTime, Vector3 _deltaPos, float _rubSpeed)
    {
        // dotDir's sign tells whether this rub moves right or left; dotPrev is positive while the
        // rub keeps roughly the same direction as last frame.
        float dotDir = Vector3.Dot(MeldaRia.Consts.Vec3Right, _deltaPos);
        float dotPrev = Vector3.Dot(_deltaPos, prevRubDir);

        // The wobble timer grows while a rub continues in one direction, goes to zero when it
        // reverses, and runs down when there is no rub. It is then clamped to 0 through
        // wobbleDuration.
        if (_rubSpeed > 0)
        {
            if (dotPrev > 0f)
            {
                wobbleTimer += _deltaTime;
            }
            else
            {
                wobbleTimer = 0f;
            }
        }
        else
        {
            wobbleTimer -= _deltaTime;
        }


        if (wobbleTimer > wobbleDuration)
        {
            wobbleTimer = wobbleDuration;
        }
        else if (wobbleTimer < 0f)
        {
            wobbleTimer = 0;
        }

        wobbleProgress = wobbleTimer / wobbleDuration;

        // With a duration of 1 and a timer of 0.5, progress is 0.5. With a frequency of 10 and a
        // curve value of 0.4 this gives sin(2), about 0.91, which is negated for a leftward rub.
        wobble = Mathf.Sin(wobbleProgress * wobbleFrequency * eggWobbleCurve.Evaluate(wobbleProgress));

        if (dotDir < 0)
        {
            wobble *= -1;
        }

        // Eases the tilt toward wobble times -maxTilt, for example -18.2 with a maxTilt of 20, at
        // a rate set by deltaTime times wobbleSpeed.
        tiltAmount = Mathf.Lerp(tiltAmount, wobble * -maxTilt, _deltaTime * wobbleSpeed);

        SetEggRollTarget(tiltAmount);



        // Idle frames store a zero delta, so the next rub sees dotPrev 0 and restarts the wobble
        // timer.
        prevRubDir = _deltaPos;
    }

    /// <summary>
    /// Updates the roll of the egg
    /// </summary>
    public void RollEgg(float _dTime)
    {

        // The smooth time is frame time times rollDamp, so a higher damp means a slower roll. A
        // dTime of 0.016 with a damp of 10 gives 0.16 s.
        currentRoll = Mathf.SmoothDamp(currentRoll, rollTarget, ref rollVelocity, _dTime * rollDamp);
        rollEuler.z = currentRoll;
        eggPivot.rotation = Quaternion.Euler(rollEuler);

        bool flipped = currentRoll < 0f;
        float flipMod = flipped ? -1 : 1;

        // progress is the absolute roll as a fraction of the max. A roll of -15 with a max of 30
        // gives 0.5 with flipped set, so the egg sits at x = -curveX(0.5), y = curveY(0.5).
        float progress = (currentRoll / maxEggRollAngle) * flipMod;

        rollPos = GetEggRollPos(progress, flipped);

        eggPivot.localPosition = rollPos;


    }

    

    public void SetRollDamp(float _tiltSpeed)
    {
        rollDamp = _tiltSpeed;
    }

    /// <summary>
    /// Target angle local to the table
    /// </summary>
    public void SetEggRollTarget(float _targetRollEuler)
    {
        // Clamping here keeps every caller, including SpringEgg and the rocking target, inside the
        // egg's tilt range.
        rollTarget = Mathf.Clamp(
            _targetRollEuler, 
            -maxEggRollAngle, 
            maxEggRollAngle);
    }

    public float GetEggRoll()
    {
        return currentRoll;
    }

    public Vector3 GetEggRollPos(float _progress, bool _flipped)
    {
        return new Vector3(
            tiltXPosOffset.Evaluate(_progress) * (_flipped ? -1 : 1),
            tiltYPosOffset.Evaluate(_progress),
            0);
    }

    #endregion

    #region Minigame Callbacks
    public Collider[] GetTapColliders()
    {
        // Always exactly three colliders, one random pick from each row, so each row needs at
        // least one collider.
        Collider[] tapColliders = new Collider[3];
        tapColliders[0] = tapCollidersTop[Random.Range(0, tapCollidersTop.Length)];
        tapColliders[1] = tapCollidersMiddle[Random.Range(0, tapCollidersMiddle.Length)];
        tapColliders[2] = tapCollidersBottom[Random.Range(0, tapCollidersBottom.Length)];

        return tapColliders;
    }

    public DrawTextureErase GetTracingItem()
    {
        // Returns null once every item has been handed out.
        if (tracingItemsList.Count > 0)
        {
            int index = Random.Range(0, tracingItemsList.Count);
            DrawTextureErase item = tracingItemsList[index];
            tracingItemsList.Remove(item);

            return item;
        }

        return null;
    }

    public void OnTapSuccessful(Vector3 _worldPos)
    {
        eggAnim.Play("Tapped", 0, 0f);
        if (tapSuccessPFX != null)
        {
            tapSuccessPFX.transform.position = _worldPos;
            tapSuccessPFX.Play();
        }
    }

    public void OnRubProgress(float _progress)
    {
    }

    public void OnEggHatched()
    {
        PlayStageClearedPFX();

        eggAnim.SetTrigger("Hatching");
        eggOverlayAnim.SetInteger("CrackIndex", 3);
        eggWobbleAnim.SetInteger("WobbleIndex", 3);

        // A damp of 1 and a target of 0 make the egg settle upright quickly during the hatch.
        SetRollDamp(1);
        SetEggRollTarget(0);

        instructionLocator.SetActive(false);
    }

    public void OnMinigameChanged(float _progress)
    {
        PlayStageClearedPFX();

        // Progress of 0.6 or more sets stage 2. From 0.3 it sets stage 1 and also shows the rarity
        // pin, the rarity hierarchy and the flasher. Below 0.3 only the cleared effect plays. For
        // example, 0.5 gives stage 1. The stage 2 branch does not itself turn on the rarity pin or
        // hierarchy.
        if(_progress >= 0.6f)
        {
            eggOverlayAnim.SetInteger("CrackIndex", 2);
            eggWobbleAnim.SetInteger("WobbleIndex", 2);
            animPartySupplies.SetInteger("StageIndex", 2);
        }
        else if (_progress >= 0.3f)
        {
            eggOverlayAnim.SetInteger("CrackIndex", 1);
            eggWobbleAnim.SetInteger("WobbleIndex", 1);
            animPartySupplies.SetInteger("StageIndex", 1);

            rarityPin.SetActive(true);

            for (int i = 0; i < rarityHierarchies.Length; i++)
                rarityHierarchies[i].SetActive(i == characterRarityIndex + 1);

            flasher.SetActive(true);
            
        }
    }

    public void FinishReveal()
    {
        eggArt.SetActive(false);
        flasher.SetActive(false);
        float delay;

        // The integer Range excludes its upper bound, so this picks 0, 1 or 2.
        int randIndex = Random.Range(0, 3);

        HatchingMinigame.characterArt.PlayHatchAnim(randIndex);
        flasher.SetActive(true);

        if (isNewCharacter)
        {
            //Toggle the New pin to be seen here
            delay = (rarityPinAnim.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.125f) % 1;
            StartCoroutine(EdUtils.Delay(delay, delegate {
                newPin.SetActive(isNewCharacter);
            }));
        }


        SetState(HatchingState.PostHatch);
    }

    public void OnShowRewards()
    {
        animPartySupplies.enabled = false;
    }

    public void PlayGiggleSFX()
    {
        AudioController.Play("Egg_Rub_Giggle");
        AudioController.Play("Egg_Rub_Rattle");
    }
    #endregion

    #region State/Instruction
    public void SetState(HatchingState _state)
    {
        // The first switch acts on the state being left: leaving PreHatch clears the rub tilt and
        // wobble timer.
        switch (currentState)
        {
            case HatchingState.PreHatch:
                tiltAmount = 0;
                wobbleTimer = 0;
                break;
            case HatchingState.Hatching:
                break;
            case HatchingState.PostHatch:
                break;
        }

        currentState = _state;

        switch (_state)
        {
            case HatchingState.PreHatch:
                break;
            case HatchingState.Hatching:
                break;
            case HatchingState.PostHatch:
                break;
        }
    }

    public void SetInstruction(MinigameHatching.States _state)
    {
        // Tapping does not turn the locator on here; the tapping minigame does that when it is
        // built.
        switch (_state)
        {
            case MinigameHatching.States.Rubbing:
                instructionLocator.SetActive(true);
                instructionAnim.Play(animHashRub, 0, 0f);
                break;
            case MinigameHatching.States.Tapping:
                instructionAnim.Play(animHashTap, 0, 0f);
                break;
            case MinigameHatching.States.Rocking:
                instructionLocator.SetActive(true);
                instructionAnim.Play(animHashRock, 0, 0f);
                break;
        }
    }

    public void SetRarity(RarityTypes _rarity, bool _isNewCharacter)
    {
        // Any other rarity keeps the previous index.
        switch (_rarity)
        {
            case RarityTypes.Common:
                characterRarityIndex = 0;
                break;
            case RarityTypes.Rare:
                characterRarityIndex = 1;
                break;
            case RarityTypes.UltraRare:
                characterRarityIndex = 2;
                break;
        }

        isNewCharacter = _isNewCharacter;

        for (int i = 0; i < rarityTags.Length; i++)
            rarityTags[i].SetActive(i == characterRarityIndex);

        ParticleSystem.MinMaxGradient g = new ParticleSystem.MinMaxGradient(partySuppliesRarityGradients[characterRarityIndex]);
        // Each particle's start colour is picked at random from the rarity's gradient.
        g.mode = ParticleSystemGradientMode.RandomColor;

        for (int i = 0; i < pfxPartySupplies.Length; i++)
        {
            ParticleSystem.MainModule m = pfxPartySupplies[i].main;
            m.startColor = g;
        }
    }

    public void PlayRaritySound(string _soundCommon, string _soundRare, string _soundUltraRare)
    {
        // Doubling the index maps Common 0 to 1 through Max, Rare 1 to 2 and UltraRare 2 to 4.
        switch (Mathf.Max(characterRarityIndex << 1, 1))
        {
            case 1: AudioController.Play(_soundCommon); break;
            case 2: AudioController.Play(_soundRare); break;
            case 4: AudioController.Play(_soundUltraRare); break;
        }
    }

    public void PlayStageClearedPFX()
    {
        stageClearedPFX.Play();
    }

    public void ToggleRubFX(bool _enabled)
    {
        // Needs the modules cached in OnEnable.
        for(int i = 0; i < rubPFXEmissionModules.Length; i++)
        {
            rubPFXEmissionModules[i].enabled = _enabled;
        }

        rubTrail.emitting = _enabled;
    }

    public void UpdateRubFXPos(Vector3 _pos)
    {
        rubPFXRoot.position = _pos;
    }
    #endregion
}
