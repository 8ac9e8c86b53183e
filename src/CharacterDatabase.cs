/*
 * Asset holding tuning values for character spawn prefabs, roaming, visitor counts, preview,
 * unlock probabilities and talking audio, exposed to other code through internal fields.
 * GetRoamData packs the roaming fields into a RoamData and caches it in a static shared by every
 * instance of this asset type. Init and Deinit do nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "CharacterDatabase", order = 1)]
public class CharacterDatabase : ScriptableObject, IDatabase
{
    [Header("Spawning Prefabs")]
    [SerializeField] internal GameObject indoorHatchimal;
    [SerializeField] internal GameObject outdoorHatchimal;
    [SerializeField] internal GameObject visitorHatchimal;
    [SerializeField] internal GameObject manniquinHatchimal;

    [Header("Roaming Limits")]
    [SerializeField] internal float walkSpeed;
    [SerializeField] internal float averageInteractTime;
    [SerializeField] internal float interactTimeOffset;
    [SerializeField] internal float averageCooldownTime;
    [SerializeField] internal float cooldownTimeOffset;
    [SerializeField] internal float averageWaitTime;
    [SerializeField] internal float waitTimeOffset;
    [SerializeField] internal float maxDistance;
    [SerializeField] internal int interactionThreshold;

    [Header("Random Spawning")]
    [SerializeField] internal AnimationCurve numberOfVisitors;

    [Header("Preview")]
    [SerializeField] internal PlacementItem.PreviewData defaultPreviewData;

    [Header("Unlocking (Probability is < the value, UltraRare is always 1)")]
    [SerializeField, Range(0, 1)] internal float unlockProbabilityCommon = 0.6f;
    [SerializeField, Range(0, 1)] internal float unlockProbabilityRare = 0.95f;

    [Header("Audio")]
    [SerializeField] internal float talkingAudio3DRolloff = 20f;

    /// <summary>
    /// Static, so whichever asset calls GetRoamData first supplies the values; later edits to the
    /// roaming fields are not picked up.
    /// </summary>
    static CharacterRoam.RoamData defultRoamData = null;

    public CharacterRoam.RoamData GetRoamData()
    {
        if (defultRoamData != null)
        {
            return defultRoamData;
        }

        // interactionThreshold is not part of the roam data.
        defultRoamData = new CharacterRoam.RoamData(walkSpeed, averageInteractTime, interactTimeOffset, averageCooldownTime, cooldownTimeOffset, averageWaitTime, waitTimeOffset, maxDistance);
        return defultRoamData;
    }

    public void Init()
    {
    }

    public void Deinit()
    {
    }
}
