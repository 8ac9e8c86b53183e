using UnityEngine.SceneManagement;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using PlayFab;
using UnityEngine.UI;

public class UI_TestAppCodeScanning : MonoBehaviour
{
    [Header("Hierarchy - General")]

    [SerializeField]
    UI_TestApp testApp;
    [SerializeField]
    UI_TestAppScanResults testAppScanResults;
    [SerializeField]
    GameObject spinningBlocker;

    [SerializeField]
    GameObject[] enableWhenRegularCode;
    [SerializeField]
    GameObject[] enableWhenFriendCode;


    [Header("Hierarchy - Code Scanning")]

    [SerializeField]
    WebCamTextureToCloudVision camTexture;

    // If using friend code.
    bool isFriendCode;

    /// <summary>
    /// Call before opening scenes, to switch between regular values and friend code values.
    /// </summary>
    public void SetFriendCode(bool _isFriendCode)
    {
        // The same flag picks both the visible UI and which server validation HandleCodeSubmit
        // calls, so set it before scanning.
        isFriendCode = _isFriendCode;

        for (int i = 0; i < enableWhenRegularCode.Length; i++)
        {
            enableWhenRegularCode[i].SetActive(isFriendCode == false);
        }

        for (int i = 0; i < enableWhenFriendCode.Length; i++)
        {
            enableWhenFriendCode[i].SetActive(isFriendCode == true);
        }
    }

    /// <summary>
    /// Call after opening the scene.
    /// Takes a screenshot of the camera and tries to submit a scanned code.
    /// </summary>
    public void ScanCodeNow()
    {
        spinningBlocker.SetActive(true);
        camTexture.CaptureNow(SubmitScannedCode);
    }

    /// <summary>
    /// Takes the last scanned code in code scanning, and submits it to the server.
    /// </summary>
    void SubmitScannedCode()
    {
        // An empty scan just lifts the blocker with no message, so the tester can scan again.
        if (string.IsNullOrEmpty(camTexture.lastScannedText) == false)
        {
            HandleCodeSubmit(camTexture.lastScannedText);
        }
        else
        {
            spinningBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// Submit a code.
    /// </summary>
    void HandleCodeSubmit(string _code)
    {
        if (isFriendCode)
        {
            GameMaster.PlayFabManager.ValidateFriendCode(_code, FriendRedeemed, CodeFailed);
        }
        else
        {
            GameMaster.PlayFabManager.ValidateEggCode(_code, CodeRedeemed, CodeFailed);
        }
    }

    /// <summary>
    /// Callback for when code is redeemed successfully
    /// </summary>
    void CodeRedeemed(RedeemCodeResult result)
    {
        spinningBlocker.SetActive(false);

        RewardCollection rewards = result.rewards;
        // This screen hides itself once results are shown; the results screen brings the app back
        // through OnOkPressed.
        testAppScanResults.ShowRegularCodeResults(rewards.ToString());

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Callback for when friend code is redeemed successfully
    /// </summary>
    void FriendRedeemed(RedeemFriendResult result)
    {
        spinningBlocker.SetActive(false);

        // Friend ID and name are shown in quotes so empty values stay visible.
        string friendInformation = "Result: " + result.result + "\nFriend ID: '" + result.friendId + "'\nFriend Name: '" + result.friendName + "'\n";

        testAppScanResults.ShowFriendCodeResults(friendInformation);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Callback for when code is scanned unsuccessfully
    /// </summary>

    void CodeFailed(HatchiPlayFabError _error)
    {
        switch (_error.ErrorCode)
        {
            case HatchiPlayFabErrorCodes.CodeInvalid:
                // Invalid friend codes are told apart by message text, so a change in the server
                // wording changes which branch runs.
                if (isFriendCode)
                {
                    // Cloud script doesn't allow friending with your own code.
                    // However, the test app should ignore that, as a tester refriending themselves is a useful test.
                    if(_error.ErrorMessage.Contains("own code"))
                    {
                        // A fake result stands in for the server reply so self-friending shows on
                        // the results screen like a success.
                        FriendRedeemed(new RedeemFriendResult { result = 0, friendId = "0", friendName = "YOURSELF (normally this won't be allowed in-game)" });
                    }
                    else
                    {
                        testApp.ShowPopup("FRIEND CODE INVALID OR ORIGINAL CODE NOT YET REDEEMED!\n" + GameMaster.PlayFabManager.lastCodeScanned + "\n" + _error.ErrorMessage);
                    }
                }
                else
                {
                    testApp.ShowPopup("CODE INVALID!\n" + GameMaster.PlayFabManager.lastCodeScanned + "\n" + _error.ErrorMessage);
                }
                break;
            case HatchiPlayFabErrorCodes.CodeAlreadyClaimed:
                testApp.ShowPopup("CODE ALREADY CLAIMED!\n" + GameMaster.PlayFabManager.lastCodeScanned + "\n" + _error.ErrorMessage);
                break;
            // Retry limits and unknown errors set _isError, showing the error-only popup objects;
            // the other cases do not.
            case HatchiPlayFabErrorCodes.TooManyRetries:
                testApp.ShowPopup("TOO MANY RETRIES!\n" + GameMaster.PlayFabManager.lastCodeScanned + "\n" + _error.ErrorMessage, true);
                break;
            case HatchiPlayFabErrorCodes.DuplicateFriendRequest:
                testApp.ShowPopup("FRIEND ALREADY REQUESTED!\n" + GameMaster.PlayFabManager.lastCodeScanned + "\n" + _error.ErrorMessage);
                break;
            default:
                testApp.ShowPopup("SERVER ERROR!\nPlease restart app and try again.\n" + _error.ErrorMessage, true);
                break;
        }

        // Runs for every error, including the fake self-friend result, which also hides this
        // screen.
        spinningBlocker.SetActive(false);
    }
}
