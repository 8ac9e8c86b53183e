/*
 * Offsets a transform with two independent jitters, a rumble and a shake, which callers start
 * through RumbleCamera and ShakeCamera. In each LateUpdate, while either is active, UpdateRumble
 * and UpdateShake move their own offset toward a Perlin-noise target and add it to finalOffset,
 * which is then written to shakeTransform's local position. Both time out against Time.fixedTime
 * and reset their offset to zero when they end. The ShakeData overloads only unpack an asset into
 * the full-parameter methods.
 */
using UnityEngine;

public class ShakeEffect : MonoBehaviour
{

    [Header("Optional")]
    public Transform shakeTransform;
    private float rumbleDuration;

    private Vector3 vec3Zero = Vector3.zero;
    private Vector3 finalOffset;

    private Vector3 shakePos;
    private Vector3 shakeDestPos;
    private Vector3 rumblePos;
    private Vector3 rumbleDestPos;

    private AnimationCurve rumbleFalloff;

    private bool shaking;
    private float shakeProgress;
    private float shakeEndTime;
    private float shakeDuration;
    private float shakeFrequency;
    private float shakeIntensity;
    private float shakeDirectionIntensity;
    private AnimationCurve shakeFalloff;
    private AnimationCurve shakeDirectionBounce;
    private Vector3 shakeDirection;
    private bool rumbling;
    private float rumbleEndTime;
    private float rumbleFrequency;
    private float rumbleIntensity;

    private void LateUpdate()
    {
        // When neither effect is active, the transform's local position is left untouched.
        if (!shaking && !rumbling)
        {
            return;
        }

        finalOffset = vec3Zero;
        UpdateRumble();
        UpdateShake();

        // Unity's bool conversion makes this false for a missing or destroyed transform, so
        // offsets are still computed but not applied.
        if (shakeTransform)
        {
            shakeTransform.localPosition = finalOffset;
        }
    }

    public void RumbleCamera(ShakeData shakeInfo, Vector3 _direction)
    {
        RumbleCamera(shakeInfo.shakeDuration, shakeInfo.shakeFrequency, shakeInfo.shakeIntensity, shakeInfo.shakeDirectionIntensity, _direction, shakeInfo.shakeFalloff);
    }
    public void RumbleCamera(ShakeData shakeInfo)
    {
        RumbleCamera(shakeInfo.shakeDuration, shakeInfo.shakeFrequency, shakeInfo.shakeIntensity, shakeInfo.shakeDirectionIntensity, shakeInfo.direction, shakeInfo.shakeFalloff);
    }
    public void RumbleCamera(float _duration, float _frequency, float _intensity, float _directionIntensity, Vector3 _direction, AnimationCurve _rumbleFalloff)
    {
        rumbleFrequency = _frequency;
        rumbleIntensity = _intensity;
        rumbleFalloff = _rumbleFalloff;

        rumbleDuration = _duration;

        // Calling again while rumbling updates frequency, intensity, falloff and duration but
        // keeps the current end time, so repeated calls do not extend a rumble.
        if (!rumbling)
        {
            rumbleEndTime = Time.fixedTime + _duration;
        }

        rumbling = true;
    }

    public void StopRumbleCamera()
    {
        rumbling = false;
    }

    public void ShakeCamera(ShakeData shakeInfo)
    {
        ShakeCamera(shakeInfo.shakeDuration, shakeInfo.shakeFrequency, shakeInfo.shakeIntensity, shakeInfo.shakeDirectionIntensity, shakeInfo.direction, shakeInfo.shakeFalloff, shakeInfo.shakeDirectionBounce);
    }

    /// <summary>
    /// Strength scales only the noise intensity; the directional push keeps its asset value.
    /// </summary>
    public void ShakeCamera(ShakeData shakeInfo, float _strength)
    {
        ShakeCamera(shakeInfo.shakeDuration, shakeInfo.shakeFrequency, shakeInfo.shakeIntensity * _strength, shakeInfo.shakeDirectionIntensity, shakeInfo.direction, shakeInfo.shakeFalloff, shakeInfo.shakeDirectionBounce);
    }

