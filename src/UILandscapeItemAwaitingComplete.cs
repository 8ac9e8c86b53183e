/*
 * A screen-space landscape marker that leaves tracking and touch forwarding to
 * UILandscapeItemBase, shows only the first sprite it is handed, and accepts only its own nested
 * init data type.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILandscapeItemAwaitingComplete : UILandscapeItemBase
{
    public enum UIAwaitingCompleteState
    {
        None,
        AwaitingComplete
    }

    private ItemUpgrade itemUpgrader;

    public override void TouchedUp()
    {
        base.TouchedUp();
    }

    public override void ImportSprites(params Sprite[] _importingSprites)
    {
        if (_importingSprites != null)
        {
            if (myImage != null)
            {
                // Only the first sprite is used, and any further sprites are ignored.
                myImage.sprite = _importingSprites[0];
            }
        }
    }

    public override void Init(UILandscapeItemBase.UILandscapeInitData _targetInitData)
    {
        base.Init(_targetInitData);

        UILandscapeInitDataAwaitingComplete initData = _targetInitData as UILandscapeInitDataAwaitingComplete;

        // The base Init has already stored the target, offset and callbacks and positioned the
        // marker before this check, so the exception comes after the marker is wired.
        if (initData == null)
        {
            throw new UnityException("OPPS! Failed to cast to a UILandscapeInitDataAwaitingComplete");
        }
    }

    public class UILandscapeInitDataAwaitingComplete : UILandscapeItemBase.UILandscapeInitData
    {
        public UILandscapeInitDataAwaitingComplete()
        {
        }
    }


}
