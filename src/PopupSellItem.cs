/*
 * Sell popup built on Popup: Show relabels its cancel button from the PopupInfoSellItem and points
 * that button at Cancel, and the return data always asks to sell one.
 */
using UnityEngine;

/// <summary>
/// The "sell this item?" popup for a PopupInfoSellItem: Yes sells one item (its ReturnData
/// carries the amount), No cancels through PopupManager.PopupCancelled.
/// </summary>
public class PopupSellItem : Popup
{
    public class ReturnData : PopupReturnData
    {
        public int amountToSell;
    }

    [SerializeField]
    private PopupButtonData cancelButton;

    public override void Show(PopupInfo _popupInfo)
    {
        base.Show(_popupInfo);

        PopupInfoSellItem info = _popupInfo as PopupInfoSellItem;
        if (cancelButton != null && cancelButton.button != null)
        {
            // The label changes only when the info really is a PopupInfoSellItem naming a nonzero
            // row; otherwise the button keeps its text.
            if (cancelButton.buttonText != null && info != null && info.cancelData.labelId != 0)
            {
                cancelButton.buttonText.csvLineNo = (int)info.cancelData.labelId;
                cancelButton.buttonText.SetSubstituteStrings(info.cancelData.substrings, true);
            }
            // Clearing first stops a reshown popup from stacking Cancel listeners on the same
            // button; it removes any other runtime listener on it too.
            cancelButton.button.onAnimFinish.RemoveAllListeners();
            cancelButton.button.onAnimFinish.AddListener(Cancel);
        }
    }

    protected override PopupReturnData GetReturnData()
    {
        return new ReturnData { amountToSell = 1 };
    }

    private void Cancel()
    {
        PanelManager.Instance.popupManager.PopupCancelled();
    }
}
