/*
 * Startup screen for a test build: it resets UI groups, logs into PlayFab with fixed test details
 * behind a spinning blocker, then chains a cloud script version check and an initial data pull
 * into GameMaster initialisation, and exposes a popup that other test screens use for messages.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab;
using UnityEngine.UI;

public class UI_TestApp : MonoBehaviour
{
    [Header("Hierachy")]

    [SerializeField]
    GameObject spinningBlocker;

    [Header("Startup")]

    [SerializeField]
    GameObject[] enableOnStartup;
    [SerializeField]
    GameObject[] disableOnStartup;

    [Header("Popup message")]

    [SerializeField]
    GameObject messagePopup;
    [SerializeField]
    Text messageBodyText;

    [SerializeField]
    GameObject[] popupShowOnError;

    private void Start()
    {
        // Groups are reset before login so that the screen starts in its configured state even if
        // it was left changed in the scene.
        ResetUI();

        spinningBlocker.SetActive(true);
        PlayFabManager.PlayFabLoginDetails loginDetails = new PlayFabManager.PlayFabLoginDetails
        {
            worldId = "CODETESTAPP",
            password = "TEST_APP_PASSWORD"
        };
        GameMaster.PlayFabManager.Login(loginDetails, OnLoginSuccess, OnLoginFailed);
    }

    public void ResetUI()
    {
        for (int i = 0; i < enableOnStartup.Length; i++)
        {
            enableOnStartup[i].SetActive(true);
        }

        for (int i = 0; i < disableOnStartup.Length; i++)
        {
            disableOnStartup[i].SetActive(false);
        }
    }

    void OnLoginSuccess(LoginResult _result)
    {
        spinningBlocker.SetActive(false);
        // The chain continues only on success; the null failure callbacks here and in
        // PullInitialData mean that later errors show no popup from this class.
        GameMaster.PlayFabManager.GetCloudScriptVersion(OnPlayFabLoggedIn, null);
    }

    void OnLoginFailed(HatchiPlayFabError _error)
    {
        ShowPopup("LOGIN FAILED!\n" + _error.ErrorMessage);
        spinningBlocker.SetActive(false);
    }

    void OnPlayFabLoggedIn(CheckInitialVersion _result)
    {
        GameMaster.PlayFabManager.PullInitialData((PullInitialDataResult _innerResult) =>
        {
            GameMaster.instance.Init(_innerResult, null);
        }, null);
    }

    public void ShowPopup(string _message, bool _isError = false)
    {
        messageBodyText.text = _message;

        // Error-only objects are shown when _isError is true and hidden otherwise, so each popup
        // sets them afresh.
        for (int i = 0; i < popupShowOnError.Length; i++)
        {
            popupShowOnError[i].SetActive(_isError);
        }

        messagePopup.SetActive(true);
    }

    public void QuitApplication()
    {
        Debug.Log("App quitting.");
        Application.Quit();
    }
}
