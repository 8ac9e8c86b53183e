using UnityEngine;

/// <summary>
/// The on-device log. Nothing is drawn here, so a line logged goes to the Unity log only.
/// </summary>
public static class DebugConsole
{
    public static void Log(string _message)
    {
        Debug.Log("[Console] " + _message);
    }

    /// <summary>
    /// Clears the on-device lines; none are kept here.
    /// </summary>
    public static void Clear()
    {
    }
}
