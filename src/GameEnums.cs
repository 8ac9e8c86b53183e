/// <summary>
/// Values are explicit, so reordering the members would change the numbers behind every stored or
/// compared value.
/// </summary>
public enum LocLanguages
{
    English = 0,
    French = 1,
    Italian = 2,
    German = 3,
    Spanish = 4,
    Chinese_Simplified = 5,
    Chinese_Traditional = 6,
    Japanese = 7,
    Korean = 8,
    Brazilian_Portuguese = 9,
    Russian = 10,
    Thai = 11,
    Arabic = 12,
}

public enum MinigameSoundsUI
{
    None = 0,
    LifeLost = 1,
    Perfect = 2,
    RoundUp = 3,
    GoodTry = 4,
    EmoteHappy = 5,
    EmoteSad = 6,
}

public enum MinigameStates
{
    Inactive = 0,
    LoadingScene = 1,
    PreBegin = 2,
    InPlay = 3,
    EOR = 4,
}

public enum MinigameTypes
{
    /// <summary>
    /// None is -1, so default(MinigameTypes) is HatchingEgg, not None. COUNT equals the four real
    /// types, so 0 to COUNT - 1 covers each one.
    /// </summary>
    None = -1,
    HatchingEgg = 0,
    DanceParty = 1,
    EggSitting = 2,
    FruitCatching = 3,
    COUNT = 4,
}

public enum NPCs
{
    HatchiMayor = 0,
    Paroo = 1,
    Puppit = 2,
}

public enum PanelID
{
    /// <summary>
    /// None is -1, so a default-initialised PanelID is Popups (0), not None.
    /// </summary>
    None = -1,
    Popups = 0,
    HUD = 1,
    MainMenu = 2,
    Settings = 3,
    LandscapeInterface = 4,
    Screenshot = 5,
    SplashScreen = 6,
    FTUE = 7,
    PopupDialog = 8,
    MinigameFruitCatching = 9,
    Debug = 10,
    GoalCompletedPopup = 11,
    LoadingScreen = 12,
    CodeScanning = 13,
    InventorySelection = 14,
    Store = 15,
    Goals = 16,
    Customise = 17,
    Collections = 18,
    CoreLoopOverlay = 19,
    Currency = 20,
    Profile = 21,
    PlayerLevel = 22,
    MinigameBase = 23,
    MinigameDanceParty = 24,
    Rewards = 25,
    Paused = 26,
    /// <summary>
    /// Placeholder members keep their slots so the entries after them keep their numeric values.
    /// </summary>
    __UNUSED_27 = 27,
    SpinningBlocker = 28,
    MiniGameSelect = 29,
    MinigameHatching = 30,
    MinigameEggSitting = 31,
    AchievementUnlocked = 32,
    DailyRewards = 33,
    Achievements = 34,
    FPP = 35,
    GiggleTree = 36,
    BuildingMenuPopup = 37,
    PlayerLevelUp = 38,
    LevelUpTab = 39,
    __UNUSED_41 = 40,
    HatchimalMenuPopup = 41,
    VIPMoment = 42,
    SpecialEvent = 43,
    BecomeVIP = 44,
    ParentalGate = 45,
    FriendCode = 46,
}

public enum PaperingTypes
{
    Wall = 0,
    Floor = 1,
}

public enum PlacementModification
{
    Placed = 0,
    Removed = 1,
    Moved = 2,
    CustomSave = 3,
}

/// <summary>
/// Each value is a single bit, so types can be OR-ed into a mask, e.g. Wall | Floor = 6. NONE (0)
/// and ALL (every bit) are the two "no filter" values that FilterExtensions reads.
/// </summary>
public enum PlacementTypes
{
    NONE = 0,
    NA = 1,
    Wall = 2,
    Floor = 4,
    Ceiling = 8,
    /// <summary>
    /// Every member above ORed together; FilterExtensions reads ALL and NONE as "no filter".
    /// </summary>
    ALL = 15,
}

public enum PlayFabEventTypes
{
    None = 0,
    PlaceItem = 1,
    MoveItem = 2,
    RemoveItem = 3,
    ModifyCurrency = 4,
    UpgradeBuildingStarted = 5,
    UpgradeBuildingComplete = 6,
    CollectBuildingCurrency = 7,
    CustomSave = 8,
    HatchimalPlacedInHouse = 9,
    ModifyXP = 10,
    PlotUnlocked = 11,
    ProgressAchievement = 12,
    AccessoryPlacedOrRemoved = 13,
    ProgressFTUE = 14,
    ProgressGoal = 15,
}

public enum PostConsumeEvent
{
    None = 0,
    EggHatch = 1,
}

public enum ProgressTypes
{
    Int = 0,
    Float = 1,
    Bool = 2,
}

public enum RarityColorTypes
{
    Common = 0,
    Rare = 1,
    Epic = 2,
}

