// Stand-in for the NiceVibrations device SDK (MoreMountains.NiceVibrations). Vibrates nothing; logs what the player would feel.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Success,
        MediumImpact,
        HeavyImpact,
    }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type)
        {
            Debug.Log("Haptic: " + type);
        }

        public static void Vibrate()
        {
            Debug.Log("Vibrate");
        }
    }
}
