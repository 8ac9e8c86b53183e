// Stand-in for the Unity engine (UnityEngine): the Space enum (world or local axes for Transform.Rotate).

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
