using System;

/// <summary>
/// How a 3D flyout pops out of its spawn point and how long it waits to be tapped.
/// </summary>
[Serializable]
public class FlyoutData
{
    public float upSpeed = 4f;
    /// <summary>
    /// Largest sideways speed; each flyout takes a random direction and a speed up to this.
    /// </summary>
    public float spreadSpeed = 1.5f;
    public float gravity = 9.8f;
    /// <summary>
    /// Seconds after spawning when an untapped flyout collects itself.
    /// </summary>
    public float lifetime = 5f;
}
