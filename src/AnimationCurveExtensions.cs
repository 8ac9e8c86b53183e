using UnityEngine;

public static class AnimationCurveExtensions
{
    /// <summary>
    /// The time of the curve's last key, or 0 for a curve with no keys.
    /// </summary>
    public static float Duration(this AnimationCurve _curve)
    {
        Keyframe[] keys = _curve.keys;
        return keys.Length > 0 ? keys[keys.Length - 1].time : 0f;
    }
}
