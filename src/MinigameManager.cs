/*
 * Static controller for minigame sessions and the egg-hatch flow that starts one.
 * LoadAndPlayMinigame records the type and switches scene. The spawned minigame registers through
 * SubscribeMinigame, and the state then moves through PreBegin, InPlay and EOR. Exit returns to
 * the Outdoor scene as Inactive. End-of-round results collect in the shared EORData, which the
 * common UI and the minigame's own UI both read. Redeeming an egg code stores a pending hatch
 * record and queues a popup. Confirming the popup commits the rewards and loads the HatchingEgg
 * minigame. Analytics events go to Swrve at result, end-of-round and redemption points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MinigameManager : MonoBehaviour
{
    //Public Statics
    public static MinigameTypes CurrentMinigame
    {
        get
        {
            return currentMinigame;
        }
    }
    public static MinigameEORData EORData { get; private set; }
    #region Playerprefs getter
    #region Playerprefs for Codes and Hatches
    /// <summary>
    /// Each key ends with "_" plus the logged-in PlayFab id, so every account gets its own entry;
    /// for id "abc" this gives "RedeemedCode_abc". Reading the key needs LoginDetails to be set.
    /// </summary>
    private static string PPRedeemedCode
    {
        get
        {
            return "RedeemedCode" + "_" + GameMaster.PlayFabManager.LoginDetails.playFabId;
        }
    }
    private static string PPRedeemedRewards
    {
        get
        {
            return "RedeemedRewards" + "_" + GameMaster.PlayFabManager.LoginDetails.playFabId;
        }
    }
    private static string PPBecameVIP
    {
        get
        {
            return "BecameVIP" + "_" + GameMaster.PlayFabManager.LoginDetails.playFabId;
        }
    }
    #endregion
    #endregion
   
    //STATICS
    static MinigameBase myCurrentMinigameBase;
    static MinigameTypes currentMinigame = MinigameTypes.None;
    static MinigameStates currentState;

    static Action<EmptyPlayFabResult> m_clearPendingEggHatchedCb;
    static Action<HatchiPlayFabError> m_clearPendingEggHatchedErrorCb;

    #region statics
    public static MinigameBase CurrentMinigameBase
    {
        get { return myCurrentMinigameBase; }
    }
    public static MinigameStates CurrentState
    {
        get
        {
            return currentState;
        }
    }
    #endregion

    private void Awake()
    {
        // SetGenericReward and SetLevelUpReward write into EORData, so it must exist before they
        // run. SetMinigameResults later replaces this instance.
        EORData = new MinigameEORData();
    }
    /// <summary>
    /// The type is stored before the scene switch because MinigameSpawner reads CurrentMinigame in
    /// its Awake to choose the prefab.
    /// </summary>
    public static void LoadAndPlayMinigame(MinigameTypes _minigameType)
    {
        currentMinigame = _minigameType;
        SceneHandlingManager.SwitchToScene(SceneHandlingManager.Scenes.Minigames);
        currentState = MinigameStates.LoadingScene;
    }

    //Called from a Minigame on Start
    public static void SubscribeMinigame(MinigameBase _minigameBase)
    {
        // Begin, Pause, Resume, Quit, EOR and EORComplete use this reference without a null check,
        // so they rely on this call having happened first.
        myCurrentMinigameBase = _minigameBase;
        currentState = MinigameStates.PreBegin;
    }

    /// <summary>
    /// The common UI starts before the minigame itself, and only then is the state marked InPlay.
    /// </summary>
    public static void Begin()
    {
        UIMaster.MinigameCommon.Begin();
        myCurrentMinigameBase.Begin();
        currentState = MinigameStates.InPlay;
    }

    public static void Pause()
    {
        myCurrentMinigameBase.Pause();
    }

    public static void Resume()
    {
        myCurrentMinigameBase.Resume();
    }

    /// <summary>
    /// Quitting ends the round through the minigame's EOR rather than leaving the scene. Exit does
    /// the scene change.
    /// </summary>
    public static void Quit()
    {
        myCurrentMinigameBase.EOR();
    }

    /// <summary>
    /// Writes into the current EORData. A later SetMinigameResults call discards this value.
    /// </summary>
    public static void SetLevelUpReward(List<RewardResult> _reward)
    {
        EORData.levelUpRewards = _reward;        
    }
    public static void SetGenericReward(RewardResult _reward)
    {
        EORData.genericReward = _reward;
    }

    /// <summary>
    /// Builds a fresh EORData from the server roll, so any reward set earlier through the two
    /// setters is dropped.
    /// </summary>
    public static void SetMinigameResults(RollMinigameRewardResult _reward)
    {
        EORData = new MinigameEORData();

        EORData.genericReward = _reward.rewards.GetReward(RewardReason.MinigameEOR);
        EORData.levelUpRewards = _reward.rewards.GetRewards(RewardReason.MinigameLevelUp);

        EORData.startingLevel = _reward.startingLevel;
        EORData.startingXp = _reward.startingXP;
        EORData.xpEarned = _reward.xpEarned;

        if (EORData.levelUpRewards != null)
        {
            // Each level-up reward counts as one level gained. A start at level 3 with 2 level-up
            // rewards reports level 5, keyed by the minigame name. Nothing is sent when there are
            // no level-up rewards.
            int characterLvl = EORData.startingLevel + EORData.levelUpRewards.Count;
            var swrveParams = new Dictionary<string, string>{ { CurrentMinigame.ToString(), characterLvl.ToString() } };
            GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Minigame_Reward, swrveParams);
        }
    }

    /// <summary>
    /// The shared popup is optional, but the minigame's own UI always receives EORData. The
    /// Minigame_Played event carries the elapsed play time.
    /// </summary>
    public static void EOR(bool _showCommonEOR = true)
    {
        //common UI EOR popup
        if (_showCommonEOR)
        {
            UIMaster.MinigameCommon.EOR(EORData);
        }

        myCurrentMinigameBase.UIObject.EOR(EORData);
        currentState = MinigameStates.EOR;

        var swrveParams = new Dictionary<string, string> { { CurrentMinigame.ToString(), myCurrentMinigameBase.ElapsedMinigameTime.ToString() } };
        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Minigame_Played, swrveParams);
    }

    public static void EORComplete()
    {
        UIMaster.MinigameCommon.GenericStartEOR();
        CurrentMinigameBase.UIObject.GenericStartEOR();
    }

    /// <summary>
    /// Safe to call without a subscribed minigame because of the null-conditional. With no minigame
    /// type recorded, the landscape HUD is shown instead of navigating back a panel.
    /// </summary>
    public static void Exit()
    {
        CurrentMinigameBase?.Exit();
        currentState = MinigameStates.Inactive;
        SceneHandlingManager.SwitchToScene(SceneHandlingManager.Scenes.Outdoor);

        if (currentMinigame == MinigameTypes.None)
        {
            UIMaster.ShowLandscapeHUD(true);
        }
        else
        {
            PanelManager.Instance.NavigateBack();
        }
    }

    /// <summary>
    /// Picks the Hatching reward out of the collection and hands it to the RewardResult overload.
    /// </summary>
    public static void GoToEggHatch(RewardCollection _rewardCol, bool _becameVIP = false)
    {
        GoToEggHatch(_rewardCol.GetReward(RewardReason.Hatching), _becameVIP);
    }

    public static void GoToEggHatch(RewardResult _reward, bool _becameVIP = false)
    {
        UIMaster.SpinningBlocker.Hide();
        // VIP is only ever raised from None to Claimed. An existing status is left untouched.
        if (PlayerDataManager.HatchPlayerData.profileData.playerData.vipStatus == VIPStatus.None && _becameVIP)
        {
            PlayerDataManager.HatchPlayerData.profileData.playerData.vipStatus = VIPStatus.Claimed;
        }
        var newPendingHatch = new PendingEggHatch();
        // The hatch record pairs the last scanned code with its rewards. It is stored on the
        // player data before InitiateEggHatchingFromReward, which looks up pending hatch data to
        // pick the character.
        newPendingHatch.code = GameMaster.PlayFabManager.lastCodeScanned;
        newPendingHatch.redeemedRewards = _reward;
        newPendingHatch.becameVIP = _becameVIP;

        PlayerDataManager.HatchPlayerData.miscData.pendingHatchData = newPendingHatch;

        GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.ScanningFirstCode);

        // Items are added to the account before the confirmation popup is queued, so they are
        // granted even if the popup is never confirmed.
        _reward.AddItemsToAccount();

        InitiateEggHatchingFromReward();

    }

    /// <summary>
    /// True only when a pending record with rewards exists and the code-scanning screen isn't open.
    /// GoToEggHatch_Internal disables that screen.
    /// </summary>
    public static bool HasPendingEggHatch()
    {
        return (PlayerDataManager.HatchPlayerData.miscData.pendingHatchData != null && PlayerDataManager.HatchPlayerData.miscData.pendingHatchData.redeemedRewards != null) && !PanelManager.Instance.IsScreenEnabled(PanelID.CodeScanning);
    }

	public static void SetPendingEggHatched()
    {
        // The local pending record is cleared only in the success callback. On failure it stays,
        // and the error is shown.
        GameMaster.PlayFabManager.ClearPendingEggHatch(ClearPendingEggHatchSuccess, ClearPendingEggHatchFailed);
    }

    public static void ClearPendingEggHatchSuccess(EmptyPlayFabResult _result)
    {
        UIMaster.SpinningBlocker.Hide();
        PlayerDataManager.HatchPlayerData.miscData.pendingHatchData = null;
    }

    public static void ClearPendingEggHatchFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayError(_error);
    }

    public static void InitiateEggHatchingFromReward()
    {
        // Get dependencies
        string code = PlayerDataManager.PendingHatchData != null ? PlayerDataManager.PendingHatchData.code : string.Empty;
        // The character may be null. The popup message and the later analytics then use the
        // NPC_HatchiMayor label instead of a display name.
        ItemData character = TitleDataManager.GetHatchimalItemDataFromCode(code);

        // Queue popup for reward
        UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo
        (
            _confirmAction: (PopupReturnData _data) =>
            {
                // The character looked up when the popup was queued is captured here and passed on
                // when the player confirms.
                GoToEggHatch_Internal(character);
            }
        )
        {
            popupId = Popup.PopupIDs.EggReceieved,
            messageLabelsID = LocIDs.CodeScanning_CodeRedeemSuccess,
            messageSubstrings = new string[] { LocManager.instance.Get(character != null ? character.DisplayName : LocIDs.NPC_HatchiMayor) },
        });
    }

    private static void GoToEggHatch_Internal(ItemData _character)
    {
        PanelManager.Instance.DisableScreen(PanelID.CodeScanning);

        // Get spawned objects
        RewardResult rewards = PlayerDataManager.PendingHatchData != null ? PlayerDataManager.PendingHatchData.redeemedRewards : null;
        // Without pending data, rewards is null and becameVip is false. The null rewards are still
        // queued and set as the generic reward.
        bool becameVip = PlayerDataManager.PendingHatchData != null ? PlayerDataManager.PendingHatchData.becameVIP : false;

        // Commit rewards
        RewardManager.QueueReward(RewardReason.Hatching, (RewardRequest)rewards, false);
        MinigameManager.SetGenericReward(rewards);

        // VIP Initialise
        if (becameVip)
        {
            // The VIP panel is queued before the minigame scene load starts.
            UI_PanelQueue.QueuePanel(PanelID.VIPMoment);
        }

        // Then only we load
        MinigameManager.LoadAndPlayMinigame(MinigameTypes.HatchingEgg);

        //hatch the Egg
        GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.ForeverFriends, 1);

        Dictionary<string, string> swrveParams = new Dictionary<string, string> { { "EggCodeRedeemed", "Successful" } };
        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Code_Scanned, swrveParams);

        // The name is fetched in English so the event value doesn't change with the player's
        // language.
        string hatchimalName = LocManager.instance.Get(_character != null ? _character.DisplayName : LocIDs.NPC_HatchiMayor, LocLanguages.English);
        // Rarity and Season are sent as null when no character was found.
        swrveParams = new Dictionary<string, string>
        {
            { "PlushToyID", hatchimalName },
            { "Rarity", _character == null ? null : _character.Rarity.ToString() },
            { "Season", _character == null ? null : _character.Season.ToString() }
        };
        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Code_Redeemed, swrveParams);
    }
}
