/*
 * Shows a coin icon over a money-generating item and bobs it up and down while the item is in the
 * Coins state. UpdateStateUI puts the coin sprite on the image and the sheen. UpdateItem moves
 * bounceTrans along an animation curve each time it is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILandscapeMoneyGenerator : UILandscapeItemBase
{
    
    public enum UIMoneyGeneratorState
    {
        None = 0,
        Coins
    }

    private UIMoneyGeneratorState generatorState { get { return (UIMoneyGeneratorState)MyState; } }

    [SerializeField]
    protected UnityEngine.UI.Image myImageSheen;

    [SerializeField]
    protected Transform bounceTrans;

    [SerializeField]
    protected AnimationCurve bounceCurve;

    /// <summary>
    /// Only y is ever written, so the bounced transform keeps x and z at zero.
    /// </summary>
    private Vector3 bouncePos = Vector3.zero;

    public override void ImportSprites(Sprite[] _importingSprites)
    {

    }

    public override void UpdateItem()
    {
        base.UpdateItem();

        if (generatorState == UIMoneyGeneratorState.Coins)
        {
            // Time.time % 2, scaled by 0.5, sweeps the curve from 0 to 1 every two seconds. For
            // example, 3.5 s gives 0.75.
            bouncePos.y = bounceCurve.Evaluate((Time.time % 2) * 0.5f);
            bounceTrans.localPosition = bouncePos;
        }
    }

    public override bool UpdateStateUI(int _state, bool _force = false)
    {
        // Uses the incoming _state, since the base call has not applied it yet.
        myImage.enabled = ((UIMoneyGeneratorState)_state != UIMoneyGeneratorState.None);

        if (base.UpdateStateUI(_state, _force))
        {
            switch (generatorState)
            {

                case UIMoneyGeneratorState.None:

                    break;

                case UIMoneyGeneratorState.Coins:

                    myImage.sprite = DataLoader.GlobalResources.CoinSprite;
                    myImageSheen.sprite= DataLoader.GlobalResources.CoinSprite;
                    break;
            }
            
            return true;
        }
        return false;
    }

}
