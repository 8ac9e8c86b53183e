/*
 * Erases a sprite under mouse strokes and tracks how much of it remains. PrepareWriteableTexture
 * counts pixels with alpha above zero as the starting total. Each stamp's PerformDrawLoop lowers
 * that count as it marks covered pixels, and GetProgress and IsErased compare what remains against
 * that start.
 */
using UnityEngine;

public class DrawTextureErase : DrawTexture
{
    float startPixels;

    float pixelsLeft;

    [Header("Erasing Specific")]
    [SerializeField]
    float pixelBias = 0.01f;

    bool wasMouseDownLastFrame;
    Vector3 lastMousePos;

    protected override void PrepareWriteableTexture(Texture2D _newTex)
    {
        Graphics.CopyTexture(drawTexture, _newTex);

        Color[] pixels = _newTex.GetPixels();

        for (int i = 0; i < pixels.Length; i++)
        {
            if (pixels[i].a > 0)
                pixelsLeft++;
        }

        startPixels = pixelsLeft;
    }

    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            //If we were already holding spawn 2 more around the 1st one
            if (wasMouseDownLastFrame)
            {
                // Stamps at 0, 1/3 and 2/3 of the way from last frame's mouse position to this
                // one; the first frame of a press stamps nothing because no previous position is
                // held yet.
                for(int i = 0; i < 3; i++)
                {
                    Vector3 point = Vector3.Lerp(lastMousePos, Input.mousePosition, i / 3.0f);
                    TryDrawHere(point);
                }
            }

            wasMouseDownLastFrame = true;
            lastMousePos = Input.mousePosition;
        }
        else
        {
            wasMouseDownLastFrame = false;
        }

        if (IsErased())
        {
            Debug.Log("Done");
        }
    }

    protected override void BrushPostSetup()
    {
        //Since we are erasing, alpha of the brush should be inverted
        //This has to work with BLEND OUT since alpha must go from 0 to 1
        for (int i = 0; i < brushPixels.Length; i++)
        {
            // An opaque brush pixel becomes alpha 0, the value under which PerformDrawLoop erases.
            brushPixels[i].a = 1 - brushPixels[i].a;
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
            // The brush and the fetched region have different row strides: the brush width for the
            // brush array, drawWidth for the region array.
            int brushPixelWidth = y * _brushWidth;
            int drawPixelWidth = (y - _drawStartY) * _drawWidth;

            for (int x = _drawStartX; x < _drawEndX; x++)
            {
                int brushPixelX = brushPixelWidth + x;
                int drawPixelX = drawPixelWidth + (x - _drawStartX);

                // Green above zero marks a pixel not yet counted, so zeroing it stops the same
                // pixel being decremented twice.
                if (_pixels[drawPixelX].a > 0 && _pixels[drawPixelX].g > 0
                        && brushPixels[brushPixelX].a <= 0)
                {
                    //Green is the "Has hatched yet" indicator
                    _pixels[drawPixelX].g = 0;

                    pixelsLeft--;
                }
            }
        }
    }

    public float GetProgress()
    {
        return pixelsLeft / startPixels;
    }

    public bool IsErased()
    {
        // With the default bias of 0.01, 10000 starting pixels count as erased once 100 or fewer
        // remain.
        return ((pixelsLeft / startPixels) <= pixelBias);
    }
}
