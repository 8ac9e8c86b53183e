using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A button that guards against double taps: after any ButtonWithCooldown is pressed, every one of
/// them ignores presses for its cooldown (scaled seconds), unless ForceReset lifts the lock first.
/// </summary>
public class ButtonWithCooldown : MonoBehaviour
{
    public UnityEvent onClick = new UnityEvent();

    [SerializeField] private float cooldown = 0.5f;

    private static float lockedFrom;
    private static float lockedUntil = float.MinValue;

    /// <summary>
    /// Lifts the lock so the next press of any ButtonWithCooldown counts.
    /// </summary>
    public static void ForceReset()
    {
        lockedUntil = float.MinValue;
    }

    /// <summary>
    /// A tap on this button (the scene's Button calls this).
    /// </summary>
    public void Press()
    {
        // A clock that went back (time restarted) lifts the lock too.
        if (Time.time >= lockedFrom && Time.time < lockedUntil)
        {
            return;
        }
        lockedFrom = Time.time;
        lockedUntil = Time.time + cooldown;
        onClick.Invoke();
    }
}
