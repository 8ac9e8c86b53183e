/*
 * Shows a localised image: the string UILocLabelBase resolves for this label is taken as a
 * Resources path, and the sprite found there becomes the Image's overrideSprite, or the override
 * is cleared when nothing loads.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LocalisedImageSwitch : UILocLabelBase
{
    public Image imageToSwitch { get; private set; }

    private bool loadedImage;

    protected override void Init()
    {

    }

    protected override bool IsTextInitialised
    {
        get { return imageToSwitch != null; }
    }

    protected override void SetTextContent(string _text)
    {
        if (loadedImage)
        {
            Resources.UnloadAsset(imageToSwitch.overrideSprite);
        }

        // A missing asset gives null here, so a bad path leaves the Image's own sprite showing.
        Sprite newSprite = Resources.Load<Sprite>(_text);
        if (newSprite != null)
        {
            loadedImage = true;
            imageToSwitch.overrideSprite = newSprite;
        }
        else
        {
            imageToSwitch.overrideSprite = null;
        }
    }

    protected override void CheckGetComponent()
    {
        imageToSwitch = GetComponent<Image>();
    }
}
