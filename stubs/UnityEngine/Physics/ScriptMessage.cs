// Stand-in for the Unity engine (UnityEngine): delivers physics, mouse and animation-event messages (OnMouseDown, OnTriggerEnter2D, ...) to an object's scripts. Draws nothing.

namespace UnityEngine
{
    internal static class ScriptMessage
    {
        /// <summary>Calls the named method (any access; with the argument, or none when arg is null) on every script of the object, through the host's message call; false if no script has it.</summary>
        internal static bool Send(GameObject go, string method, object arg)
        {
            if (go == null)
                return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb && EngineHost.Receives(mb, method, arg == null ? 0 : 1))
                {
                    received = true;
                    if (arg == null)
                        EngineHost.SendMessage(mb, method);
                    else
                        EngineHost.SendMessage(mb, method, arg);
                }
            return received;
        }
    }
}
