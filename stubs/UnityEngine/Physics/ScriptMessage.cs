// Stand-in for the Unity engine (UnityEngine): delivers physics and mouse messages (OnMouseDown, OnTriggerEnter2D, ...) to an object's scripts. Draws nothing.

namespace UnityEngine
{
    internal static class ScriptMessage
    {
        /// <summary>Calls the named method (any access; with the argument, or none when arg is null) on every script of the object, through the host's message call.</summary>
        internal static void Send(GameObject go, string method, object arg)
        {
            if (go == null)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb)
                {
                    if (arg == null)
                        EngineHost.SendMessage(mb, method);
                    else
                        EngineHost.SendMessage(mb, method, arg);
                }
        }
    }
}
