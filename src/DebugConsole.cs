using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The on-device log: lines logged here are kept until Clear, and also go to the Unity log.
/// </summary>
public static class DebugConsole
{
    static readonly List<string> lines = new List<string>();

    public static void Log(string _message)
    {
        lines.Add(_message);
        Debug.Log("[Console] " + _message);
    }

    public static void Clear()
    {
        lines.Clear();
    }
}
