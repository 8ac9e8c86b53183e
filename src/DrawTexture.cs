using UnityEngine;

/// <summary>
/// Extend this class to create new effects for drawing a
/// sprite renderer via a brush. Allows for various effects like
/// masking, erasing partially, etc.
/// </summary>
public abstract class DrawTexture : MonoBehaviour
{
    [SerializeField]
    protected SpriteRenderer sprite;
    [SerializeField]
    Texture2D brush;
    [SerializeField]
    Camera myCamera;

    [SerializeField]
    bool resizeToScreen;

    [SerializeField]
    Collider maskCollider;

    [SerializeField]
    bool enableClampingBrush;

    Rect textureScreenBounds;

    float lossyScaleMult;

    int brushWidth;
    int brushHeight;

    protected Color[] brushPixels;
    protected Texture2D drawTexture;

    Vector2 minDrawBounds;
    Vector2 maxDrawBounds;

    /// <summary>
    /// Screen bounds are captured this many LateUpdates after start so that scaling from Start has
    /// taken effect.
    /// </summary>
    int initInFrames = 2;

    /// <summary>
    /// Falls back to Camera.main on first access and caches it.
    /// </summary>
    public Camera MyCamera { 
        get {
            if(myCamera == null) {
                Debug.LogWarning("My Camera not set in DrawTexture component, using Camera.main");
                myCamera = Camera.main;
            }

            return myCamera;
        }
        set {
            myCamera = value;
        }
    }

    protected virtual void BrushPostSetup() {

    }

    /// <summary>
    /// Code to setup a new writeable texture, feel free to add things
    /// like clearing colour etc.
    /// 
    /// NOTE: Do NOT call Apply(), this is automatically done for you
    /// </summary>
    protected abstract void PrepareWriteableTexture(Texture2D _newTex);

    /// <summary>
    /// Write the code that will happen once for every pixel
    /// that is to be updated
    /// </summary>
    protected abstract void PerformDrawLoop(Color[] _pixels, 
                                            int _drawStartX, 
                                            int _drawEndX, 
                                            int _drawStartY, 
                                            int _drawEndY, 
                                            int _brushWidth,
                                            int _drawWidth);

    private void Awake()
    {
        //Get brush dimensions
        brushWidth = brush.width;
        brushHeight = brush.height;

        brushPixels = new Color[brushWidth * brushHeight];

        // GetPixels needs the brush texture to be readable.
        brushPixels = brush.GetPixels();

        BrushPostSetup();

        //Get textures
        drawTexture = sprite.sprite.texture;

        // A new texture without mipmaps is used so the source asset is never written to.
        Texture2D newTex =
            new Texture2D(drawTexture.width, drawTexture.height, drawTexture.format, false);

        PrepareWriteableTexture(newTex);

        newTex.Apply();

        //Make sprite
        sprite.sprite =
            Sprite.Create(newTex,
                        new Rect(0, 0, drawTexture.width, drawTexture.height),
                        new Vector2(0.5f, 0.5f), 100f);

        // Re-read so drawTexture now points at the writeable copy used for every draw.
        drawTexture = sprite.sprite.texture;
    }

    private void Start()
    {
        if (resizeToScreen)
        {
            ResizeToScreen();
        }
    }

    private void LateUpdate()
    {
        if (initInFrames > 0)
        {
            initInFrames--;

            if (initInFrames == 0)
            {
                // Only the x scale is used, so non-uniform scaling will skew the screen mapping.
                lossyScaleMult = sprite.transform.lossyScale.x;
                //Only Generate once scale is set
                textureScreenBounds = SpriteToScreenRect();
            }
        }
    }

    void ResizeToScreen()
    {
        // World position of the screen's bottom-left corner, used to measure how many screen
        // pixels the sprite covers.
        Vector3 s = MyCamera.ScreenToWorldPoint(Vector3.zero);

        Vector3 worldBoundsMax = MyCamera.WorldToScreenPoint(
                                                        new Vector3(
                                                        s.x + sprite.bounds.size.x, 
                                                        s.y + sprite.bounds.size.y,
                                                        0)
                                                        );

        float x = Screen.width / worldBoundsMax.x;
        float y = Screen.height / worldBoundsMax.y;
        // Taking the larger factor makes the sprite cover the whole screen on both axes, possibly
        // cropping one of them.
        float n = Mathf.Max(x, y);

        transform.localScale *= n;
    }

    /// <summary>
    /// If there is a mask collider, adjust draw bounds to
    /// allow drawing only on the masked area
    /// </summary>
    public void RecalculateDrawBounds()
    {
        minDrawBounds = Vector2.zero;
        maxDrawBounds = new Vector2(drawTexture.width, drawTexture.height);

        // Mask bounds are projected to screen space and then to texture pixels, so this depends on
        // textureScreenBounds already being set.
        if (maskCollider != null)
        {
            ScreenPosToTexturePos(
                            MyCamera.WorldToScreenPoint(maskCollider.bounds.min), 
                            out int minX, 
                            out int minY);

            ScreenPosToTexturePos(
                            MyCamera.WorldToScreenPoint(maskCollider.bounds.max),
                            out int maxX,
                            out int maxY);

            minDrawBounds = new Vector2(Mathf.Max(minDrawBounds.x, minX),
                                        Mathf.Max(minDrawBounds.y, minY));

            maxDrawBounds = new Vector2(Mathf.Min(maxDrawBounds.x, maxX),
                                        Mathf.Min(maxDrawBounds.y, maxY));
        }
    }

