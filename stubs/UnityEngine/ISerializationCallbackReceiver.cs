// Stand-in for the Unity engine (UnityEngine): ISerializationCallbackReceiver (serialization hooks; the stand-in's JSON loading does not call them).
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
