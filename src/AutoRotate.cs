/*
 * Spins the object every frame by rotation, in degrees per second, around self or world axes;
 * SetRotationSpeed changes the rate at runtime.
 */
using UnityEngine;
/// <summary>
/// Continuously rotates an object in world or self space.
/// </summary>

public class AutoRotate : MonoBehaviour
{
    [SerializeField]
    protected Vector3 rotation;
    [SerializeField]
    protected Space space = Space.Self;
    protected Transform cachedTransform;

    protected virtual void Awake()
    {
        this.cachedTransform = this.transform;
    }

    protected virtual void Update()
    {
        // Scaling by deltaTime keeps the turn rate independent of frame rate.
        this.cachedTransform.Rotate(this.rotation * Time.deltaTime, this.space);
    }

    public void SetRotationSpeed(Vector3 _rotation)
    {
        this.rotation = _rotation;
    }
}
