/*
 * Plays turn-on and turn-off animations for a group of inventory buttons and reports their
 * completion to the owning UI_ScrollPages. The R and L methods choose the animator state for each
 * side. TurnOffComplete and TurnOnComplete forward to parentPageHandler, which must be assigned
 * before they run.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InvButtonCntr : MonoBehaviour {

    [SerializeField] private Animator anim;
    /// <summary>
    /// Hashes are computed once per instance from state names, which must match the Animator's
    /// states for Play to find them.
    /// </summary>
    public readonly int animHash_TurnOff_R = Animator.StringToHash("TurnOff");
    public readonly int animHash_TurnOn_R = Animator.StringToHash("TurnOn");
    public readonly int animHash_TurnOff_L = Animator.StringToHash("TurnOff_L");
    public readonly int animHash_TurnOn_L = Animator.StringToHash("TurnOn_L");

    /// <summary>
    /// Internal, so it is set from outside this class and stays null until then.
    /// </summary>
    internal UI_ScrollPages parentPageHandler;
	
	public void TurnOff_R() {
        anim.Play(animHash_TurnOff_R);
    }

    public void TurnOn_R() {
        anim.Play(animHash_TurnOn_R);
    }
    public void TurnOff_L() {
        anim.Play(animHash_TurnOff_L);
    }

    public void TurnOn_L() {
        anim.Play(animHash_TurnOn_L);
    }

    public void TurnOffComplete() {
        parentPageHandler.TurnOffComplete();
    }

    public void TurnOnComplete() {
        parentPageHandler.TurnOnComplete();
    }
}