    public void ShakeCamera(ShakeData shakeInfo, Vector3 _direction)
    {
        ShakeCamera(shakeInfo.shakeDuration, shakeInfo.shakeFrequency, shakeInfo.shakeIntensity, shakeInfo.shakeDirectionIntensity, _direction, shakeInfo.shakeFalloff, shakeInfo.shakeDirectionBounce);
    }

    public void ShakeCamera(float _duration, float _frequency, float _intensity, float _directionIntensity, Vector3 _direction, AnimationCurve _shakeFalloff, AnimationCurve _shakeDirectionBounce)
    {
        shakeDuration = _duration;
        shakeFrequency = _frequency;
        shakeIntensity = _intensity;
        shakeDirectionIntensity = _directionIntensity;
        // Normalized so that shakeDirectionIntensity alone sets the push length; a zero vector
        // stays zero.
        shakeDirection = _direction.normalized;
        shakeFalloff = _shakeFalloff;
        shakeDirectionBounce = _shakeDirectionBounce;

        // Unlike RumbleCamera, each call restarts the timer.
        shakeEndTime = Time.fixedTime + _duration;

        shaking = true;
    }

    void UpdateRumble()
    {
        if (rumbling)
        {
            if (Time.fixedTime < rumbleEndTime)
            {
                // The falloff curve is sampled at elapsed seconds, not at a 0 to 1 fraction: a 2
                // second rumble with 0.5 seconds left samples it at 1.5.
                float falloff = rumbleFalloff.Evaluate(rumbleDuration - (rumbleEndTime - Time.fixedTime));
                // Noise is remapped from about 0 to 1 toward -1 to 1 and then scaled. The x and y
                // samples use coordinates offset by 1 so the axes move differently, and the offset
                // then steps at most 0.5 units toward this target per frame.
                rumbleDestPos.x = ((Mathf.PerlinNoise(Time.fixedTime * rumbleFrequency, Time.fixedTime * rumbleFrequency - 1)) * 2 - 1) * rumbleIntensity * falloff;
                rumbleDestPos.y = ((Mathf.PerlinNoise(Time.fixedTime * rumbleFrequency + 1, Time.fixedTime * rumbleFrequency)) * 2 - 1) * rumbleIntensity * falloff;

                // rumble
                rumblePos = Vector3.MoveTowards(rumblePos, rumbleDestPos, 0.5f);
            }
            else
            {
                rumblePos = Vector3.zero;
                rumbling = false;
            }

            // apply to pos
            finalOffset += rumblePos;
        }
    }

    void UpdateShake()
    {
        if (shaking)
        {
            if (Time.fixedTime < shakeEndTime)
            {
                // Progress runs from 0 to 1: a 2 second shake with 0.5 seconds left gives 1 - 0.25
                // = 0.75, which is used for both curves.
                shakeProgress = 1 - (shakeEndTime - Time.fixedTime) / shakeDuration;
                float falloff = shakeFalloff.Evaluate(shakeProgress);
                // The directional push follows the bounce curve, and the noise below is added on
                // top of it.
                shakeDestPos = shakeDirection * shakeDirectionBounce.Evaluate(shakeProgress) * shakeDirectionIntensity;
                shakeDestPos.x += ((Mathf.PerlinNoise(Time.fixedTime * shakeFrequency, Time.fixedTime * shakeFrequency - 1)) * 2 - 1) * shakeIntensity * falloff;
                shakeDestPos.y += ((Mathf.PerlinNoise(Time.fixedTime * shakeFrequency + 1, Time.fixedTime * shakeFrequency)) * 2 - 1) * shakeIntensity * falloff;

                // shake
                shakePos = Vector3.MoveTowards(shakePos, shakeDestPos, 0.5f);
            }
            else
            {
                shakePos = Vector3.zero;
                shaking = false;
            }

            // apply to pos
            finalOffset += shakePos;
        }
    }
}
