/*
 * Displays a land plot's locked or available marker and hides the whole object once the plot is
 * unlocked. The main image and the sheen overlay take one of two inspector sprites, chosen by the
 * plot state that the base has applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILandscapeItemPlot : UILandscapeItemBase
{
    public enum UIPlotStates
    {
        None = -1,
        Locked,
        Available,
        Unlocked
    }

    private UIPlotStates PlotState { get { return (UIPlotStates)MyState; } }

    [Header ("Plot Specific")]
    [SerializeField]
    protected UnityEngine.UI.Image myImageSheen;

    [SerializeField]
    private Sprite lockedSprite;

    [SerializeField]
    private Sprite availableSprite;
    
    internal PlacementItemLandscapePlot parentPlotItem;

    public override void ImportSprites(Sprite[] _importingSprites)
    {

    }

    public override bool UpdateStateUI(int _state, bool _force = false)
    {
        // The object is hidden first. Only the SetActive below shows it again, and that runs only
        // when the base accepts the state.
        this.gameObject.SetActive(false);

        if (base.UpdateStateUI(_state, _force))
        {
            bool shouldShow = false;

            switch (PlotState)
            {
                case UIPlotStates.Available:

                    myImage.sprite = availableSprite;
                    // The sheen uses the same sprite as the main image and is enabled only in this
                    // state.
                    myImageSheen.sprite = availableSprite;
                    myImageSheen.enabled = true;
                    shouldShow = true;
                    break;

                case UIPlotStates.Locked:

                    myImage.sprite = lockedSprite;
                    myImageSheen.enabled = false;
                    shouldShow = true;
                    break;

                // Unlocked keeps the object hidden. None matches no case, so shouldShow stays
                // false for it too.
                case UIPlotStates.Unlocked:

                    myImageSheen.enabled = false;
                    shouldShow = false;
                    break;
            }

            this.gameObject.SetActive(shouldShow);
            return true;
        }
        return false;
    }

    private void UnlockPlot(Currency _type)
    {
        parentPlotItem.AttemptUnlock(_type);
    }

}