/// <summary>
/// Single-bit values, like PlacementTypes. Count is the next free bit (16), not the number of
/// members.
/// </summary>
public enum RarityTypes
{
    NONE = 0,
    Common = 1,
    Rare = 2,
    UltraRare = 4,
    FTUE = 8,
    Count = 16,
    /// <summary>
    /// Every member from Common to FTUE ORed together; Count is left out.
    /// </summary>
    ALL = 15,
}

public enum RewardAnimTypes
{
    None = 0,
    Flyouts = 1,
    RewardScreen = 2,
    DisplayedOnly = 3,
}

public enum RewardIcons
{
    None = 0,
    CoinsTiny = 1,
    CoinsSmall = 2,
    CoinsMedium = 3,
    CoinsLarge = 4,
    CoinsExtraLarge = 5,
    CoinsGigantic = 6,
    GemsTiny = 7,
    GemsSmall = 8,
    GemsMedium = 9,
    GemsLarge = 10,
    GemsExtraLarge = 11,
    GemsGigantic = 12,
    XPTiny = 13,
    XPSmall = 14,
    XPMedium = 15,
    XPLarge = 16,
    XPExtraLarge = 17,
    XPGigantic = 18,
    CoinsGems = 19,
    CoinsXP = 20,
    GemsXP = 21,
    Chest = 22,
    Egg = 23,
    StoneTrophy = 24,
}

public enum RewardReason
{
    None = 0,
    MinigameLevelUp = 1,
    PlayerLevelUp = 2,
    Hatching = 3,
    MinigameEOR = 4,
    ClaimChapter = 5,
    ClaimAchievement = 6,
    PlayerGift = 7,
    DailyLogin = 8,
    DisplayedOnly = 9,
    ConsumeItem = 10,
}

public enum RewardType
{
    Coins = 0,
    Gems = 1,
    XP = 2,
}

public enum RoamingStates
{
    Waiting = 0,
    Walking = 1,
    Rotating = 2,
    Interact = 3,
}

public enum ScreenCoverIDs
{
    Main = 0,
    Top = 1,
}

/// <summary>
/// Single bits, with NONE and ALL, as in PlacementTypes.
/// </summary>
public enum SeasonTypes
{
    NONE = 0,
    NA = 1,
    Season1 = 2,
    Season2 = 4,
    Season3 = 8,
    Season4 = 16,
    /// <summary>
    /// Every member above ORed together; FilterExtensions reads ALL and NONE as "no filter".
    /// </summary>
    ALL = 31,
}

/// <summary>
/// Single bits, with NONE and ALL, as in PlacementTypes.
/// </summary>
public enum SizeTypes
{
    NONE = 0,
    NA = 1,
    Small = 2,
    Medium = 4,
    Large = 8,
    /// <summary>
    /// Every member above ORed together; FilterExtensions reads ALL and NONE as "no filter".
    /// </summary>
    ALL = 15,
}

public enum SpecialEventTypes
{
    None = 0,
}

public enum StickerTypes
{
    None = 0,
    EmojiHearts = 1,
    EmojiWow = 2,
    EmojiSmile = 3,
    EmojiTongue = 4,
    /// <summary>
    /// Count is 5 and includes None, so the emoji stickers run from 1 to Count - 1.
    /// </summary>
    Count = 5,
}

public enum ThemeTypes
{
    NONE = 0,
    NA = 1,
    Forest = 2,
    Ocean = 4,
    Garden = 8,
    Rainbow = 16,
    Savannah = 32,
    Snow = 64,
    /// <summary>
    /// Count is the bit after Snow (128), not a tally. A mask of every theme from NA to Snow is
    /// 127.
    /// </summary>
    Count = 128,
    /// <summary>
    /// Every theme from NA to Snow ORed together; Count is left out.
    /// </summary>
    ALL = 127,
}

public enum UIBackgroundIDs
{
    MainMenu = 0,
    Characters = 1,
}

public enum UNNotificationCategoryOptions
{
    UNNotificationCategoryOptionNone = 0,
    UNNotificationCategoryOptionCustomDismissAction = 1,
    UNNotificationCategoryOptionAllowInCarPlay = 2,
}

public enum UNUserNotificationAction
{
    UNNotificationActionOptionAuthenticationRequired = 0,
    UNNotificationActionOptionDestructive = 1,
    UNNotificationActionOptionForeground = 2,
}

public enum UpgradeTypes
{
    SmallDecor = 0,
    Generic = 1,
    LargeDecor = 2,
    House = 3,
    PolarHouse = 4,
    ForestHouse = 5,
    SavannahHouse = 6,
    GardenHouse = 7,
    OceanHouse = 8,
    RainbowHouse = 9,
    GiggleTree = 10,
    Plot01 = 11,
    Plot02 = 12,
    Plot03 = 13,
    Plot04 = 14,
    Plot05 = 15,
    Plot06 = 16,
    Plot07 = 17,
    Plot08 = 18,
    Plot09 = 19,
    Plot10 = 20,
    Plot11 = 21,
    Plot12 = 22,
}

public enum VIPStatus
{
    None = 0,
    Claimed = 1,
}

public enum VisitorBehaviourBuffs
{
    None = 0,
    WearSunnies = 1,
}
