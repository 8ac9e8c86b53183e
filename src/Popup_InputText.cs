/*
 * A popup whose confirm button stays hidden until the input field's text equals a required string.
 * Show clears the field, hides confirm and takes the requirement from a PopupInfoInputString;
 * every edit re-checks the match in OnValueChanged, and cancel reports to the popup manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_InputText : Popup
{
	[SerializeField]
	private PopupButtonData cancelButton;

	[SerializeField]
	private InputField inputField;

	private string requiredInput;

	private void Awake()
	{
		inputField.onValueChanged.AddListener(OnValueChanged);
	}

	public override void Show(PopupInfo _popupInfo)
	{
		base.Show(_popupInfo);
		PopupInfoInputString popupInfoInputString = _popupInfo as PopupInfoInputString;
		inputField.text = string.Empty;
		confirmButton.button.gameObject.SetActive(false);
		requiredInput = popupInfoInputString.requirementString;
		if (cancelButton.button)
		{
			// Clearing first keeps Cancel from being added once more on every Show.
			cancelButton.button.onAnimFinish.RemoveAllListeners();
			cancelButton.button.onAnimFinish.AddListener(Cancel);
		}
	}

	private void Cancel()
	{
		PanelManager.Instance.popupManager.PopupCancelled();
	}

	private void OnValueChanged(string _newValue)
	{
		// The comparison is case-sensitive and covers the whole string, so a partial or
		// differently cased entry keeps confirm hidden.
		confirmButton.button.gameObject.SetActive(string.Compare(_newValue, requiredInput) == 0);
	}
}
