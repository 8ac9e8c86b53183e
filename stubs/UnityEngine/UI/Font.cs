// Stand-in for the Unity engine (UnityEngine): Font, a plain asset with no glyphs. Draws nothing.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
