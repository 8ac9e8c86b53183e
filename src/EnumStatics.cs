using System;
using Zoo;

public enum ChestTypes { None, Pink }
public enum CantPlaceReason { None, Full, MaxHouses, NotWorldOwner }
public enum DropResult { Success, Blocked, OffWorld }
/// <summary>
/// Values follow declaration order. Append new settings at the end to keep existing numbers.
/// </summary>
public enum FilterSetting { RoomID, PlacedAll, AmountOwned, ItemID, ItemNameLocId, ItemType, ItemCategory, Environment, Theme, Rarity, ClothingType, Season, Size, PlacementType, BodyType, ItemObjectResource, Stackable, ItemValue, IsPurchasable, LevelRestriction, PurchaseType, IsUnlimited, IsNew, IsSellable, }
/// <summary>
/// Count is 3, the number of currencies declared before it. Add new currencies above it so that
/// stays true.
/// </summary>
public enum Currency : int { Coins, Gems, RealMoney, Count }
public enum GenericSounds { None, HatchimalsHello, }
public enum GenerateCurrencyTypes { SmallDecor, Generic, LargeDecor, House, PolarHouse, ForestHouse, SavannahHouse, GardenHouse, OceanHouse, RainbowHouse, }
public enum FXTypes {
    None,
    SmokePoof_Outdoor,
    SmokePuff_Indoor,
    Building,
    Butterflies,
    Bubbles,
    Diamond_Twinkle,
    DustBurst,
    FallingLeaves,
    Fireflies,
    Sleeping,
    Waterfall,
    Decor_Interactions,         // Base Variant
    Decor_Interactions_Forest,
    Decor_Interactions_Garden,
    Decor_Interactions_Ocean,
    Decor_Interactions_Polar,
    Decor_Interactions_Rainbow,
    Decor_Interactions_Savannah,
    Minigame_Fruit_Splat,
    Minigame_Fruit_Catch_Good,
    Minigame_Fruit_Catch_Bad,
    Flyout_Feedback_Combo,
    Flyout_Feedback_Score
}

public enum ErrorCategory
{
    Unknown,        // Used as default if none are set
    PlayFab,        // Any API calls to playfab
    Gift,           // Any that relates to the gift system
    Sticker,        // Sticker albums or logic or assignments
    Egg,            // Anything to do with incubator eggs
    Purchase,       // Shop related, from selecting items from a page/tab to the checkout and purchase screen
    Sale,            // Placing/deleting items or Placing characters
    Goal,
    Achievement,
    Upgrade,        // Upgrades include any improvement to eggs (hatching rate, gem discount) or house (item count), or friend upkeep
    Code,           // Any problem entering a code, or the rewards not working
    Reward,         // General reward systems (sticker rewards, purchase rewards, watch ads rewards)
    SaveData,       // if  can't load or save data
}
/// <summary>
/// Buff values are distinct powers of two, so several buffs fit in one value with bitwise OR and
/// can be tested with AND. A new buff needs an unused bit.
/// </summary>
public enum EventBuffs
{
    None = 0,

    //Discover Event
    IncreaseCoinGen = 1,
    IncreaseXPReward = 2,
    IncreaseVisitorChance = 4,

    // Merch Madness Event
    DiscountItems = 8,

    // Codes
    IncreaseCodeRewards = 32,
}
/// <summary>
/// Values follow declaration order, with seasons mixed in, so Season2 is 9. Inserting an entry
/// shifts every later value and changes the meaning of any number saved under the old order.
/// </summary>
public enum EventTypes
{
    // Seasons
    Season1,

    // Non Seasonal
    FriendshipFestival,
    SummerSplash,
    JokeDay,
    IceCreamDay,
    FireworksFestival,
    DiscoveryDay,
    PirateDay,
    FallFestival,

    // Seasons
    Season2,

    // Non Seasonal
    HatchimalsDay,
    Haloween,
    GlitterGala,
    Thanksgiving,

    // Seasons
    Season3,

    // Non Seasonal
    HatchiHolidays,

    // Seasons
    Season4,

    // Non Seasonal
    HatchyNewYear,
    HugDay,

    // Seasons
    Season5,

    // Non Seasonal
    LunarFestival,
    LoveDay,
    SpringFestival,
    LuckyDay,
    HatchticalJokeDay,
    HatchyEggHunt,
    FlowerFestival,
    RainbowDay
}

public enum ComparisonOperators
{
    LessThan,
    GreaterThan,
    Equals,
    LessThanEqual,
    GreaterThanEqual,
    NotEqual,
    /// <summary>
    /// ContainsFlag fits the power-of-two enums, where one value can hold several members.
    /// </summary>
    ContainsFlag,
}
