using UnityEngine;

/// <summary>
/// Inspector hint: a header drawn in the given colour (0-255 per channel).
/// </summary>
public class ColouredHeaderAttribute : PropertyAttribute
{
    public readonly string header;
    public readonly Color colour;

    public ColouredHeaderAttribute(string _header, int _r, int _g, int _b)
    {
        header = _header;
        colour = new Color(_r / 255f, _g / 255f, _b / 255f, 1f);
    }
}
