using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MeldaRia;

public class UIFriendCode : MonoBehaviour
{
    [Header("FriendCode")]
    [SerializeField]
    private UILocLabelBase friendCodeLabel;

    private void OnEnable()
    {
        // Assumes the code has at least five characters; Insert throws on a shorter string.
        string friendCode = PlayerDataManager.HatchPlayerData.miscData.friendCode;
        // Shove a '\n' in there after the first 5 characters so that the Text will wrap correctly.
        friendCode = friendCode.Insert(5, "\n");

        // Hides the social screen's 3D character while the code is shown and restores it on
        // disable.
        UIMaster.SocialScreen.Set3DCharacterActive(false);

        friendCodeLabel.SetTextDirectly(friendCode);
    }

    private void OnDisable()
    {
        // During teardown GameMaster may already be gone, so the social screen is not touched.
        if (GameMaster.instance == null)
        {
            return;
        }
        
        UIMaster.SocialScreen.Set3DCharacterActive(true);
    }
}
