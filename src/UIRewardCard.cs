/*
 * Shows one reward on a card. InitCard turns on only the visual group that matches the reward
 * type, then fills the label with either the amount or the item's localized name and icon.
 * RevealCard then plays the reveal once. InitCard clears the revealed flag, so a card can be set
 * up again and revealed again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRewardCard : MonoBehaviour
{
    public enum RewardType { Coins, Gems, Xp, Item }

    [Header("General")]
    [SerializeField] private Animator animCard = default;
    [SerializeField] private UILocLabelBase labelReward = default;

    [Header("Types")]
    [SerializeField] private GameObject goCoinReward = default;
    [SerializeField] private GameObject goGemReward = default;
    [SerializeField] private GameObject goXpReward = default;
    [SerializeField] private GameObject goItemReward = default;
    [SerializeField] private Image imgItemIcon = default;

    /// <summary>
    /// Set by RevealCard and cleared by InitCard; a second reveal, with its sounds, is skipped
    /// until the card is set up again.
    /// </summary>
    private bool revealed;


    public void InitCard(RewardType _RewardType, int _amount, string _itemGuid = null)
    {
        goCoinReward.SetActive(_RewardType == RewardType.Coins);
        goGemReward.SetActive(_RewardType == RewardType.Gems);
        goXpReward.SetActive(_RewardType == RewardType.Xp);
        goItemReward.SetActive(_RewardType == RewardType.Item);

        switch (_RewardType)
        {
            case RewardType.Coins:
                labelReward.SetTextDirectly(_amount.ToString());
                break;
            case RewardType.Gems:
                labelReward.SetTextDirectly(_amount.ToString());
                break;
            case RewardType.Xp:
                labelReward.SetTextDirectly(_amount.ToString());
                break;
            case RewardType.Item:
                ItemData item = DataLoader.ItemDatabase.GetItemDefault(_itemGuid);

                labelReward.SetNewLocID(item.DisplayName, true);

                string path = item.IconResource;

                // Placement items take their icon path from PlacementItem.GetIconPath instead of
                // IconResource.
                if (item.PlacementData != null)
                {
                    path = PlacementItem.GetIconPath(item);
                }

                // The sprite is cleared whenever IconResource is empty, even if a placement path
                // was found.
                imgItemIcon.sprite = string.IsNullOrEmpty(item.IconResource) ? null : ResourceManager.GetIconSprite(path, -1);
                break;
        }

        revealed = false;
    }

    public void RevealCard(bool _instant)
    {
        if (revealed)
        {
            return;
        }

        // Instant jumps straight to the idle state, skipping the reveal animation; both sounds
        // still play.
        if (_instant)
        {
            animCard.Play("OnIdle", 0, 0f);
        }
        else
        {
            animCard.Play("Reveal", 0, 0f);
        }

        AudioController.Play("MG_UI_RoundUp");
        AudioController.Play("UI_Tick");

        revealed = true;
    }
}
