/*
 * Wraps a character's Animator with cached parameter hashes and helpers that set the bools,
 * triggers and floats for held, walk, idle, hatch, pose, fidget and fruit minigame animations.
 * Awake fills the AllBones lookup from the serialized bone list, or logs an error and skips it
 * when jointsRoot is missing. Pose and fidget requests are throttled per character through
 * timestamps with random jitter. BodyType is passed by accessory code when attaching items to this
 * character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterArt : MonoBehaviour
{
    [Header("Hierarchy")]
    [SerializeField] Animator charAnim;                    // Animator set in Inspector
    public Animator CharAnim { get { return charAnim; } }

    [SerializeField] Transform jointsRoot;                 // Root node of the Joints Pathway of this character, set in Inspector
    public Transform JointsRoot { get { return jointsRoot; } }

    [Header("Minigame Locators")]
    [SerializeField] Transform fruitCatchingHeadNode;
    public Transform FruitCatchingHeadNode { get { return fruitCatchingHeadNode; } }

    [Header("Icon")]
    public Vector3 iconCameraOffsetPosition;
    public Vector3 iconCameraOffsetEuler;
    public string iconAnimState;
    public float iconAnimStateNormalizedTime;
    public Color iconStrokeColor = Color.black;

    [Header("Character Values")]
    [SerializeField] BodyTypes bodyType;                    // Body type of this character (used to see what accessories can be placed on this character)
    public BodyTypes BodyType { get { return bodyType; } }

    /// <summary>
    /// Name and bone pairs filled in the Inspector and copied into AllBones by RegisterAllBones.
    /// </summary>
    [SerializeField] BoneData[] cachedBoneData;
    /// <summary>
    /// Stays null if Awake returned early because jointsRoot was unset.
    /// </summary>
    public Dictionary<string, Transform> AllBones { get; private set; }

    // Random Idle Anims
    DateTime lastPlayedPose;
    /// <summary>
    /// Default DateTime values lie far in the past, so the first pose and fidget always pass the
    /// throttle.
    /// </summary>
    DateTime lastPlayedFidget;
    /// <summary>
    /// Seconds, shared by the pose and fidget throttles.
    /// </summary>
    protected float fidgetFrequency = 3f;

    [Header("Egg Hatching")]
    [SerializeField] Vector3 scaleInsideEgg = new Vector3(0.3f, 0.3f, 0.3f);

    #region Animator Hashes
    /// <summary>
    /// Layer index whose weight ToggleAnimOverlayLayer switches between 0 and 1.
    /// </summary>
    public static readonly int animLayerIndexOverlay = 1;   // Animator Layer Index for anims which overlap the main states

    #region State Hashes - Correspond to individual (main layer) animation states found on Animator
    /// <summary>
    /// Hashes are computed once; each string must match a state or parameter name on the Animator.
    /// </summary>
    public static readonly int animHashIdle = Animator.StringToHash("Idle");
    public static readonly int animHashHeld = Animator.StringToHash("Held");
    public static readonly int animHashInEgg = Animator.StringToHash("InEgg");
    public static readonly int animHashHatched = Animator.StringToHash("Hatched");
    public static readonly int animHashWalk = Animator.StringToHash("Walk");
    public static readonly int animHashSit = Animator.StringToHash("Sit");
    public static readonly int animHashSleep = Animator.StringToHash("Sleeping");
    public static readonly int animHashBounce = Animator.StringToHash("Bouncing");
    public static readonly int animHashSwimming = Animator.StringToHash("Swimming");
    public static readonly int animHashDiveJump = Animator.StringToHash("Dive_Jump");
    public static readonly int animHashDiveLand = Animator.StringToHash("Dive_Land");
    #endregion

    #region Animator Overlay Layer Hashes - Correspond to animations stored on Animator in a layer to overlap the main states
    public static readonly int animHashPickup = Animator.StringToHash("Pickup");

    public static readonly int animHashPose = Animator.StringToHash("Pose");
    public static readonly int animHashFidget = Animator.StringToHash("Fidget");

    /// <summary>
    /// Float parameters that pick which variant of the pose, fidget or hatch animation plays.
    /// </summary>
    public static readonly int animHashPoseVar = Animator.StringToHash("Pose_Variation");
    public static readonly int animHashFidgetVar = Animator.StringToHash("Fidget_Variation");
    public static readonly int animHashHatchVar = Animator.StringToHash("Hatch_Variation");

    #region Minigame Animator Hashes
    public static readonly int animHashDance = Animator.StringToHash("Spin");

    // Fruit Minigame Hashes
    public static readonly int animHashSway = Animator.StringToHash("Sway");
    public static readonly int animHashCatchIdle = Animator.StringToHash("Catch_Idle");
    public static readonly int animHashCatchHappy = Animator.StringToHash("Happy_React");
    public static readonly int animHashCatchSad = Animator.StringToHash("Bad_React");
    #endregion
    #endregion
    #endregion

    void Awake()
    {
        // Without jointsRoot the bones are not registered and AllBones stays null.
        if (!jointsRoot)
        {
            Debug.LogError("jointsRoot not set for "+gameObject.name+". PLEASE SET jointRoot!!");
            return;
        }

        RegisterAllBones();
    }

    public void ToggleAnimOverlayLayer(bool _enabled)
    {
        charAnim.SetLayerWeight(animLayerIndexOverlay, (_enabled) ? 1f : 0f);
    }

    /// <summary>
    /// Clears each movement bool, then jumps straight to the Idle state instead of waiting for
    /// transitions; Held is not cleared.
    /// </summary>
    public void ForceIdle()
    {
        SetBoolByHash(animHashSit, false);
        SetBoolByHash(animHashSleep, false);
        SetBoolByHash(animHashBounce, false);
        SetBoolByHash(animHashSwimming, false);
        SetBoolByHash(animHashWalk, false);
        charAnim.Play(animHashIdle);
    }

    #region Anim State Functions
    public void SetHeldAnim(bool _on)
    {
        if (_on)
        {
            // Pickup fires only when turning held on, not when releasing.
            charAnim.SetTrigger(animHashPickup);
        }

        charAnim.SetBool(animHashHeld, _on);

        // Turn off sit, sleeping and bouncing
        SetBoolByHash(animHashSit, false);
        SetBoolByHash(animHashSleep, false);
        SetBoolByHash(animHashBounce, false);
    }

    public void SetWalkAnim(bool _on)
    {
        charAnim.SetBool(animHashWalk, _on);
    }

    public void PlayPoseAnim(bool _force = false)
    {
        // With fidgetFrequency 3, lastPlayedPose becomes now plus a random -1 to 3 seconds, so the
        // next unforced pose is allowed after 2 to 6 seconds.
        var timeSinceLastPose = DateTime.Now - lastPlayedPose;
        if (!_force && timeSinceLastPose.TotalSeconds < fidgetFrequency)
            return;

        // Play Character's Animation
        charAnim.SetTrigger(animHashPose);
        // The int overload of Random.Range excludes the maximum, so the variant is 0, 1 or 2.
        charAnim.SetFloat(animHashPoseVar, UnityEngine.Random.Range(0, 3));
        AudioController.Play("SFX_Anim_Pose");

        lastPlayedPose = DateTime.Now + TimeSpan.FromMilliseconds(UnityEngine.Random.Range(-1f, fidgetFrequency)*1000);
    }

    public void PlayFidgetAnim(bool _force = false)
    {
        var timeSinceLastFidget = DateTime.Now - lastPlayedFidget;
        if (!_force && timeSinceLastFidget.TotalSeconds < fidgetFrequency)
            return;

        charAnim.SetTrigger(animHashFidget);
        charAnim.SetFloat(animHashFidgetVar, UnityEngine.Random.Range(0, 3));
        // Fidget audio is positioned at the character, whereas the pose sound is played without a
        // position.
        PlacementManagerLandscape.PlayAudioSpatial("VO_Hatch_Chatting_Lp", transform);
        lastPlayedFidget = DateTime.Now + TimeSpan.FromMilliseconds(UnityEngine.Random.Range(-1f, fidgetFrequency)*1000);
    }
    #endregion

    #region Special Anim Functions
    public void PlayIntroAnim()
    {
        charAnim.transform.localScale = scaleInsideEgg;
        charAnim.SetTrigger(animHashInEgg);
    }

    public void PlayHatchAnim(int _animVariantIndex)
    {
        charAnim.transform.localScale = Vector3.one;
        // The variant index is passed as a float parameter.
        charAnim.SetFloat(animHashHatchVar, _animVariantIndex);
        charAnim.SetTrigger(animHashHatched);
    }
    #endregion

    #region Minigame Anims

    #region Fruit
    public void PlayCatchSwayAnim(float _swayLevel)
    {
        CharAnim.SetFloat(animHashSway, _swayLevel);
    }

    public void PlayCatchFruitAnim(MinigameFruit.NutritionTypes _goodCatch)
    {
        switch (_goodCatch)
        {
            case MinigameFruit.NutritionTypes.Good:
                charAnim.SetTrigger(animHashCatchHappy);
                break;

            case MinigameFruit.NutritionTypes.Bad:
                charAnim.SetTrigger(animHashCatchSad);
                break;

            // Any other nutrition type jumps straight to the catch idle state instead of firing a
            // trigger.
            default:
                charAnim.Play(animHashCatchIdle);
                break;
        }
    }
    #endregion

    #endregion

    #region Generic Animator Toggle Functions
    public void PlayAnimByHash(int _hash)
    {
        charAnim.Play(_hash);
    }

    public void SetBoolByHash(int _hash, bool _toggle = true)
    {
        charAnim.SetBool(_hash, _toggle);
    }

    public void ToggleAnimByHash(int _hash)
    {
        charAnim.SetTrigger(_hash);
    }
    #endregion

    #region Utility Functions
    public void RegisterAllBones()
    {
        // Rebuilt from scratch on every call; a repeated bone name keeps the first bone and logs
        // an error.
        AllBones = new Dictionary<string, Transform>();
        if (AllBones.Count != 0)
        {
            return;
        }

        AllBones.Clear();

        foreach (var item in cachedBoneData)
        {
            if (AllBones.ContainsKey(item.Name))
            {
                Debug.LogError("Duplicate bones! '" + MeldaRia.Transforms.GetFullName(transform) + "' has duplicate bones named '" + item.Name + "'");
            }
            else
            {
                AllBones.Add(item.Name, item.Bone);
            }
        }
    }
    #endregion

    [Serializable]
    public class BoneData
    {
        public string Name;
        public Transform Bone;
    }
}
