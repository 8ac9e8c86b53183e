// Stand-in for the Unity engine (UnityEngine): Debug, logging to the console ([Warning]/[Error] prefixes on standard error); lines drawn in the editor are ignored.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>How many errors and exceptions were logged (EngineHost.Reset sets it back to 0).</summary>
        public static int ErrorCount;

        public static void Log(object message)
        {
            Console.Out.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("[Warning] " + Text(message));
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            ErrorCount++;
            Console.Error.WriteLine("[Error] " + Text(message));
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            ErrorCount++;
            Console.Error.WriteLine("[Error] " + exception);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
