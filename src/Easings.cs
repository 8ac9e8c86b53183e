using UnityEngine;

/// <summary>
/// Easing curves from _start to _end over _t in 0..1.
/// </summary>
public static class Easings
{
    /// <summary>
    /// Overshoots _end and settles on it with a decaying wobble.
    /// </summary>
    public static float EaseOutElastic(float _start, float _end, float _t)
    {
        _t = Mathf.Clamp01(_t);
        if (_t <= 0f || _t >= 1f)
        {
            return _t <= 0f ? _start : _end;
        }
        const float period = 0.3f;
        float k = Mathf.Pow(2f, -10f * _t) * Mathf.Sin((_t - period / 4f) * (2f * Mathf.PI) / period) + 1f;
        return _start + (_end - _start) * k;
    }

    /// <summary>
    /// Bounces off _start with growing hops before reaching _end (the mirror of a bounce-out).
    /// </summary>
    public static float EaseInBounce(float _start, float _end, float _t)
    {
        _t = Mathf.Clamp01(_t);
        return _start + (_end - _start) * (1f - BounceOut(1f - _t));
    }

    static float BounceOut(float _t)
    {
        const float n = 7.5625f;
        const float d = 2.75f;
        if (_t < 1f / d)
        {
            return n * _t * _t;
        }
        if (_t < 2f / d)
        {
            _t -= 1.5f / d;
            return n * _t * _t + 0.75f;
        }
        if (_t < 2.5f / d)
        {
            _t -= 2.25f / d;
            return n * _t * _t + 0.9375f;
        }
        _t -= 2.625f / d;
        return n * _t * _t + 0.984375f;
    }
}
