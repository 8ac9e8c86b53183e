/*
 * Wraps the NiceVibrations manager with a device check and a saved on/off switch. Init runs lazily
 * from Play, DoesDeviceSupportHaptics and AreHapticsEnabled, caching device validity and reading
 * the saved preference. Play forwards to the manager only when both are true, while Vibrate
 * bypasses both checks.
 */
using UnityEngine;

using MoreMountains.NiceVibrations;

public static class Haptics
{
	private static bool deviceHapticValid = true;
	private static bool hapticsEnabled    = true;

	private const string ppKeyHapticsEnabled = "HapticsEnabled";

    private static bool initialized = false;

	public static void Init()
    {
        deviceHapticValid = IsDeviceValid();
        initialized = true;
        // A missing key defaults to 0, so haptics stay off until SetHapticsEnabled(true) stores 1;
        // calling that before Init is consistent because Init reads the stored value back.
        hapticsEnabled = PlayerPrefs.GetInt(ppKeyHapticsEnabled, 0) == 1;
    }

	public static void ReleaseHaptics() { }

	public static void Play(HapticTypes _type)
	{
        if(!initialized)
        {
            Init();
        }

		if(!AreHapticsEnabled())
			return;
		
		MMVibrationManager.Haptic(_type);
	}

	public static void Vibrate()
	{
		MMVibrationManager.Vibrate();
	}

	private static bool IsDeviceValid()
	{
		if(Application.isEditor)
			return false;

		string opSystem = SystemInfo.operatingSystem;
		string[] parts  = opSystem.Split('-');

		if(parts.Length < 2)
			return false;

		// For "X-26 Y", parts[1] is "26 Y", the first token is "26", and 26 >= 25 gives true.
		opSystem = parts[1].Split(' ')[0];

		float osVersion;

		if(float.TryParse(opSystem, out osVersion) && osVersion >= 25)
			return true;

		return false;
	}

	public static bool DoesDeviceSupportHaptics()
	{
        if(!initialized)
        {
            Init();
        }

        return deviceHapticValid;
	}

	public static void SetHapticsEnabled(bool _enabled)
	{
		hapticsEnabled = _enabled;
		PlayerPrefs.SetInt(ppKeyHapticsEnabled, hapticsEnabled ? 1 : 0);
	}

	public static bool AreHapticsEnabled()
	{
        if(!initialized)
        {
            Init();
        }

        return deviceHapticValid && hapticsEnabled;
	}
}
