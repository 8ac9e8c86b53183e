/*
 * Drives a landscape icon that shows either a hatchimal sprite or a plus marker, and sets Animator
 * flags to match. ImportSprites keeps the first sprite it is given and forces a state refresh so
 * that sprite appears at once. UpdateStateUI applies the sprite and the animator flags only after
 * the base accepts the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILandscapeItemHatchimal : UILandscapeItemBase
{

	[SerializeField] private Animator anim;

    public enum HatchimalState
    {
        None = -1,
        Hatchimal,
        Plus
    }

    private HatchimalState hatchimalState {  get { return (HatchimalState)MyState;  } }
   
    /// <summary>
    /// Holds the last sprite from ImportSprites. It is null until one is imported, so the Hatchimal
    /// state assigns a null sprite before then.
    /// </summary>
    private Sprite currentHatchimalSprite = null;

    #region Init
    public class UILandscapeInitDataHatchimal : UILandscapeInitData
    {
        public PlacementItem hatchimal;
    }
    public override void Init(UILandscapeInitData _targetInitData)
    {
        base.Init(_targetInitData);

        UILandscapeInitDataHatchimal uiHatchimalInitData = _targetInitData as UILandscapeInitDataHatchimal;

        if (uiHatchimalInitData == null)
        {
            throw new UnityException("OPPS! Failed to cast to a UILandscapeInitDataProgressBar");
        }
    }
    #endregion

    public override void ImportSprites(Sprite[] _importingSprites)
    {        
        if (_importingSprites.Length <= 0)
        {
            return;
        }

        currentHatchimalSprite = _importingSprites[0];
        // The refresh is forced so the new sprite is applied even though the state itself has not
        // changed.
        UpdateStateUI(MyState, true);
    }

	public override bool UpdateStateUI(int _state, bool _force = false)
	{
		if (base.UpdateStateUI(_state, _force))
		{
            myImage.enabled = (hatchimalState != HatchimalState.None);

            switch (hatchimalState)
			{
                case HatchimalState.None:

                    break;

                case HatchimalState.Hatchimal:

					anim.SetBool("Full", true);
					anim.SetBool("AwaitingDrag", false);

                    myImage.sprite = currentHatchimalSprite;
                    break;

                case HatchimalState.Plus:

					// Only Full is cleared here, so AwaitingDrag keeps whatever value it had
					// before.
					anim.SetBool("Full", false);
                    break;
            }

			return true;
		}
		return false;
	}
}
