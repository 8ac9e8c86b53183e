/*
 * Results panel for the test app: it shows the last scanned code with either a toy name and
 * rewards or friend details, switching between two object groups, and OK hands control back to the
 * test app's start screen.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab;
using UnityEngine.UI;

public class UI_TestAppScanResults : MonoBehaviour
{
    [Header("Hierarchy - General")]

    [SerializeField]
    UI_TestApp testApp;

    [SerializeField]
    GameObject[] enableWhenRegularCode;
    [SerializeField]
    GameObject[] enableWhenFriendCode;


    [Header("Hierarchy - Scan Results")]

    [SerializeField]
    Text scannedCodeText;
    [SerializeField]
    Text toyNameText;
    [SerializeField]
    Text rewardsText;

    [SerializeField]
    Text friendText;

    /// <summary>
    /// The two groups are always set opposite to each other, regardless of their prior state.
    /// </summary>
    void SwitchHierarchy(bool _friendCode)
    {
        for (int i = 0; i < enableWhenRegularCode.Length; i++)
        {
            enableWhenRegularCode[i].SetActive(_friendCode == false);
        }


        for (int i = 0; i < enableWhenFriendCode.Length; i++)
        {
            enableWhenFriendCode[i].SetActive(_friendCode == true);
        }
    }

    /// <summary>
    /// Callback for when regular code is scanned, and the server has responded.
    /// </summary>
    public void ShowRegularCodeResults(string _rewardText)
    {
        // Reads the code kept by PlayFabManager rather than taking it as a parameter.
        scannedCodeText.text = GameMaster.PlayFabManager.lastCodeScanned;

        // Try get item from database
        var itemData = TitleDataManager.GetHatchimalItemDataFromCode(GameMaster.PlayFabManager.lastCodeScanned);
        // When no item matches the code, the NPC_HatchiMayor localisation entry is shown as the
        // toy name instead.
        toyNameText.text = LocManager.instance.Get(itemData != null ? itemData.DisplayName : LocIDs.NPC_HatchiMayor);

        rewardsText.text = _rewardText;

        SwitchHierarchy(false);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Callback for when friend code is scanned, and the server has responded.
    /// </summary>
    public void ShowFriendCodeResults(string _friendText)
    {
        scannedCodeText.text = GameMaster.PlayFabManager.lastCodeScanned;
        friendText.text = _friendText;

        SwitchHierarchy(true);
        gameObject.SetActive(true);
    }

    public void OnOkPressed()
    {
        // Resets the start screen's groups before showing it again, then hides this panel.
        testApp.ResetUI();
        testApp.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
}
