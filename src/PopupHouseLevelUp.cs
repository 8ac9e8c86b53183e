using UnityEngine;

/// <summary>
/// The house upgrade popup for a PopupInfoHouseLevelUp (any PopupInfoCoinsGems shows too): the
/// confirm button pays coins, the gems button pays gems, and either callback gets a ReturnData
/// naming the house. A cost below 0 hides that button. Close cancels through
/// PopupManager.PopupCancelled.
/// </summary>
public class PopupHouseLevelUp : Popup
{
    public class ReturnData : PopupReturnData
    {
        public PlacementItemLandscapeHouse house;
    }

    [SerializeField]
    private PopupButtonData gemsButton;

    [SerializeField]
    private PopupButtonData cancelButton;

    private PopupInfoCoinsGems info;

    public override void Show(PopupInfo _popupInfo)
    {
        base.Show(_popupInfo);

        info = _popupInfo as PopupInfoCoinsGems;
        if (confirmButton.button != null && info != null)
        {
            confirmButton.button.gameObject.SetActive(info.coinsCost >= 0);
        }
        if (gemsButton != null && gemsButton.button != null)
        {
            gemsButton.button.gameObject.SetActive(info != null && info.gemsCost >= 0);
            gemsButton.onClickAction = info != null ? info.gemsAction : null;
            gemsButton.button.onAnimFinish.RemoveAllListeners();
            gemsButton.button.onAnimFinish.AddListener(ConfirmGems);
        }
        if (cancelButton != null && cancelButton.button != null)
        {
            cancelButton.button.onAnimFinish.RemoveAllListeners();
            cancelButton.button.onAnimFinish.AddListener(Cancel);
        }
    }

    protected override PopupReturnData GetReturnData()
    {
        PopupInfoHouseLevelUp houseInfo = info as PopupInfoHouseLevelUp;
        return new ReturnData { house = houseInfo != null ? houseInfo.myHouse : null };
    }

    private void ConfirmGems()
    {
        // As Confirm: the manager is told first, then the callback runs.
        PopupReturnData returnData = GetReturnData();
        System.Action<PopupReturnData> action = gemsButton.onClickAction;
        PanelManager.Instance.popupManager.PopupConfirmed();
        action?.Invoke(returnData);
    }

    private void Cancel()
    {
        PanelManager.Instance.popupManager.PopupCancelled();
    }
}
