/*
 * Asset holding a replacement legacy font and TextMeshPro font, each with its own font size
 * multiplier.
 */
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "New Font Override", menuName = "Localisation/FondOverride", order = 150)]
public class FontOverrideScriptable : ScriptableObject
{
    public Font font;
    public TMP_FontAsset tmpFont;
    public float fontSizePercentage = 1.0f;
    public float tmpFontSizePercentage = 1.0f;
}
