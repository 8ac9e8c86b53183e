/*
 * Asset holding shake settings that ShakeEffect's ShakeData overloads unpack; only shakes read
 * shakeDirectionBounce.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "VelteNor/ShakeData", fileName = "ShakeData", order = 1)]
public class ShakeData : ScriptableObject
{
    public float shakeDuration;
    public float shakeFrequency;
    public float shakeIntensity;
    public float shakeDirectionIntensity;
    public AnimationCurve shakeFalloff;
    public AnimationCurve shakeDirectionBounce;
    public Vector3 direction;
}
