/*
 * Runs one character's roaming as a frame-stepped state machine: Waiting, then Rotating, then
 * Walking, then back to Waiting. Interact is entered through StartInteracting. State code edits
 * the position and rotation fields, and UpdateTransform copies them to the transform after each
 * step, so interaction objects can drive the pose through those fields. The Reset hooks are empty
 * here; CharacterRoamOutdoor rolls the times and targets. Expected order is InitBase, then
 * Subscribe to fetch RoamData, then the manager calls UpdateRoaming each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MeldaRia;

public class CharacterRoam : MonoBehaviour, ISelectable {
    #region Data Containers

    /// <summary>
    /// CharacterRoamOutdoor rolls each duration as its average plus a random amount between 0 and
    /// its offset. maxDistance sets the side of the roam search square.
    /// </summary>
    public class RoamData {
        public float walkSpeed;
        public float averageInteractTime;
        public float offsetInteractTime;
        public float averageCooldownTime;
        public float offsetCooldownTime;
        public float averageWaitTime;
        public float offsetWaitTime;
        public float maxDistance;

        public RoamData(float _speed, float _avgInteractTime, float _offestInteractTime, float _avgCooldownTime, float _offestCooldownTime, float _avgWaitTime, float _offestWaitTime, float _maxDist) {
            walkSpeed = _speed;
            averageInteractTime = _avgInteractTime;
            offsetInteractTime = _offestInteractTime;
            averageCooldownTime = _avgCooldownTime;
            offsetCooldownTime = _offestCooldownTime;
            averageWaitTime = _avgWaitTime;
            offsetWaitTime = _offestWaitTime;
            maxDistance = _maxDist;
        }
    }

    #endregion

    protected CharacterRoam.RoamData myRoamData;

    [SerializeField]
    protected bool isRoaming;
    protected RoamingStates currentState;

    /// <summary>
    /// swimSettingVal holds the last SetSwimming argument. wasSettingSwim records that a true call
    /// was followed by a false one, which SetSwimming uses to confirm leaving the water.
    /// </summary>
    bool swimSettingVal;
    bool wasSettingSwim;
    /// <summary>
    /// Swimming scales walk speed by Consts.Half instead of Consts.One.
    /// </summary>
    private float CurrentSpeed { get { return myRoamData.walkSpeed * (isSwimming ? Consts.Half : Consts.One); } }
    bool isSwimming;

    public bool IsSwimming {
        get { return isSwimming; }
    }

    protected Transform myTrans;
    protected CharacterArt myCharacterArt;
    public CharacterArt CharacterArt {
        get { return myCharacterArt; }
    }


    //INFO: IMPORTANT
    //position, rotation and forward are critical for renderinging state inbetweens

    protected Vector3 position;
    protected Quaternion rotation;
    protected Vector3 forward;

    protected Vector3 targetPosition;
    protected Quaternion targetRotation;

    protected RoamingInteractionObject interactingObject;
    protected Transform targetInteractionPoint;
    /// <summary>
    /// Transform pose captured when an interaction starts, exposed to interaction objects.
    /// </summary>
    protected Vector3 preInteractionPosition;
    protected Quaternion preInteractionRotation;


    /// <summary>
    /// An interaction is active while interactTimer &lt; interactTime, and cooldown while
    /// cooldownTimer &lt; cooldownTime. StopInteracting ends an interaction by setting the timer
    /// equal to the time.
    /// </summary>
    protected float interactTime;
    protected float interactTimer;
    public float InteractTimer {
        get { return interactTimer; }
    }
    public float InteractTime {
        get { return interactTime; }
    }

    protected float cooldownTime;
    protected float cooldownTimer;

    protected float waitTime;
    protected float waitTimer;

    public Transform TargetInteractionPoint {
        get { return targetInteractionPoint; }
    }
    public Vector3 PreInteractionPosition {
        get { return preInteractionPosition; }
    }
    public Quaternion PreInteractionRotation {
        get { return preInteractionRotation; }
    }


    #region Public Callable Functions
    public void InitBase(CharacterArt _characterArt, Vector3 _position) {
        cooldownTimer = UnityEngine.Random.Range(-cooldownTime, 0);
        interactTimer = 0;
        myCharacterArt = _characterArt;

        myTrans = base.transform;
        position = _position;
        rotation = myTrans.rotation;

        waitTime = UnityEngine.Random.Range(0, waitTime * 2);

        CharacterRoamAnimatorCallback cb = myCharacterArt.CharAnim.gameObject.AddComponent<CharacterRoamAnimatorCallback>();
        cb.Init(this);
    }

    public virtual void Subscribe() {
        // Must come before the Reset calls, because the subclass resets read myRoamData.
        myRoamData = GameMaster.CharacterManager.SubscribeRoamer(this);
        currentState = RoamingStates.Waiting;

        ResetCooldownTime();
        ResetWaitTime();
    }
    public virtual void Unsubscribe() {
        // Skipped during shutdown, when the manager may already be gone.
        if (GameMaster.instance != null && GameMaster.CharacterManager != null && !GameMaster.ApplicationQuitting) {
            GameMaster.CharacterManager.UnsubscribeRoamer(this);
        }
    }

    public virtual bool Selected() {
        AudioController.Play(DataLoader.AudioDatabase.GetAudioGeneric(GenericSounds.HatchimalsHello));
        return true;
    }

    public virtual void Deselected() {

    }

    void OnDestroy() {
        if (GameMaster.ApplicationQuitting) { return; }
        // Releases any group and interaction point so the manager and object keep no membership
        // for a destroyed roamer.
        StopInteracting();
    }

    public void UpdateRoaming() {
        // With roaming off nothing advances, not even cooldown, and the transform is left
        // untouched.
        if (!isRoaming) {
            return;
        }

        Roam();
        UpdateTransform();
    }

    public void SetSwimming(bool _swimming = false) {
        // Trace of the manager's per-frame false-then-true calls. On the first frame in range, the
        // true call sees wasSwimming false and starts swimming. Staying in range changes nothing.
        // The first frame out of range only sets wasSettingSwim; the second consecutive frame out
        // sees wasSwimming true and stops swimming.
        bool wasSwimming = wasSettingSwim;
        wasSettingSwim = swimSettingVal && !_swimming;
        swimSettingVal = _swimming;

        if (!wasSwimming && swimSettingVal) {
            isSwimming = true;
            myCharacterArt.SetBoolByHash(CharacterArt.animHashDiveJump, true);
            myCharacterArt.SetBoolByHash(CharacterArt.animHashDiveLand, true);
            myCharacterArt.SetBoolByHash(CharacterArt.animHashSwimming, true);
        }
        else if (wasSwimming && !swimSettingVal) {
            isSwimming = false;
            myCharacterArt.SetBoolByHash(CharacterArt.animHashSwimming, false);
        }
    }

    public virtual void SetRoam(bool _roaming) {
        isRoaming = _roaming;
    }
    public virtual void SetPosition(Vector3 _newPos) {
        position = _newPos;
    }
    public virtual void SetRotation(Quaternion _newRot) {
        rotation = _newRot;
    }

    public void StartInteracting(List<CharacterRoam> _characterRoam, Vector3 _avgPos) {
        // Set before the guard, so a roamer already interacting still turns toward a new group
        // centroid.
        targetRotation = Quaternion.LookRotation(_avgPos - position, Vector3.up);

        if (!StartInteracting()) {
            return;
        }
    }

    public void StartInteracting(CharacterRoam _characterRoam) {
        if (!StartInteracting()) {
            return;
        }
        // Here facing is set only when the interaction actually starts.
        targetRotation = Quaternion.LookRotation(_characterRoam.position - position, Vector3.up);

    }

    public void StartInteracting(RoamingInteractionObject _interactionObject) {
        if (!StartInteracting()) {
            return;
        }
        interactingObject = _interactionObject;
        // Runs after ResetInteractTime, so the object can replace the freshly rolled duration.
        interactingObject.OverrideInterationTime(ref interactTime);

    }

    bool StartInteracting() {
        // Refuses during cooldown or an active interaction. On success it snapshots the pose, and
        // ResetInteractTime begins the new interaction.
        if (cooldownTimer < cooldownTime || interactTimer < interactTime) {
            return false;
        }
        preInteractionPosition = myTrans.position;
        preInteractionRotation = myTrans.rotation;
        currentState = RoamingStates.Interact;
        ResetInteractTime();
        return true;
    }

    public void SetTargetInteractionPoint(Transform _targetPoint) {
        targetInteractionPoint = _targetPoint;
    }

    public void StopInteracting() {
        if (CharacterArt.isActiveAndEnabled) {
            CharacterArt.ForceIdle();
        }
        // The state stays Interact until the next Interact call sees the elapsed timer and calls
        // NextState.
        interactTimer = interactTime;
        ResetCooldownTime();

        GameMaster.CharacterManager.LeaveInteractionGroup(this);

        if (interactingObject) {
            // Receives targetInteractionPoint before NextState clears it.
            interactingObject.RemoveRoamer(this, targetInteractionPoint);
        }
        interactingObject = null;
    }

    public bool IsInCooldown() {
        return cooldownTimer < cooldownTime;
    }
    public bool IsInInteraction() {
        return interactTimer < interactTime;
    }

    public bool IsInInteractionObject() {
        // Separates object interactions from group ones, which have no object.
        return IsInInteraction() && interactingObject != null;
    }

    #endregion

    #region Internal Use Functions

    /// <summary>
    /// Base hooks do nothing; CharacterRoamOutdoor overrides them.
    /// </summary>
    protected virtual void ResetCooldownTime() {

    }
    protected virtual void ResetInteractTime() {

    }
    protected virtual void ResetWalkTime() {

    }
    protected virtual void ResetWaitTime() {

    }

    protected virtual void Cooldown() {
        // Called every frame from Roam whatever the state, so cooldown elapses while waiting,
        // walking or interacting.
        if (cooldownTimer < cooldownTime) {
            cooldownTimer += Time.deltaTime;
        }
    }

    protected virtual void Wait() {
        // Moves on in the frame the timer reaches waitTime. A wait already elapsed, such as
        // waitTime 0, moves on at once.
        if (waitTimer < waitTime) {
            waitTimer += Time.deltaTime;
            if (waitTimer >= waitTime) {
                NextState();
            }
        }
        else {
            NextState();
        }
    }

    protected virtual void Rotate() {

        if (Quaternion.Angle(rotation, targetRotation) > Consts.One) {
            // A fixed 2.5 degrees per frame, not scaled by deltaTime, so a 90 degree turn takes
            // about 36 frames to get within the 1 degree tolerance.
            rotation = Quaternion.RotateTowards(rotation, targetRotation, 2.5f);
            if (Quaternion.Angle(rotation, targetRotation) <= Consts.One && waitTimer >= waitTime) {
                NextState();
            }
        }
        else {
            NextState();
        }
    }

    protected virtual void Walk() {
        // Arrives once within 0.05 squared units, about 0.22 units. MoveTowards never overshoots.
        if (Vector3.SqrMagnitude(position - targetPosition) > 0.05f) {
            position = Vector3.MoveTowards(position, targetPosition, CurrentSpeed * Time.deltaTime);
        }
        else {
            NextState();
        }
    }
    public void FinishInteractionAnimation() {
        interactingObject.InteractionAnimationFinished(this);
    }

    protected virtual void Interact() {
        if (interactTimer < interactTime) {
            float prevTimer = interactTimer;
            interactTimer += Time.deltaTime;
            if (targetInteractionPoint) {
                if (interactingObject) {
                    // The object computes the pose from the timer value before this frame's
                    // increment.
                    interactingObject.Interact(this, prevTimer, out position, out rotation);
                }
                else { throw new UnityException("interactingObject is not set to an instance of an object. Can not call Interact()"); }
            }
            else {
                // Without a point, as in group interactions, the roamer turns toward
                // targetRotation and fidgets.
                if (Quaternion.Angle(rotation, targetRotation) > Consts.One) {
                    rotation = Quaternion.RotateTowards(rotation, targetRotation, 2.5f);
                }
                if (myCharacterArt) {
                    myCharacterArt.PlayFidgetAnim(false);
                }
                else { throw new UnityException("myCharacterArt is not set to an instance of an object. Can not call PlayFidgetAnim()"); }
            }
            if (interactTimer >= interactTime) {
                NextState();
            }
        }
        else {
            NextState();
        }
    }

    protected virtual void Roam() {
        switch (currentState) {
            case RoamingStates.Waiting:
                Wait();
                break;
            case RoamingStates.Rotating:
                Rotate();
                break;
            case RoamingStates.Walking:
                Walk();
                break;
            case RoamingStates.Interact:
                Interact();
                break;
        }

        // Runs after the state step, every frame.
        Cooldown();
    }
    protected virtual void NextState() {
        switch (currentState) {
            case RoamingStates.Waiting:
                currentState = RoamingStates.Rotating;
                break;
            case RoamingStates.Rotating:
                ResetWalkTime();
                currentState = RoamingStates.Walking;
                break;
            case RoamingStates.Walking:
                ResetWaitTime();
                currentState = RoamingStates.Waiting;
                break;
            case RoamingStates.Interact:
                // StopInteracting calls LeaveInteractionGroup again, which then finds no entry.
                GameMaster.CharacterManager.LeaveInteractionGroup(this);
                StopInteracting();

                ResetWaitTime();
                currentState = RoamingStates.Waiting;
                targetInteractionPoint = null;
                break;
        }
    }

    protected void UpdateTransform() {
        // Skipped until InitBase caches the transform.
        if (!myTrans) { return; }

        myTrans.position = position;
        myTrans.rotation = rotation;
    }


    #endregion

    public bool CanBeSelected() {
        return true;
    }

    /// <summary>
    /// Forwards to the virtual Selected so subclass overrides also apply.
    /// </summary>
    void ISelectable.Selected() {
        Selected();
    }
}
