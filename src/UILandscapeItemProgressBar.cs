/*
 * Shows a build or upgrade progress bar over a landscape item, with a remaining-time label and a
 * done marker. The bar's look comes from a style prefab instantiated under barContainer, and the
 * slider is read from that live instance. SetStyle must therefore run before UpdateSlider has any
 * effect; Awake does this with the default style. UpdateStateUI picks the style from the state,
 * and progress comes in through UpdateSlider.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class UILandscapeItemProgressBar : UILandscapeItemBase
{
    [Header ("Progress Bar Specific")]
    [SerializeField]
    private GameObject barContainer;

    [SerializeField]
    private GameObject myParentDone;

    [SerializeField]
    private UILocLabelBase buildTimeText;

    [SerializeField]
    private UI_ProgressBarStyle defaultStyle;

    [SerializeField]
    private UI_ProgressBarStyle constructStyle;

    [SerializeField]
    private UI_ProgressBarStyle upgradeStyle;

    private Slider mySlider
    {
        // This is null until a style instance exists, and while it is null UpdateSlider does
        // nothing.
        get { return style ? style.Slider : null; }
    }

    public enum UIBuildingState
    {
        None = 0,
        Upgrading,
        Constructing
    }

    private UI_ProgressBarStyle style;
    private Dictionary<UIBuildingState, UI_ProgressBarStyle> possibleStyles = new Dictionary<UIBuildingState, UI_ProgressBarStyle>();

    private void Awake()
    {
        SetStyle(defaultStyle);

        // Only these two states have styles, so None has no entry.
        possibleStyles.Add(UIBuildingState.Upgrading, upgradeStyle);
        possibleStyles.Add(UIBuildingState.Constructing, constructStyle);
    }


    #region Init
    public class UILandscapeInitDataProgressBar : UILandscapeInitData
    {
        public ItemUpgrade itemUpgrader;
    }

    public override void ImportSprites(Sprite[] _importingSprites)
    {
        if (_importingSprites != null && _importingSprites.Length > 0 && myImage != null)
        {
            myImage.sprite = _importingSprites[0];
        }
    }

    public override void Init(UILandscapeInitData _targetInitData)
    {
        base.Init(_targetInitData);

        if (mySlider != null)
        {
            // Starts at zero of one, which hides both the bar and the done marker and shows one
            // second left.
            UpdateSlider(0d, 1d);
        }

        UILandscapeInitDataProgressBar uiUpgradeInitData = _targetInitData as UILandscapeInitDataProgressBar;

        if (uiUpgradeInitData == null)
        {
            throw new UnityException("OPPS! Failed to cast to a UILandscapeInitDataProgressBar");
        }
    }
    #endregion

    
    public void UpdateSlider(double _updateTime = 1d, double _maxTime = 1d)
    {
        if (mySlider == null)
        {
            return;
        }

        // For example, 30 of 120 seconds gives 0.25: the bar is shown, the done marker is hidden
        // and 90 seconds is shown as remaining.
        float percentDone = (float)_updateTime / (float)_maxTime;

        barContainer.SetActive (percentDone>0&&percentDone<1);
        myParentDone.SetActive (percentDone>=1);

        mySlider.value = percentDone;

        var remainingTime = System.TimeSpan.FromSeconds(_maxTime - _updateTime);
        buildTimeText.SetTextDirectly(HatchiUtils.ToStringDynamic(remainingTime));
    }

    public override bool UpdateStateUI(int _state, bool _force=false)
    {
        if (_force || _state != MyState)
        {
            // Records the state here instead of calling the base. None matches no case and keeps
            // the current style.
            prevState = MyState;
            MyState = _state;

            switch((UIBuildingState)MyState)
            {
                case UIBuildingState.Constructing:

                    SetStyle(UIBuildingState.Constructing);
                    break;

                case UIBuildingState.Upgrading:

                    SetStyle(UIBuildingState.Upgrading);
                    break;
            }
     
            return true;
        }
        return false;
    }

    public void SetStyle(UIBuildingState _state)
    {
        // The dictionary lookup throws KeyNotFoundException for a state with no entry, such as
        // None.
        SetStyle(possibleStyles[_state]);
    }

    public void SetStyle(UI_ProgressBarStyle _style)
    {
        if (style)
        {
            // The current instance is destroyed so that repeated calls don't stack styles under
            // barContainer. The new slider keeps its prefab value until UpdateSlider runs again.
            Destroy (style.gameObject);
            style = null;
        }

        style = Instantiate(_style, barContainer.transform);
    }

}
