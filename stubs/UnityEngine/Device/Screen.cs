// Stand-in for the Unity engine (UnityEngine): the device's screen and facts (Screen, SystemInfo, RuntimePlatform) as plain values the host may set. Reads no device.

using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    /// <summary>A 1080 x 1920 portrait phone screen unless the host sets other values.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SystemInfo
    {
        static string deviceId;

        /// <summary>Made once and kept in DeviceId.txt in Application.persistentDataPath.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId != null)
                    return deviceId;
                string path = Path.Combine(Application.persistentDataPath, "DeviceId.txt");
                if (File.Exists(path))
                    deviceId = File.ReadAllText(path).Trim();
                if (string.IsNullOrEmpty(deviceId))
                {
                    deviceId = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, deviceId);
                }
                return deviceId;
            }
        }

        /// <summary>In the form an Android phone reports it.</summary>
        public static string operatingSystem { get; set; } = "Android OS 10 / API-29 (stand-in)";

        public static bool supportsAccelerometer { get; set; } = true;
    }
}
