using UnityEngine;

/// <summary>
/// A visiting pet that is not one of the player's items: it only roams, from when its
/// environment registers it until it deregisters it.
/// </summary>
public abstract class VisitorHatchimal : MonoBehaviour
{
    protected CharacterArt characterArt;
    protected CharacterRoam characterRoam;

    public virtual void OnRegister()
    {
        characterRoam.Subscribe();
    }

    public virtual void OnDeregister()
    {
        characterRoam.Unsubscribe();
    }
}
