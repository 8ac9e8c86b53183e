// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data asset (loaded from Resources/<path>.json by Resources.Load). Draws nothing.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>A new instance; Awake and OnEnable run at once, as in Unity.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillSerializedDefaults(so);
            so.SendCreated();
            return so;
        }

        /// <summary>Awake and OnEnable, sent when the asset comes into being (after its fields are filled, for a loaded one).</summary>
        internal void SendCreated()
        {
            EngineHost.SendMessage(this, "Awake");
            EngineHost.SendMessage(this, "OnEnable");
        }
    }
}
