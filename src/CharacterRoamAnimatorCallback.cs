using UnityEngine;

/// <summary>
/// Sits beside a roamer's Animator and passes its animation events on to the roamer.
/// </summary>
public class CharacterRoamAnimatorCallback : MonoBehaviour
{
    private CharacterRoam roamer;

    public void Init(CharacterRoam _roamer)
    {
        roamer = _roamer;
    }

    // Called by the interaction animations.
    public void FinishInteractionAnimation()
    {
        // The event also plays when the clip runs outside an interaction object, where the roamer
        // has no object to tell.
        if (roamer && roamer.IsInInteractionObject())
        {
            roamer.FinishInteractionAnimation();
        }
    }
}
