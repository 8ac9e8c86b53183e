using UnityEngine;

/// <summary>
/// The screen's shape, long side over short side, and the nearest of the shapes the layouts are
/// made for.
/// </summary>
public static class AspectRatio
{
    /// <summary>
    /// Ordered from narrowest to widest, so "Ratio &lt;= Landscape_4_3" means 4:3 or narrower.
    /// </summary>
    public enum ASPECT_RATIO
    {
        Landscape_4_3,
        Landscape_16_10,
        Landscape_16_9,
        /// <summary>Wider than 16:9, e.g. 19.5:9 phones.</summary>
        Landscape_Wide
    }

    /// <summary>
    /// Long side divided by short side, e.g. 1.777 on a 16:9 screen whichever way it is held.
    /// </summary>
    public static float Fraction
    {
        get
        {
            float longSide = Mathf.Max(Screen.width, Screen.height);
            float shortSide = Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
            return longSide / shortSide;
        }
    }

    /// <summary>
    /// The nearest layout shape: the boundaries lie halfway between 4:3 (1.333), 16:10 (1.6),
    /// 16:9 (1.778) and 2:1.
    /// </summary>
    public static ASPECT_RATIO Ratio
    {
        get
        {
            float fraction = Fraction;
            if (fraction < 1.4667f)
            {
                return ASPECT_RATIO.Landscape_4_3;
            }
            if (fraction < 1.6889f)
            {
                return ASPECT_RATIO.Landscape_16_10;
            }
            if (fraction < 1.8889f)
            {
                return ASPECT_RATIO.Landscape_16_9;
            }
            return ASPECT_RATIO.Landscape_Wide;
        }
    }
}
