// Stand-in for the Unity engine (UnityEngine): Application. persistentDataPath is $GAME_DATA_PATH, else ~/.local/share/game-data; the app runs as an Android build; OpenURL only logs the address.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string identifier
        {
            get { return "com.example.worldbuilder"; }
        }

        public static string productName
        {
            get { return "World Builder"; }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Debug.Log("[OpenURL] " + url);
        }

        /// <summary>Sets EngineHost.QuitRequested; the host ends its loop and calls EngineHost.Quit.</summary>
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }
    }
}