    /// <summary>
    /// Does nothing when the point is outside the sprite's screen rectangle or before the bounds
    /// are initialised.
    /// </summary>
    public void TryDrawHere(Vector3 _screenPos)
    {
        //Convert Screen Pos to Texture pixel POS
        if (!ScreenPosToTexturePos(_screenPos, out int drawPixelX, out int drawPixelY))
        {
            return;
        }

        //Ensure mask colliders are taken into account
        RecalculateDrawBounds();

        //Calculate offset positions
        int halfWidth = brushWidth / 2;
        int halfHeight = brushHeight / 2;
        // Moves from the brush centre to its bottom-left corner, e.g. a 32 pixel brush at x 100
        // starts at 84.
        drawPixelX -= halfWidth;
        drawPixelY -= halfHeight;

        //Clamp to 0,0 to max bounds
        int subtractWidthDraw = enableClampingBrush ? brushWidth : 0;
        int subtractHeightDraw = enableClampingBrush ? brushHeight : 0;

        //Only draw in top left masked positions, lower right masked positions
        int drawStartX = (int)Mathf.Clamp(drawPixelX,
                                          minDrawBounds.x, 
                                          maxDrawBounds.x - subtractWidthDraw);
        int drawStartY = (int)Mathf.Clamp(drawPixelY, 
                                          minDrawBounds.y,
                                          maxDrawBounds.y - subtractHeightDraw);

        int drawEndX = (int)Mathf.Clamp(drawPixelX + brushWidth,
                                          minDrawBounds.x + subtractWidthDraw,
                                          maxDrawBounds.x);
        int drawEndY = (int)Mathf.Clamp(drawPixelY + brushHeight,
                                          minDrawBounds.y + subtractHeightDraw,
                                          maxDrawBounds.y);

        //Ensure we did draw with enough space for the whole brush
        drawPixelX = (int)Mathf.Clamp(drawPixelX,
                                  minDrawBounds.x + subtractWidthDraw,
                                  maxDrawBounds.x - subtractWidthDraw);
        drawPixelY = (int)Mathf.Clamp(drawPixelY,
                                  minDrawBounds.y + subtractHeightDraw,
                                  maxDrawBounds.y - subtractHeightDraw);

        int drawWidth;
        int drawHeight;

        // In clamped mode the full brush is always drawn, and the origin was clamped above to keep
        // it in bounds.
        if (enableClampingBrush)
        {
            //Restart, must be full brush now
            drawStartX = drawStartY = 0;
            drawEndX = brushWidth;
            drawEndY = brushHeight;

            drawWidth = brushWidth;
            drawHeight = brushHeight;
        }
        else
        {
            //Translate brush pos
            drawStartX -= drawPixelX;
            drawStartY -= drawPixelY;
            drawEndX -= drawPixelX;
            drawEndY -= drawPixelY;

            //Calculate Width and Height
            drawWidth = drawEndX - drawStartX;
            drawHeight = drawEndY - drawStartY;
        }

        //Get Colors (pixelperfect)
        Color[] pixels = 
                        drawTexture.GetPixels(drawPixelX + drawStartX, 
                                              drawPixelY + drawStartY, 
                                              drawWidth, drawHeight);

        //Perform actual work for each pixel
        PerformDrawLoop(pixels,
                        drawStartX,
                        drawEndX,
                        drawStartY,
                        drawEndY,
                        brushWidth,
                        drawWidth);

        //Apply
        drawTexture.SetPixels(drawPixelX + drawStartX,
                              drawPixelY + drawStartY,
                              drawWidth, drawHeight,
                              pixels);

        // Uploads to the GPU on every stroke sample, so several calls per frame each pay this
        // cost.
        drawTexture.Apply();
    }

    /// <summary>
    /// Converts a screen position to a "pixel" position of the sprite.
    /// Returns true if position is within the texture
    /// </summary>
    private bool ScreenPosToTexturePos(Vector3 _screenPos, out int _texturePosX, out int _texturePosY)
    {
        //Work out the scale factor
        float scaleX = (_screenPos.x - textureScreenBounds.min.x) / 
                            (textureScreenBounds.max.x - textureScreenBounds.min.x);
        float scaleY = (_screenPos.y - textureScreenBounds.min.y) / 
                            (textureScreenBounds.max.y - textureScreenBounds.min.y);

        _texturePosX = (int)(scaleX * drawTexture.width);
        _texturePosY = (int)(scaleY * drawTexture.height);

        // Coordinates are still written when this returns false and may then lie outside the
        // texture.
        return textureScreenBounds.Contains(_screenPos);
    }

    /// <summary>
    /// Convert pixel radius of sprite to screen space pixel radius
    /// </summary>
    private Rect SpriteToScreenRect()
    {
        Vector3 posMin = transform.position 
                         + (Vector3)(sprite.sprite.bounds.min * lossyScaleMult);
        Vector3 posMax 
                        = transform.position 
                          + (Vector3)(sprite.sprite.bounds.max * lossyScaleMult);

        Vector2 screenPosMin = MyCamera.WorldToScreenPoint(posMin);
        Vector2 screenPosMax = MyCamera.WorldToScreenPoint(posMax);

        Rect screenTextureRect = new Rect
        {
            xMin = screenPosMin.x,
            xMax = screenPosMax.x,
            yMin = screenPosMin.y,
            yMax = screenPosMax.y
        };

        return screenTextureRect;
    }
}
