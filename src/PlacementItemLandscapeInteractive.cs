/*
 * Runs a landscape item that roaming characters interact with. It plays entry and exit animations
 * chosen by subclasses, along with the matching entry, idle and exit sounds. The item's
 * RoamingInteractionObject is subscribed while the item is registered and after a successful drop.
 * It is unsubscribed while the item is being placed, so nothing can use it mid-move.
 */
using ClockStone;
using MeldaRia;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlacementItemLandscapeInteractive : PlacementItemLandscape
{
    [Header("Landscape Item Interactive - Hierarchy")]
    [SerializeField]
    protected Animator myAnimator;

    [Header("Landscape Item Interactive - Audio")]
    [SerializeField]
    protected string entryAudio;
    [SerializeField]
    protected string idleAudio;
    [SerializeField]
    protected string exitAudio;

    /// <summary>
    /// Animator state hashes are computed once and shared; subclasses choose among them through
    /// MyActionsEntryAnim and MyActionsExitAnim.
    /// </summary>
    protected static int idle = Animator.StringToHash("Idle");

    protected static int swingEntry = Animator.StringToHash("Swing_Entry");
    protected static int swingExit = Animator.StringToHash("Swing_Exit");

    protected static int slideEntry = Animator.StringToHash("Slide");
    protected static int slidegExit = Animator.StringToHash("Slide_Exit");

    protected static int diveEntry = Animator.StringToHash("Dive_Jump");
    protected static int diveExit = Animator.StringToHash("Dive_Land");

    /// <summary>
    /// Both default to 0; subclasses override them with one of the hashes above.
    /// </summary>
    protected virtual int MyActionsEntryAnim => 0;
    protected virtual int MyActionsExitAnim => 0;

    private RoamingInteractionObject myInteractionObject = null;
    #region Init
    public override void Init(Dictionary<string, string> _data, bool _fromLoad = false)
    {
        base.Init(_data, _fromLoad);

        // The interaction component is fetched once here. OnRegister, OnDeregister,
        // SetStatePlacing and OnDropped all use it without a null check.
        myInteractionObject = GetComponent<RoamingInteractionObject>();
    }
    #endregion

    #region Animations
    public int PlayMyEntryAction()
    {
        if (myAnimator)
        {
            myAnimator.Play(MyActionsEntryAnim);
        }
        
        if (!string.IsNullOrEmpty(entryAudio))
        {
            var entryInteractAudio = PlayAudio(entryAudio);

            // The idle sound starts only if the entry sound actually played, and it is given that
            // sound's volume and clip length.
            if (entryInteractAudio && !string.IsNullOrEmpty(idleAudio))
            {
                PlacementManagerLandscape.PlayAudioSpatial(idleAudio, transform, entryInteractAudio.volume, entryInteractAudio.clipLength);
            }
        }

        return MyActionsEntryAnim;
    }

    public int PlayMyExitAction()
    {
        if (myAnimator)
        {
            myAnimator.Play(MyActionsExitAnim);
        }
        
        if (!string.IsNullOrEmpty(exitAudio))
        {
            PlayAudio(exitAudio);
        }

        // The idle sound is stopped by name even when no exit sound is set.
        if (!string.IsNullOrEmpty(idleAudio))
        {
            AudioController.Stop(idleAudio);
        }

        return MyActionsExitAnim;
    }
    #endregion

    #region Register
    public override void OnRegister()
    {
        base.OnRegister();
        myInteractionObject.Subscribe();
    }
    public override void OnDeregister()
    {
        base.OnDeregister();
        myInteractionObject.Unsubscribe();
    }
    #endregion

    #region Placement Functions
    protected override void SetStatePlacing(States _fromState)
    {
        base.SetStatePlacing(_fromState);
        
        if (myAnimator)
        {
            myAnimator.Play(idle);
        }

        // Unsubscribing during placement keeps characters from using the item while it is being
        // moved; OnDropped subscribes it again only on a successful drop.
        myInteractionObject.Unsubscribe();
    }

    protected override void OnDropped(DropResult _result)
    {
        base.OnDropped(_result);

        //only need to setup interactions when dropped in the landscape
        if (_result == DropResult.Success)
        {
            myInteractionObject.Subscribe();
        }
    }
    #endregion
}
