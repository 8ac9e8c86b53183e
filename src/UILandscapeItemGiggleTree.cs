/*
 * Shows a landscape icon for an upgradeable item whose image and level text follow an integer
 * state. Init must run before any state update, since it stores the ItemUpgrade that the level
 * text is read from. UpdateStateUI lets the base apply the state, then rewrites the label only
 * when the base reports a change.
 */
using UnityEngine;
using TMPro;

public class UILandscapeItemGiggleTree : UILandscapeItemBase
{
    
    public enum UIGiggleTreeStates
    {
        None = -1,
        Idle,
        Finished,
    }

    /// <summary>
    /// Reads the base integer state as this enum, so -1 maps to None.
    /// </summary>
    private UIGiggleTreeStates giggleTreeState { get { return (UIGiggleTreeStates)MyState; } }

    [SerializeField]
    protected TextMeshProUGUI tmpGiggleTreeLevel;

    private ItemUpgrade itemUpgrader = null;

    #region Init
    public class UILandscapeInitDataGiggleTree : UILandscapeInitData
    {
        public ItemUpgrade itemUpgrader;
    }
    public override void Init(UILandscapeInitData _targetInitData)
    {
        base.Init(_targetInitData);

        UILandscapeInitDataGiggleTree uiUpgradeInitData = _targetInitData as UILandscapeInitDataGiggleTree;

        if (uiUpgradeInitData == null)
        {
            throw new UnityException("OPPS! Failed to cast to a UILandscapeInitDataGiggleTree");
        }
        // A failed cast throws before this line, so the upgrader stays as it was.
        itemUpgrader = uiUpgradeInitData.itemUpgrader;
    }
    #endregion

    public override void ImportSprites(Sprite[] _importingSprites)
    {

    }

    public override bool UpdateStateUI(int _state, bool _force = false)
    {
        bool stateUpdated = base.UpdateStateUI(_state, _force);

        if (myImage)
        {
            // Set after the base call, so it reflects the state held once _state is applied.
            myImage.enabled = (giggleTreeState != UIGiggleTreeStates.None);
        }

        if (stateUpdated)
        {
            switch (giggleTreeState)
            {
                case UIGiggleTreeStates.Idle:

                    tmpGiggleTreeLevel.text = itemUpgrader.DisplayLevel;
                    break;
                // Finished shows one past the numeric level, so DisplayLevelValue 3 gives "4".
                // None matches no case and leaves the label unchanged.
                case UIGiggleTreeStates.Finished:

                    tmpGiggleTreeLevel.text = (itemUpgrader.DisplayLevelValue + 1).ToString();
                    break;
            }
            return true;
        }
        return false;
    }

}
