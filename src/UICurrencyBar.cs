/*
 * Drives a HUD bar that shows the player's level and XP, a visitor count and a VIP marker, and
 * turns presses on the coin, gem and VIP buttons into store or VIP screens. Start fills the XP
 * text and visitor label and sets the slider's starting fill from PlayerProfileManager.XPRatio,
 * and OnEnable refreshes the VIP marker each time the bar is shown. Other code pushes later
 * changes through UpdatedLevelBar, UpdateVisitors and UpdateVIPState. Two flyout transforms are
 * exposed for other code to read.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICurrencyBar : MonoBehaviour
{
    [Header("Buttons")]
    public SuperButton btnPlayerLevel;
    public SuperButton btnVisitors;
    public SuperButton btnCurrencyRegular;
    public SuperButton btnCurrencyPremium;
    public SuperButton btnVIP;
    /// <summary>
    /// Shown only while the player's VIP status is Claimed, as set by UpdateVIPState.
    /// </summary>
    public GameObject enableWhenVIP;

    [Header("Misc. Hierarchy")]
    [SerializeField]
    private Transform coinFlyoutTarget = null;

    [SerializeField]
    private Transform gemFlyoutTarget = null;

    [Header("Player XP / Level")]
    [SerializeField]
    private TextMeshProUGUI levelText = null;

    [SerializeField]
    private Text xpText = null;

    [SerializeField]
    private ImageFillFixedDelta levelSlider = null;

    [Header("Visitors")]
    [SerializeField]
    private Text visitorsTextLabel = null;

    public Transform CoinFlyoutTarget
    {
        get
        {
            return coinFlyoutTarget;
        }
    }

    public Transform GetFlyoutTarget
    {
        get
        {
            return gemFlyoutTarget;
        }
    }

    private void OnEnable()
    {
        UpdateVIPState();
    }

    private void Start()
    {
        UpdateXPText();
        UpdateVisitors();
        // Init sets the starting fill; later changes go through SetFill in UpdatedLevelBar.
        levelSlider.Init(PlayerProfileManager.XPRatio);
    }

    public void UpdateVisitors()
    {
        // Outside the outdoor environment the label is left unchanged, so it keeps whatever it
        // last showed.
        if (GameMaster.PlacementManager != null && GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Outdoor)
        {
            // The count is visitors times unlocked plots, with plots counted as at least 1: 4
            // visitors and 0 plots shows 4, and 4 visitors and 3 plots shows 12. The outer Max
            // clamps any negative product to 0.
            int visitors = Mathf.Max(0, CharacterManager.NumberOfVisitors * Mathf.Max(1, PlacementManagerLandscape.PlotsUnlocked));
            visitorsTextLabel.text = visitors.ToString();
        }
    }

    public void UpdatedLevelBar(float _fill)
    {
        levelSlider.SetFill(_fill);
        // Runs after the fill changes so the level and XP text stay in step with the bar.
        UpdateXPText();
    }

    public void UpdateXPText()
    {
        levelText.text = PlayerProfileManager.CurrentLevelForDisplaying;
        // Shown as current over required, such as "120/300".
        xpText.text = PlayerProfileManager.CurrentXP + "/" + PlayerProfileManager.RequiredXP;
    }

    public void UpdateVIPState()
    {
        enableWhenVIP.SetActive(PlayerDataManager.HatchPlayerData.profileData.playerData.vipStatus == VIPStatus.Claimed);
    }

    private bool CanOpenStoreScreen()
    {
        // The store opens only when none of the minigame, goals or customise screens is enabled.
        return !PanelManager.Instance.IsScreenEnabled(PanelID.MinigameBase)
            && !PanelManager.Instance.IsScreenEnabled(PanelID.Goals)
            && !PanelManager.Instance.IsScreenEnabled(PanelID.Customise);
    }

    public void OnCoinsPressed()
    {
        if (CanOpenStoreScreen())
        { 
            // Coins pass false and gems pass true; that flag is the only difference between the
            // two handlers.
            UIMaster.StoreScreen.ShowIAPTab(false);
        }
    }

    public void OnGemsPressed()
    {
        if (CanOpenStoreScreen())
        {
            UIMaster.StoreScreen.ShowIAPTab(true);
        }
    }

    public void OnVIPPressed()
    {
        // Players who have claimed VIP get the VIPMoment screen; all others get BecomeVIP.
        if (PlayerDataManager.HatchPlayerData.profileData.playerData.vipStatus == VIPStatus.Claimed)
        {
            PanelManager.Instance.EnableScreen(PanelID.VIPMoment);
        }
        else
        {
            PanelManager.Instance.EnableScreen(PanelID.BecomeVIP);
        }
    }
}
