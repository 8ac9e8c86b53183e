using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The part of a swing, slide, pond or seat that roaming pets use. Each interaction point seats
/// one roamer at a time (with no points set, the object itself is the one seat). A roamer that is
/// accepted is drawn from where it stood to its point, held there for its interaction time and
/// put back where it stood on the last frame.
/// </summary>
public class RoamingInteractionObject : MonoBehaviour
{
    [SerializeField]
    protected Transform[] interactionPoints = null;
    /// <summary>
    /// Seconds an interaction lasts here; 0 keeps the roamer's own interaction time.
    /// </summary>
    [SerializeField]
    protected float interactionTime = 0f;
    /// <summary>
    /// Seconds the roamer takes to move from where it stood onto its point.
    /// </summary>
    [SerializeField]
    protected float entryTime = 0.25f;

    /// <summary>
    /// Raised with true for interactions credited while the player was away, false for live ones.
    /// </summary>
    public Action<bool> OnInteractedWith;

    public virtual bool SwimmableObject
    {
        get { return false; }
    }

    private Dictionary<Transform, CharacterRoam> seatedRoamers = new Dictionary<Transform, CharacterRoam>();
    private bool subscribed;

    public void Subscribe()
    {
        if (subscribed)
        {
            return;
        }
        subscribed = true;
        GameMaster.CharacterManager.SubscribeInteractionPoint(this);
    }

    /// <summary>
    /// Also sends away the roamers using the object, since it can no longer hold them (it is being
    /// moved or stored).
    /// </summary>
    public void Unsubscribe()
    {
        if (!subscribed)
        {
            return;
        }
        subscribed = false;

        if (GameMaster.instance == null || GameMaster.CharacterManager == null || GameMaster.ApplicationQuitting)
        {
            return;
        }
        GameMaster.CharacterManager.UnsubscribeInteractionPoint(this);

        // StopInteracting calls RemoveRoamer, which changes the dictionary, so a copy is walked.
        foreach (CharacterRoam roamer in new List<CharacterRoam>(seatedRoamers.Values))
        {
            if (roamer)
            {
                roamer.StopInteracting();
            }
        }
        seatedRoamers.Clear();
    }

    /// <summary>
    /// Seats the roamer on the first free point and starts the entry animations; false when every
    /// point is taken.
    /// </summary>
    public bool TryInteract(CharacterRoam _roamer)
    {
        Transform point = GetFreePoint();
        if (point == null)
        {
            return false;
        }

        seatedRoamers.Add(point, _roamer);
        _roamer.SetTargetInteractionPoint(point);

        PlacementItemLandscapeInteractive item = GetComponent<PlacementItemLandscapeInteractive>();
        if (item)
        {
            // The item and the roamer play the same state, e.g. Swing_Entry.
            int anim = item.PlayMyEntryAction();
            if (anim != 0 && _roamer.CharacterArt)
            {
                _roamer.CharacterArt.PlayAnimByHash(anim);
            }
        }
        return true;
    }

    public void OverrideInterationTime(ref float _time)
    {
        if (interactionTime > 0f)
        {
            _time = interactionTime;
        }
    }

    /// <summary>
    /// The roamer's pose for this frame; _timer is its interaction timer before this frame's step.
    /// </summary>
    public void Interact(CharacterRoam _roamer, float _timer, out Vector3 _position, out Quaternion _rotation)
    {
        Transform point = _roamer.TargetInteractionPoint;

        // On the last frame the roamer is put back where it stood, so it walks on from there.
        if (_roamer.InteractTimer >= _roamer.InteractTime)
        {
            _position = _roamer.PreInteractionPosition;
            _rotation = _roamer.PreInteractionRotation;
            return;
        }

        float t = entryTime > 0f ? Mathf.Clamp01(_timer / entryTime) : 1f;
        _position = Vector3.Lerp(_roamer.PreInteractionPosition, point.position, t);
        _rotation = Quaternion.Slerp(_roamer.PreInteractionRotation, point.rotation, t);
    }

    /// <summary>
    /// The roamer's interaction animation has played through (an animation event): one live
    /// interaction is credited.
    /// </summary>
    public void InteractionAnimationFinished(CharacterRoam _roamer)
    {
        if (!seatedRoamers.ContainsValue(_roamer))
        {
            return;
        }
        InteractComplete(false);
    }

    /// <summary>
    /// Frees the roamer's point and plays the exit animations.
    /// </summary>
    public void RemoveRoamer(CharacterRoam _roamer, Transform _point)
    {
        if (_point == null || !seatedRoamers.TryGetValue(_point, out CharacterRoam seated) || seated != _roamer)
        {
            return;
        }
        seatedRoamers.Remove(_point);

        PlacementItemLandscapeInteractive item = GetComponent<PlacementItemLandscapeInteractive>();
        if (item)
        {
            int anim = item.PlayMyExitAction();
            if (anim != 0 && _roamer && _roamer.CharacterArt && _roamer.CharacterArt.isActiveAndEnabled)
            {
                _roamer.CharacterArt.PlayAnimByHash(anim);
            }
        }
    }

    public void InteractComplete(bool _fromAFK)
    {
        OnInteractedWith?.Invoke(_fromAFK);
    }

    private Transform GetFreePoint()
    {
        if (interactionPoints == null || interactionPoints.Length == 0)
        {
            return seatedRoamers.ContainsKey(transform) ? null : transform;
        }

        for (int i = 0; i < interactionPoints.Length; i++)
        {
            if (interactionPoints[i] && !seatedRoamers.ContainsKey(interactionPoints[i]))
            {
                return interactionPoints[i];
            }
        }
        return null;
    }
}
