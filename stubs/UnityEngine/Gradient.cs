// Stand-in for the Unity engine (UnityEngine): the Gradient class, only held by the scripts (no keys read). Draws nothing.

namespace UnityEngine
{
    public class Gradient
    {
    }
}
