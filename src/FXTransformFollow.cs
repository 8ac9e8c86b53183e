using UnityEngine;

/// <summary>
/// Keeps an emitted effect on its target's position; with no target the effect stays where it
/// was emitted.
/// </summary>
public class FXTransformFollow : MonoBehaviour
{
    private Transform target;

    public void SetTarget(Transform _target)
    {
        target = _target;
    }

    void LateUpdate()
    {
        if (target)
        {
            transform.position = target.position;
        }
    }
}
