/*
 * Paints brush pixels onto a sprite texture, optionally starting from a fully transparent canvas.
 * Transparent target pixels take the brush colour outright, while pixels that are already painted
 * only gain the brush's alpha, so repeated strokes build up opacity without changing colour.
 */
using UnityEngine;

public class DrawTexturePaint : DrawTexture
{
    [Header("Drawing Specific")]
    [SerializeField]
    bool forceClearOnAwake = true;

    protected override void PrepareWriteableTexture(Texture2D _newTex)
    {
        // When this is off, the new texture is left as created rather than copied from the
        // sprite's original texture.
        if (forceClearOnAwake)
        {
            Color clear = new Color(0, 0, 0, 0);
            Color[] clearColors = new Color[_newTex.width * _newTex.height];

            for (int i = 0; i < clearColors.Length; i++)
            {
                clearColors[i] = clear;
            }

            _newTex.SetPixels(clearColors);
        }
    }

    protected override void PerformDrawLoop(Color[] _pixels, 
                                            int _drawStartX, 
                                            int _drawEndX, 
                                            int _drawStartY, 
                                            int _drawEndY, 
                                            int _brushWidth, 
                                            int _drawWidth)
    {
        for (int y = _drawStartY; y < _drawEndY; y++)
        {
            // The brush index uses the full brush width per row, and the region index uses the
            // fetched region's width, because the two arrays have different strides.
            int brushPixelWidth = y * _brushWidth;
            int drawPixelWidth = (y - _drawStartY) * _drawWidth;

            for(int x = _drawStartX; x < _drawEndX; x++)
            {
                int brushPixelX = brushPixelWidth + x;
                int drawPixelX = drawPixelWidth + (x - _drawStartX);

                //Clear pixels are fully replaced
                if (_pixels[drawPixelX].a == 0)
                    _pixels[drawPixelX] = brushPixels[brushPixelX];
                else //Overlapping pixels are just alpha added
                    _pixels[drawPixelX].a += brushPixels[brushPixelX].a;
            }
        }
    }
}
