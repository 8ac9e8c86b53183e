/*
 * Resolves the store identifier for a rating prompt, then shows the prompt and opens the store
 * page. InitRateMe must run first: off iPhone it uses the bundle identifier, and on iPhone it uses
 * either the serialized Apple ID or, in AppleSearchAPI mode, a coroutine that looks the ID up.
 * ShowRateMe queues the popup only once the state is Ready, and OpenAppStore builds its URL from
 * appID.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RateMe : MonoBehaviour
{
    private string appID;
    private string appIDPlayerPrefsKey = "Rate_AppID";
    [SerializeField]
    private string appleGameID = string.Empty;
    [SerializeField]
    private URLType urlType = URLType.Manual;

    private InitStates initState = InitStates.Uninitialised;

	public enum URLType
	{
		Manual = 0,
		AppleSearchAPI = 1
	}

	private enum InitStates
	{
		Uninitialised,
		Initialising,
		Ready
	}

	public void InitRateMe()
    {
        // Any call after the first is ignored, including while the lookup is still running.
        if(initState != InitStates.Uninitialised)
        {
            return;
        }

        appID = Application.identifier;

        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if(urlType == URLType.Manual)
            {
                appID = appleGameID;
                initState = InitStates.Ready;
            }
            else
            {
                // CompareVersionNum returns false for every input, so this branch never returns
                // early.
                if(CompareVersionNum(11f))
                {
                    initState = InitStates.Ready;
                    return;
                }

                initState = InitStates.Initialising;

                PanelManager.Instance.StartCoroutine(GetAPPID());
            }
        }
        else
        {
            initState = InitStates.Ready;
        }
	}

	private IEnumerator GetAPPID()
    {
		string cachedID = PlayerPrefs.GetString(appIDPlayerPrefsKey, string.Empty);
		// A cached ID marks the state Ready, so the lookup loop below is skipped.
		if (!string.IsNullOrEmpty(cachedID))
        {
			appID = cachedID;
			initState = InitStates.Ready;
		}

		// Retries every 30 seconds after a request error or an empty result, and ends only when an
		// ID is found.
		while (initState != InitStates.Ready)
        {
			WWW request = new WWW("http://itunes.apple.com/lookup?bundleId=" + Application.identifier);
			yield return request;
			if(string.IsNullOrEmpty(request.error))
            {
				string jsonString = request.text;
				iTunesJSON.Rootobject r = JsonUtility.FromJson<iTunesJSON.Rootobject>(jsonString);
				if (r == null || r.results == null || !r.results.Any())
				{
					yield return new WaitForSeconds(30.0f);
					continue;
				}
				Debug.Log("APPid = " + r.results[0].trackId);
				// Only the first result is used, and it is cached so later launches take the path
				// above.
				appID = r.results[0].trackId.ToString();
				PlayerPrefs.SetString(appIDPlayerPrefsKey, appID);
				initState = InitStates.Ready;
			}
            else
            {
				// Wait before retrying so a failing lookup does not spam the API
				yield return new WaitForSeconds(30.0f);
			}
		}
	}

	public bool ShowRateMe()
    {
        if(initState == InitStates.Ready)
        {
			Popup.PopupInfo popupInfo = new Popup.PopupInfo(null) {
				popupId = Popup.PopupIDs.Rate,
				confirmData = new Popup.PopupCallbackData(LocIDs.Confirm_Yes, null),
				titleLabelsID = LocIDs.None,
				messageLabelsID = LocIDs.RateUs_Enjoying,
				messageSubstrings = new string[] { Application.productName }
			};

			PanelManager.Instance.popupManager.PopupOrQueue(popupInfo);
        }
        else if(initState == InitStates.Uninitialised)
        {
            Debug.LogError("RateMe Panel Hasn't been Initialized, Call InitRateMe");
        }
        else if(initState == InitStates.Initialising)
        {
            Debug.LogWarning("RateMe Panel has not finished initializing!");
        }

        // True only when the popup was handed to the popup manager.
        return initState == InitStates.Ready;
    }

    public void OpenAppStore()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("itms-apps://itunes.apple.com/app/id" + appID);
            return;
        }
        // Every non-iPhone platform gets the market scheme with the bundle identifier.
        Application.OpenURL("market://details?id=" + appID);
    }

    private bool CompareVersionNum(float _versionNum)
    {
        return false;
    }
}
