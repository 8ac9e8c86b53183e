// Stand-in for TextMesh Pro (TMPro): the font asset types, plain assets with no glyphs. Draws nothing.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }
}
