/*
 * Tracks one placed item's upgrade level and runs its upgrade flow against per-level title data.
 * AttemptUpgrade validates the next level's cost and hands off to UpgradeStarted. UpgradeStarted
 * charges locally and either starts a timed upgrade paid in coins or finishes at once for gems.
 * Update watches the server clock and raises OnUpgradeFinished once, putting the item into the
 * awaiting-tap state; UpgradeComplete then grants XP and raises the level. Level, start time and
 * upgrading flag live in a save record keyed by InstanceID, which Init loads; before that the
 * properties use a fresh empty record.
 */
using System; 
using UnityEngine;
using ShortGuid = CSharpVitamins.ShortGuid;

public class ItemUpgrade : MonoBehaviour
{
    [SerializeField]
    private UpgradeTypes upgradeType;

    private UpgradeLevelData[] upgradeData = null;

    public System.Action<int> OnUpgradeStarted;
    public System.Action<int> OnUpgradeFinished;
    public System.Action<int> OnUpgradeComplete;

    public string InstanceID = string.Empty;

    private UpgraderData data = new UpgraderData();

    public UpgradeTypes UpgradeType => upgradeType;

    public double UpgradeTimeTotal => levelData.upgradeTime;
    /// <summary>
    /// Before the FTUE is completed, elapsed time is held at 0, so the full duration is reported
    /// and the timer never runs out. Example: upgradeTime 60, started at 1,000,000 ms, server now
    /// 1,045,000 ms gives 45 s elapsed and 15 s remaining. The value goes negative once the upgrade
    /// is overdue.
    /// </summary>
    public double UpgradeTimeRemaining => GameMaster.FTUEManager.IsFTUECompleted ? levelData.upgradeTime - UpgradeTimeElapsed : UpgradeTimeTotal;
    public float UpgradeTimeRemainingFraction => (float)UpgradeTimeElapsed / levelData.upgradeTime;
    /// <summary>
    /// The start time and the server clock are in milliseconds; the 0.001 factor turns their
    /// difference into seconds, the unit the divisions by 60 elsewhere in this class treat
    /// upgradeTime as.
    /// </summary>
    public double UpgradeTimeElapsed => GameMaster.FTUEManager.IsFTUECompleted ? (PlayFabManager.ServerNowMiliseconds - LastUpgradeTime) * 0.001 : 0;
    public bool IsFinished { get; private set; }

    public int MaxLevel => UpgradeData.Length;
    public MoneyValueCollection UpgradeCost => levelData.upgradeCost;

    public bool IsMaxLevel => CurrentLevel >= MaxLevel;

    public double LastUpgradeTime { get => data.UpgradeTime; private set => data.UpgradeTime = value; }
    public bool IsUpgrading { get => data.IsUpgrading; private set => data.IsUpgrading = value; }
    public int CurrentLevel { get => data.CurrentLevel; set => data.CurrentLevel = value; }

    private UpgradeData defaultData => TitleDataManager.HatchTitleData.upgradeData[upgradeType];

    /// <summary>
    /// Without construction, level 0 shows as 1 and level 2 as 3. With construction, the stored
    /// level is shown as is, floored at 1.
    /// </summary>
    public int DisplayLevelValue
    {

        get
        {
            int level = defaultData.RequiresConstruction ? 0 : 1; //Level is 0 if requires construction
            return Mathf.Max(1, data.CurrentLevel + level); //Current level is 0, so +1
        }
    }

    public string DisplayLevel
    {
        get
        {
            if (defaultData.RequiresConstruction && data.CurrentLevel == 0) //If requires construction and current level is 0, display Construction text
            {
                return LocManager.instance.Get(LocIDs.House_Level_Construction);
            }
            else
            {
                return DisplayLevelValue.ToString();
            }
        }
    }

    /// <summary>
    /// This is the data for the upgrade in progress or next: at CurrentLevel 1 it reads entry 1. At
    /// or past max it falls back to the last entry, so with 3 entries and CurrentLevel 3 it reads
    /// entry 2 rather than going out of range.
    /// </summary>
    UpgradeLevelData levelData => IsMaxLevel ? UpgradeData[UpgradeData.Length - 1] : UpgradeData[CurrentLevel];

    public UpgradeLevelData[] UpgradeData
    {
        get
        {
            // Fetched on first access and cached for the life of this component.
            if (upgradeData == null) { upgradeData = TitleDataManager.GetUpgradeData(upgradeType).LevelData; }
            return upgradeData;
        }
    }

    public enum UpgradeResults 
    {
        Started,
        AlreadyInProgress,
        NotEnoughMoney,
        AlreadyMax,
        GiggleTreeLevelTooLow,
        InvalidUpgradePurchaseType,
    }

    public enum UpgradeState 
    {
        None,
        Upgrading,
        AwaitingTap,
    }

    [System.Serializable]
    public class UpgraderData
    {
        public int CurrentLevel;
        public double UpgradeTime;
        public bool IsUpgrading;
    }

    public void Init(string _instanceId)
    {
        InstanceID = _instanceId;

        // A null or empty id gets a new ShortGuid in string form, so the item gets its own save
        // record.
        if (string.IsNullOrEmpty(_instanceId))
        {
            InstanceID = ShortGuid.NewGuid();
        }

        data = PlayerDataManager.GetUpgradeSaveData(InstanceID);
    }

    private void Update() 
    {
        // IsFinished is not part of the saved record, so after a reload an expired upgrade fires
        // here again once. The argument is the level being reached.
        if (IsUpgrading && !IsFinished && UpgradeTimeRemaining <= 0)
        {
            OnUpgradeFinished?.Invoke(CurrentLevel + 1);
            IsFinished = true;
        }
    }

