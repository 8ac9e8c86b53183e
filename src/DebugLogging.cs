using UnityEngine;

/// <summary>
/// A tagged logger for one part of the game: every message is prefixed with the tag. Loggers of
/// type None are quiet (only errors reach the Unity log); loggers of type Console log messages
/// through the on-device DebugConsole, and warnings and errors to the Unity log.
/// </summary>
public class DebugLogging
{
    public enum DebugTypes
    {
        /// <summary>Errors only, to the Unity log.</summary>
        None,
        /// <summary>Messages, warnings and errors.</summary>
        Console
    }

    private readonly DebugTypes type;
    private readonly string tag;

    public DebugLogging(DebugTypes _type, string _tag)
    {
        type = _type;
        tag = _tag;
    }

    public void Log(string _message)
    {
        if (type == DebugTypes.Console)
        {
            DebugConsole.Log(tag + " " + _message);
        }
    }

    public void LogWarning(string _message)
    {
        if (type == DebugTypes.Console)
        {
            Debug.LogWarning(tag + " " + _message);
        }
    }

    public void LogError(string _message)
    {
        Debug.LogError(tag + " " + _message);
    }
}
