/*
 * Accumulates currency for one generator instance and pays it out on Collect. The amount is capped
 * by the MaxHoldAmount of the level read from the sibling ItemUpgrade. Init restores the saved
 * amount and credits the time since the last collect. Update adds passive income once the FTUE is
 * done, and interactions can add a random bonus. The held total is split between a restored
 * counter and a this-session counter, and Collect clears both.
 */
using CSharpVitamins;
using UnityEngine;

public class MoneyGenerator : MonoBehaviour
{
    [SerializeField]
    private GenerateCurrencyTypes _type;

    private System.DateTime lastCollectTime;
    private System.DateTime lastGenerateTime;

    private MoneyGeneratorData data;
    private CurrencyGenData genData;
    private int generatedThisSession = 0;
    private int generatedLastSession = 0;
    private bool active = false;
    private ItemUpgrade upgradeInfo;

    public System.Action<int> OnCollectedCurrency;

    // Properties
    public GenerateCurrencyTypes GenerateType => _type;
    public string InstanceID { get; private set; }

    /// <summary>
    /// The cap applies at read time: 80 restored plus 30 this session with MaxHold 100 reads as
    /// 100.
    /// </summary>
    public int ValueGenerated => Mathf.Min(generatedThisSession + generatedLastSession, MaxHold);
    public int MaxHold => levelData.MaxHoldAmount;
    public int MaxHoldNext => levelDataNext.MaxHoldAmount;

    public bool MaxedCurrency => ValueGenerated >= levelData.MaxHoldAmount;
    public bool ShouldShowCollect => GameMaster.FTUEManager.IsFTUECompleted && !(ValueGenerated < levelData.MaxHoldAmount);

    /// <summary>
    /// Reads ItemUpgrade's live level, so ItemUpgrade.Init must run before Init here; otherwise the
    /// offline credit uses level 0 from a fresh record.
    /// </summary>
    public int GenerateLevel => upgradeInfo ? upgradeInfo.CurrentLevel : 0;

    private CurrencyGenLevelData levelData => genData.LevelData[GenerateLevel];
    /// <summary>
    /// Clamped to the last entry, so at max level the next-level cap equals the current one.
    /// </summary>
    private CurrencyGenLevelData levelDataNext => genData.LevelData[Mathf.Min(GenerateLevel + 1, genData.LevelData.Length - 1)];

    [System.Serializable]
    public class MoneyGeneratorData
    {
        public double LastCollectTime;
        public int ValueGenerated;
        public bool Active;
    }

    [Header("3D Settings")]
    [SerializeField]
    private int numberOfCoins3D = 1;

    private void Awake()
    {
        genData = TitleDataManager.GetCurrencyGenData(_type);
        upgradeInfo = GetComponent<ItemUpgrade>();
    }

    public virtual void Init(string _instanceId)
    {
        InstanceID = _instanceId;
        if (string.IsNullOrEmpty(InstanceID))
        {
            InstanceID = ShortGuid.NewGuid();
        }

        data = PlayerDataManager.GetMoneyGeneratorSaveData(InstanceID);

        if (data != null)
        {
            lastCollectTime = PlayFabManager.EpochTime.AddMilliseconds(data.LastCollectTime);
            generatedLastSession = data.ValueGenerated;
            active = data.Active;
            lastGenerateTime = PlayFabManager.ServerNowTime;
            if (active)
            {
                // The time since the last collect times the rate, truncated: 90 minutes at
                // GenerateValue 2 gives 180, which ValueGenerated then caps. lastGenerateTime was
                // set to now just above, so Update does not count this time again.
                generatedThisSession = (int)((float)(PlayFabManager.ServerNowTime - lastCollectTime).TotalMinutes * levelData.GenerateValue);
            }
        }

        upgradeInfo = GetComponent<ItemUpgrade>();
        RoamingInteractionObject roamingInteractable = GetComponent<RoamingInteractionObject>();
        // Each Init call adds one more subscription.
        if (roamingInteractable && genData.IsInteractable)
        {
            roamingInteractable.OnInteractedWith += GenerateFromInteract;
        }
    }

    void Update()
    {
        if (!GameMaster.FTUEManager.IsFTUECompleted) 
        { 
            return;
        }

        GeneratePassiveCurrency();       
    }

    #region Generating currency