    public UpgradeResults AttemptUpgrade(Currency _type)
    {
        if (IsUpgrading) { return UpgradeResults.AlreadyInProgress; }
        if (IsMaxLevel) { return UpgradeResults.AlreadyMax; }

        int? cost = levelData.upgradeCost.GetCost(_type);
        if (cost == null) { return UpgradeResults.InvalidUpgradePurchaseType; } 
        if (cost != null && CurrencyManager.GetItemCount(_type) < (int)cost) { return UpgradeResults.NotEnoughMoney; }    

        UpgradeStarted(_type, (int)cost);

        return UpgradeResults.Started;
    }

    /// <summary>
    /// Logs the start event and takes the cost locally under the PlayFabIgnored reason before any
    /// state changes. Coins start the timer. Gems skip it, raising CurrentLevel at once and firing
    /// OnUpgradeComplete with the new level, without the XP grant in UpgradeComplete.
    /// </summary>
    private void UpgradeStarted(Currency _type, int _cost)
    {
        PlayFabManager.AddEvent(new PlayFabEvent_UpgradeItemStarted(InstanceID, _type, UpgradeType));
        CurrencyManager.AddItem(_type, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, -_cost);

        switch (_type)
        {
            case Currency.Coins:
                LastUpgradeTime = PlayFabManager.ServerNowMiliseconds;
                IsUpgrading = true;
                IsFinished = false;
                OnUpgradeStarted?.Invoke(CurrentLevel + 1);
                break;

            case Currency.Gems:
                LastUpgradeTime = PlayFabManager.ServerNowMiliseconds;
                IsUpgrading = false;
                IsFinished = true;
                CurrentLevel++;
                OnUpgradeComplete?.Invoke(CurrentLevel);
                break;
        }
    }

    public void UpgradeComplete(bool _notifyPlayfab = true)
    {
        if (_notifyPlayfab)
        {
            PlayFabManager.AddEvent(new PlayFabEvent_UpgradeItemComplete(InstanceID, UpgradeType));
        }

        // Reads the entry for the level just finished, so it must run before CurrentLevel++ and
        // needs CurrentLevel below MaxLevel. Seconds round up to whole minutes: 150 s gives 3
        // minutes, which is 30 XP at xpPerUpgradeMinute 10.
        float upgradeTime = Mathf.Ceil((float)UpgradeData[CurrentLevel].upgradeTime / 60f);
        int upgradeXPAmount = (int)(TitleDataManager.HatchTitleData.miscData.xpPerUpgradeMinute * upgradeTime);
        UIMaster.CurrencyFlyoutManager.StartFlyoutFromWorldPos(UI_CurrencyFlyoutManager.FlyoutTypes.XP, transform, upgradeXPAmount, upgradeXPAmount, CurrencyManager.CurrencyModifyReasons.UpgradeComplete);

        IsUpgrading = false;
        IsFinished = false;
        CurrentLevel++;

        if (OnUpgradeComplete != null)
        {
            OnUpgradeComplete(CurrentLevel);
            AudioController.Play("UI_Building");
        }

        UIMaster.PopupManager.ForceClosePanel(Popup.PopupIDs.YesNo);
    }

    public void AttemptSpeedUp(PopupReturnData _popupReturnData = null)
    {
        // The local balance is only a pre-check; the cost is sent with the request, and the
        // spinner stays up until one of the two callbacks hides it.
        if (CurrencyManager.GetItemCount(Currency.Gems) >= GetExpectedGemCost())
        {
            UIMaster.SpinningBlocker.Show();
            GameMaster.PlayFabManager.AttemptUpgradeSpeedUp(InstanceID, upgradeType, GetExpectedGemCost(), OnUpgradeSpeedUpSuccess, OnUpgradeSpeedUpFailed);
        }
        else
        {
            UI_Store.NotEnoughGemPopup();
        }        
    }

    public int GetExpectedGemCost()
    {
        if (!GameMaster.FTUEManager.IsFTUECompleted) // Initial build is free for FTUE
        {
            return 0;
        }

        // Remaining seconds become minutes times the multiplier, truncated and floored at 0. For
        // example, 300 s left with multiplier 2 costs 10 gems, 90 s with multiplier 1 costs 1, and
        // an overdue upgrade costs 0.
        return (int)Math.Max(0, (((UpgradeTimeRemaining / 60) * TitleDataManager.HatchTitleData.miscData.upgradeSpeedUpCostMult)));
    }

    private void OnUpgradeSpeedUpSuccess(AttemptSpeedUpResult _result)
    {
        UIMaster.SpinningBlocker.Hide();
        CurrencyManager.AddItem(Currency.Gems, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, -_result.cost);
        UpgradeComplete(false);
    }

    private void OnUpgradeSpeedUpFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        HatchiErrorUtils.DisplayGenericCategorizedError(_error);
    }

    public void ForceMaxLevel()
    {
        // Handlers get MaxLevel while CurrentLevel still holds the old level. No XP is granted and
        // no event is logged.
        OnUpgradeComplete?.Invoke(MaxLevel);

        CurrentLevel = MaxLevel;
        IsUpgrading = false;
        IsFinished = false;
    }

    public UpgradeState GetUpgradeState()
    {
        // IsFinished is checked first, so a finished upgrade reads as AwaitingTap even though
        // IsUpgrading is still true.
        if (IsFinished)
        {
            return UpgradeState.AwaitingTap;
        }
        else if (IsUpgrading)
        {
            return UpgradeState.Upgrading;
        }

        return UpgradeState.None;
    }
}
