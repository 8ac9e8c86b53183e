/*
 * Defines a reusable popup component and the data objects callers fill in to configure it. A
 * caller builds a PopupInfo, or a subclass whose constructor sets the matching popupId and button
 * actions, and passes it to Show. Show copies the title, message, image and confirm-button
 * settings onto the serialized UI references, stores the confirm callbacks on confirmButton and
 * wires the button's onAnimFinish to Confirm, so Show must run before the button is pressed.
 * Confirm notifies the panel manager's popup manager, then hands GetReturnData's result to the
 * stored action and fires the stored event; subclasses can override GetReturnData to return more.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class Popup : MonoBehaviour
{
    // All popup id's. If you're added a popup prefab you must also add it's id here
    public enum PopupIDs
    {
        // -1 is None so it won't be confused with Default (which is 0)
        None = -1,
        /// <summary>
        /// Members after Default are numbered in order, so YesNo is 1 and Rate is 2; inserting or
        /// removing a member renumbers every later one, and the placeholder members keep later
        /// values where they are.
        /// </summary>
        Default = 0,
        YesNo,
        Rate,
        ReleaseNotes,
        PurchaseConfirmation,
        DailyRewards,
        FPP,
        LevelUp,
        __UNUSED_8,
        GoalComplete,
        __UNUSED_10,
        UnlockPlot,
        __UNUSED_12,
        __UNUSED_13,
        __UNUSED_14,
        __UNUSED_15,
        PurchaseSuccessful,
        FTUE,
        __UNUSED_18, // Various Shop Prompts
        HouseLevelUp,
        ForgetWorld,
        IAPPrompt,
        __UNUSED_22,
        __UNUSED_23,
        SellItem,
        NetworkError,
        IAPOdds,
        Visitors,
        BuyMoreCoins,
        EggReceieved,
        PrivacyPolicy,
        TermsOfService,
        WorldID
    }

    [Serializable]
    public class PopupButtonData
    {
        public SuperButton button;

        public UILocLabelBase buttonText;

        /// <summary>
        /// Neither callback field is serialized by Unity; Show assigns both at runtime from the
        /// PopupInfo each time the popup opens.
        /// </summary>
        [NonSerialized]
        public UnityEvent onClickUnityEvent;

        [NonSerialized]
        public Action<PopupReturnData> onClickAction;
    }

    [Serializable]
    public class PopupCallbackData
    {
        public LocIDs labelId;

        public string[] substrings;

        /// <summary>
        /// _substrings may be left null when the label needs no substitutions.
        /// </summary>
        public PopupCallbackData(LocIDs _labelId, string[] _substrings = null)
        {
            labelId = _labelId;
            substrings = _substrings;
        }
    }

    // Data that you can send through to the popup
    [Serializable]
    public class PopupInfo
    {
        public PopupIDs popupId;
        
        public LocIDs titleLabelsID;

        public LocIDs messageLabelsID;

        public string[] messageSubstrings;

        public Sprite imageSprite;

        /// <summary>
        /// Each PopupInfo gets its own confirmData instance from this initializer, so subclasses
        /// can change its labelId without affecting other popups.
        /// </summary>
        public PopupCallbackData confirmData = new PopupCallbackData(LocIDs.Confirm_Ok, null);

        /// <summary>
        /// The setter is protected, so the confirm action is fixed by the constructor or by
        /// subclasses.
        /// </summary>
        public Action<PopupReturnData> confirmAction { get; protected set; }

        public UnityEvent confirmEvent;

        public PopupInfo(Action<PopupReturnData> _confirmAction = null)
        {
            confirmAction = _confirmAction;
        }
    }

    [Serializable]
    public class PopupInfoYesNo : PopupInfo
    {
        public PopupCallbackData cancelData = new PopupCallbackData(LocIDs.Confirm_No, null);

        public Action<PopupReturnData> cancelAction { get; protected set; }

        public UnityEvent cancelEvent;

        /// <summary>
        /// The base constructor stores _yesAction as confirmAction; this constructor then relabels
        /// the confirm button from Confirm_Ok to Confirm_Yes.
        /// </summary>
        public PopupInfoYesNo(Action<PopupReturnData> _yesAction, Action<PopupReturnData> _noAction = null) : base(_yesAction)
        {
            popupId = PopupIDs.YesNo;
            confirmData.labelId = LocIDs.Confirm_Yes;
            cancelAction = _noAction;
        }
    }

    [Serializable]
    public class PopupInfoSellItem : PopupInfoYesNo
    {
        public string instanceId;

        public PopupInfoSellItem(string _instanceId, Action<PopupReturnData> _yesAction, Action<PopupReturnData> _noAction = null) : base(_yesAction, _noAction)
        {
            // Overwrites the YesNo id set by the base constructor, so the final popupId is
            // SellItem.
            popupId = PopupIDs.SellItem;
            instanceId = _instanceId;
        }
    }

    [Serializable]
    public class PopupInfoCoinsGems : PopupInfo
    {
        public int coinsCost;

        public int gemsCost;

        public Action<PopupReturnData> gemsAction { get; protected set; }

        public UnityEvent cancelEvent;

        /// <summary>
        /// The coin action becomes confirmAction, the one Show attaches to the confirm button; the
        /// gem action is kept separately in gemsAction.
        /// </summary>
        public PopupInfoCoinsGems(PopupIDs _popupID, int _coinsCost, int _gemsCost, Action<PopupReturnData> _coinsAction, Action<PopupReturnData> _gemsAction) : base(_coinsAction)
        {
            popupId = _popupID;
            coinsCost = _coinsCost;
            gemsCost = _gemsCost;
            gemsAction = _gemsAction;
        }
    }

    [Serializable]
    public class PopupInfoHouseLevelUp : PopupInfoCoinsGems
    {
        public PlacementItemLandscapeHouse myHouse;

        public PopupInfoHouseLevelUp(PopupIDs _popupID, int _coinsCost, int _gemsCost, Action<PopupReturnData> _coinsAction, Action<PopupReturnData> _gemsAction,
            PlacementItemLandscapeHouse _house) : base(_popupID, _coinsCost, _gemsCost, _coinsAction, _gemsAction)
        {
            myHouse = _house;
        }
    }

    [Serializable]
    public class PopupInfoInputString : PopupInfo
    {
        public string requirementString;

        public PopupCallbackData cancelData = new PopupCallbackData(LocIDs.Confirm_No, null);

        public Action<PopupReturnData> cancelAction { get; protected set; }

        public UnityEvent cancelEvent;

        public PopupInfoInputString(Action<PopupReturnData> _yesAction, Action<PopupReturnData> _cancelAction = null) : base(_yesAction)
        {
            // Sets the ForgetWorld id; callers wanting another popup must assign popupId after
            // construction.
            popupId = PopupIDs.ForgetWorld;
            cancelAction = _cancelAction;
        }
    }

    [Header("Main")]
    public PopupIDs popupId;

    [Header("Title (optional)")]
    [SerializeField]
    GameObject titleContainer;

    [SerializeField]
    protected UILocLabelBase titleText;

    [Header("Message + (optional) Image")]
    [SerializeField]
    protected UILocLabelBase messageText;

    [SerializeField]
    Image image;

    // Buttons
    [Header("Buttons")]

    [SerializeField]
    protected PopupButtonData confirmButton;

    /// <summary>
    /// Holds the image's prefab sprite, captured on the first Show, so later popups without a
    /// sprite can fall back to it.
    /// </summary>
    Sprite defaultSprite;

    /// <summary>
    /// Uses the passed in popupinfo to set title, message, substrings and image
    /// </summary>
    public virtual void Show(PopupInfo _popupInfo)
    {
        // A title ID of 0 means no title: the container is hidden, and titleText is left
        // unchanged.
        if(titleText != null && _popupInfo.titleLabelsID != 0)
        {
            titleText.SetNewLocID(_popupInfo.titleLabelsID, true);
            if(titleContainer != null)
            {
                titleContainer.SetActive(true);
            }
        }
        else if(titleContainer != null)
        {
            titleContainer.SetActive(false);
        }
        // With a message ID of 0 there is no else branch, so the message label keeps whatever text
        // it already had.
        if(messageText != null && _popupInfo.messageLabelsID != 0)
        {
            // Set message text
            messageText.SetNewLocID(_popupInfo.messageLabelsID, false);
            messageText.SetSubstituteStrings(_popupInfo.messageSubstrings, true);
        }
        if(image != null)
        {
            // Remember the image's original sprite as the default the first time through
            if(defaultSprite == null)
            {
                defaultSprite = image.sprite;
            }

            // With no sprite in the info the default is used; if that is null too, the image
            // object is hidden on the next line.
            image.sprite = _popupInfo.imageSprite ?? defaultSprite;
            // Setting this active before sprite has been set causes the image to appear white for 1 frame, so we reset active if sprite is set null by the while logic above
            image.gameObject.SetActive(image.sprite != null);
        }

        // Confirm button
        if (confirmButton.buttonText != null)
        {
            if (_popupInfo.confirmData.labelId != 0)
            {
                // The label is set by writing the enum's integer value to csvLineNo; an ID of 0
                // leaves the previous value, though substrings are still applied below.
                confirmButton.buttonText.csvLineNo = (int)_popupInfo.confirmData.labelId;
            }
            confirmButton.buttonText.SetSubstituteStrings(_popupInfo.confirmData.substrings, true);
        }
        // Both callbacks are overwritten on every Show, including with null, so a reused popup
        // never fires the previous caller's callbacks.
        confirmButton.onClickAction = _popupInfo.confirmAction;
        confirmButton.onClickUnityEvent = _popupInfo.confirmEvent;
        if (confirmButton.button!=null)
        {
            //remove old listeners for reuse of ui
            confirmButton.button.onAnimFinish.RemoveAllListeners();
            // Confirm runs when the button's animation finishes, not at the moment of the press;
            // clearing listeners first keeps repeated Show calls from adding Confirm more than
            // once.
            confirmButton.button.onAnimFinish.AddListener(Confirm);
        }
    }


    /// <summary>
    /// The popup manager is told first, then the action receives fresh return data, then the
    /// UnityEvent fires; either callback may be null and is skipped.
    /// </summary>
    protected virtual void Confirm()
    {
        // Remove reference to self from PopupManager
        PanelManager.Instance.popupManager.PopupConfirmed();
        
        if (confirmButton.onClickAction != null)
        {
            confirmButton.onClickAction(GetReturnData());
        }
        if (confirmButton.onClickUnityEvent != null)
        {
            confirmButton.onClickUnityEvent.Invoke();
        }
    }

    /// <summary>
    /// Check all the other variables that could be set in the popup. This can be added to based on the popup. 
    /// </summary>
    protected virtual PopupReturnData GetReturnData()
    {
        // The base popup has no inputs, so it returns an empty PopupReturnData; overrides fill in
        // values such as entered text.
        PopupReturnData returnData = new PopupReturnData();

        return returnData;
    }
}