    private void GeneratePassiveCurrency()
    {
        if (!genData.GeneratesPassively || !active)
        {
            return;
        }

        // The timestamp moves only once at least one whole unit has accrued, so slow rates build
        // up across frames; any fraction past that unit is dropped. At GenerateValue 2 per minute,
        // 1 unit is added after 30 s.
        double timeElapsedMinutes = (PlayFabManager.ServerNowTime - lastGenerateTime).TotalMinutes;
        int resourceToAdd = (int)(levelData.GenerateValue * timeElapsedMinutes);

        if (resourceToAdd > 0)
        {
            lastGenerateTime = PlayFabManager.ServerNowTime;
            // When the store is already full the timestamp still advances, so time spent full is
            // not banked.
            if (ValueGenerated < levelData.MaxHoldAmount)
            {
                generatedThisSession += resourceToAdd;
                generatedThisSession = Mathf.Clamp(generatedThisSession, 0, levelData.MaxHoldAmount);

                // The maxed sound plays only when a step of exactly 1 unit is the one that fills
                // the store.
                if (resourceToAdd == 1 && ValueGenerated >= levelData.MaxHoldAmount)
                {
                    AudioController.Play("UI_CoinCollectMaxed_01");
                }
            }
        }
    }

    private void GenerateFromInteract(bool _fromAFK)
    {
        if (!genData.IsInteractable)
        {
            return;
        }

        // The integer Random.Range excludes its upper bound, so a chance value of 4 hits 0 one
        // time in 4.
        int generateChance = UnityEngine.Random.Range(0, genData.GenerateFromInteractChance);
        if (generateChance == 0)
        {
            // The bonus is clamped to one level's cap, not to the room left; ValueGenerated
            // applies the overall cap.
            generatedThisSession += Mathf.Clamp(levelData.GenPerInteract, 0, levelData.MaxHoldAmount);

            if (!_fromAFK)
            {
                Collect();
            }
        }
    }

    public void Collect(Transform _flyoutFromWorldPos = null)
    {
        int xpToAdd = (int)((ValueGenerated) * DataLoader.GlobalSettings.XPPerCoinCollect);
        if (xpToAdd > 0)
        {
            if (_flyoutFromWorldPos != null)
            {
                UIMaster.CurrencyFlyoutManager.StartFlyoutFromWorldPos(UI_CurrencyFlyoutManager.FlyoutTypes.XP, _flyoutFromWorldPos, xpToAdd, xpToAdd, CurrencyManager.CurrencyModifyReasons.BuildingFlyout);
            }
            else
            {
                GameMaster.PlayerProfileManager.AddXP(xpToAdd, CurrencyManager.CurrencyModifyReasons.BuildingFlyout);
            }
        }

        if (ValueGenerated > 0)
        {
            PlayFabManager.AddEvent(new PlayFabEvent_CollectMoneyGenerator(InstanceID, GenerateType));
            GoalSystem.ProgressGoals(Goal.GoalTypes.BuildingCollect, ValueGenerated);

            // A full store after the FTUE pays out as 3D coins; otherwise a 2D flyout starts from
            // the given world position or from the item popup's coin anchor.
            if (ShouldShowCollect)
            {
                // The per-flyout value uses integer division, so 105 over 4 coins gives 26 each;
                // numberOfCoins3D must be at least 1.
                GameMaster.Flyout3DManager.SpawnFlyouts(numberOfCoins3D, 0, transform.position, UIMaster.CurrencyBar.CoinFlyoutTarget, Currency.Coins, ValueGenerated/numberOfCoins3D, CurrencyManager.CurrencyModifyReasons.BuildingFlyout);
                generatedThisSession = 0;
                generatedLastSession = 0;
            }
            else
            {
                if (_flyoutFromWorldPos != null)
                {
                    UIMaster.CurrencyFlyoutManager.StartFlyoutFromWorldPos(UI_CurrencyFlyoutManager.FlyoutTypes.Coins, _flyoutFromWorldPos, ValueGenerated, ValueGenerated, CurrencyManager.CurrencyModifyReasons.BuildingFlyout, 0.05f);
                }
                else
                {
                    UIMaster.CurrencyFlyoutManager.StartFlyoutFromUIPos(UI_CurrencyFlyoutManager.FlyoutTypes.Coins, UIMaster.ItemPopupMenu.GetCoinCollectTransform.position, ValueGenerated, ValueGenerated, CurrencyManager.CurrencyModifyReasons.BuildingFlyout, 0.05f);
                }

                generatedThisSession = 0;
                generatedLastSession = 0;
            }
        }
            

        // Runs after both counters are cleared, so handlers receive the emptied total.
        OnCollectedCurrency?.Invoke(ValueGenerated);
    }

    public void SetMoneyGenActive(bool _active, bool _saveToPlayFab = false)
    {
        if (!_active)
        {
            // Deactivating folds the capped total into the session counter so the held amount
            // survives. Both timestamps then restart, so accrual counts only from this call.
            generatedThisSession = ValueGenerated;
            generatedLastSession = 0;
        }

        lastCollectTime = PlayFabManager.ServerNowTime;
        lastGenerateTime = PlayFabManager.ServerNowTime;
        active = _active;
    }

    #endregion
}
