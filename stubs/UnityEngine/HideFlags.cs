// Stand-in for the Unity engine (UnityEngine): the HideFlags enum (editor visibility; kept as a value only).
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }
}
