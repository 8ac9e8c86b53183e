/// <summary>
/// Turns error codes into localized error popups. The PlayFab-error overload maps the code to a
/// LocIDs message. For maintenance, unsupported-version and service-unavailable codes, it swaps the
/// caller's completion for a return to the menu. Every path ends in the LocIDs overload, which
/// raises OnErrorShown before queueing the popup. On confirmation it raises OnErrorDismissed and
/// then runs the completion. The categorized variant shows a generic message whose substrings are
/// the category's localized name and the numeric code.
/// </summary>
public static class HatchiErrorUtils {
	/// <summary>
	/// Raised once per error popup, before it is queued, whether it shows now or waits in the popup
	/// queue.
	/// </summary>
	public static System.Action OnErrorShown;
	public static System.Action OnErrorDismissed;

	private static System.Action gs;

	public static void DisplayGenericCategorizedError(HatchiPlayFabError _error, System.Action _complete = null) {
		// Substring order matters to the message text: the category name comes first, then the
		// code number.
		DisplayError(LocIDs.ErrorCode_SomethingWentWrong, _complete, new string[] { GetErrorLocCategory(_error.Category), GetErrorCodeNumber(_error.ErrorCode) }, Popup.PopupIDs.NetworkError);
	}

	public static LocIDs GetLocalisedErrorMessage(HatchiPlayFabErrorCodes _errorCode) {
		switch(_errorCode) {
            case HatchiPlayFabErrorCodes.ServiceUnavailable: return LocIDs.ErrorCode_ServiceUnavaliable;
			case HatchiPlayFabErrorCodes.CodeInvalid: return LocIDs.CodeScanning_CodeRedeemInvalid;
			case HatchiPlayFabErrorCodes.CodeAlreadyClaimed: return LocIDs.CodeScanning_CodeRedeemAlreadyRedeemed;
			case HatchiPlayFabErrorCodes.TooManyRetries: return LocIDs.CodeScanning_CodeRedeemNoMoreAttempts;
			case HatchiPlayFabErrorCodes.DuplicateFriendRequest: return LocIDs.CodeScanning_CodeRedeemDuplicateFriendRequest;
            case HatchiPlayFabErrorCodes.MaintenenceInProgress: return LocIDs.Popup_Maintenence_Body;
            case HatchiPlayFabErrorCodes.UnsupportedVersion: return LocIDs.Error_UnsupportedVersion_Body;
		}
		// Any code not listed above falls through to the unknown-error message.
		return LocIDs.ErrorCode_UnknownError;
	}

	public static string GetErrorLocCategory(ErrorCategory _category) {

		// A category with no case keeps LocIDs.None, which is passed to LocManager unchanged.
		LocIDs locKey = LocIDs.None;
		switch (_category) {
			case ErrorCategory.Achievement: locKey = LocIDs.ErrorCategory_Achievements; break;
			case ErrorCategory.Code: locKey = LocIDs.ErrorCategory_Code; break;
			case ErrorCategory.Egg: locKey = LocIDs.ErrorCategory_Egg; break;
			case ErrorCategory.Gift: locKey = LocIDs.ErrorCategory_Gift; break;
			case ErrorCategory.Sticker: locKey = LocIDs.ErrorCategory_Sticker; break;
			case ErrorCategory.Purchase: locKey = LocIDs.ErrorCategory_Purchase; break;
			case ErrorCategory.Sale: locKey = LocIDs.ErrorCategory_Sale; break;
			case ErrorCategory.Goal: locKey = LocIDs.ErrorCategory_Goals; break;
			case ErrorCategory.Upgrade: locKey = LocIDs.ErrorCategory_Upgrade; break;
			case ErrorCategory.Reward: locKey = LocIDs.ErrorCategory_Reward; break;
			case ErrorCategory.SaveData: locKey = LocIDs.ErrorCategory_SaveData; break;
			case ErrorCategory.PlayFab: locKey = LocIDs.ErrorCategory_PlayFab; break;
		}
		return LocManager.instance.Get(locKey);
	}

	public static string GetErrorCodeNumber(HatchiPlayFabErrorCodes _errorCode) {
		// The enum's underlying integer is printed in decimal, not its name.
		var errorCodeNr = (int)_errorCode;
		return errorCodeNr.ToString();
	}

	public static void DisplayError(HatchiPlayFabError _error, System.Action _complete = null) {
		switch (_error.ErrorCode) {
			case HatchiPlayFabErrorCodes.MaintenenceInProgress:
			case HatchiPlayFabErrorCodes.UnsupportedVersion:
            case HatchiPlayFabErrorCodes.ServiceUnavailable:
				// These three codes set the disconnect flag, so the next overload drops _complete
				// and returns to the menu instead.
				DisplayError(_error.ErrorCode, _complete, null, Popup.PopupIDs.NetworkError, true); break;
			default:
				DisplayError(_error.ErrorCode, _complete, null, Popup.PopupIDs.NetworkError, false); break;
		}
	}

	public static void DisplayError(HatchiPlayFabErrorCodes _error, System.Action _completeAction = null, string[] _substrings = null, Popup.PopupIDs _popup = Popup.PopupIDs.NetworkError, bool _disconnect = false) {
		LocIDs loc = GetLocalisedErrorMessage(_error);

		if (_disconnect) {
			// Disconnect replaces _completeAction entirely, so the caller's callback never runs on
			// this path.
			DisplayError(loc, Disconnect, _substrings, _popup);
		}
		else {
			DisplayError(loc, _completeAction, _substrings, _popup);
		}
	}

	public static void DisplayError(LocIDs _msg, System.Action _complete = null, string[] _substrings = null, Popup.PopupIDs _popup = Popup.PopupIDs.NetworkError) {
		System.Action<PopupReturnData> confirmAction = (_d) => {
			_complete?.Invoke();
		};

		OnErrorShown?.Invoke();

		// When the popup is confirmed, OnErrorDismissed fires first and then the caller's
		// completion.
		UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo((_d) => {
			OnErrorDismissed?.Invoke();
			confirmAction?.Invoke(_d);
		}) {
			popupId = _popup,
			titleLabelsID = LocIDs.Error,
			messageLabelsID = _msg,
			messageSubstrings = _substrings,
		});
	}

	private static void Disconnect() {
		SceneHandlingManager.ReturnToMenu();
	}
}
