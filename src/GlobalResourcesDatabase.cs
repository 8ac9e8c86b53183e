using System;
using UnityEngine;
using Zoo;

/// <summary>
/// Art and tuning shared across the game, loaded by DataLoader from Databases/GlobalResources.
/// Lookups by a plain enum index their array by the enum's value; lookups by a flag enum
/// (RarityTypes, ThemeTypes, ClothingTypes) by the bit's position, as AudioDatabase does. An index
/// outside an array gives null (a default Color for tints).
/// </summary>
[CreateAssetMenu(fileName = "GlobalResources", menuName = "VelteNor/GlobalResources", order = 1)]
public class GlobalResourcesDatabase : ScriptableObject, IDatabase
{
    [Serializable]
    public class PlotAnimData
    {
        /// <summary>
        /// Seconds for the whole unlock; each prop shrinks over shrinkDuration of it.
        /// </summary>
        public float totalAnimDuration = 2f;
        public float shrinkDuration = 0.5f;
        /// <summary>
        /// Must reach 1, or the unlock never completes.
        /// </summary>
        public AnimationCurve offProgressOverTime = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public AnimationCurve offScaleOverTime = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        public ShakeData unlockShake;
    }

    [Serializable]
    public class ChestData
    {
        public GameObject openAnim;
    }

    [Serializable]
    public class NutritionData
    {
        public GameObject auraFX;
    }

    [Header("Currencies")]
    public Sprite CoinSprite;
    public Sprite GemSprite;
    public Sprite XPSprite;

    [Header("Goals")]
    public Sprite goalPopupSprite;
    public Sprite goalSprite_UnlockPlots;
    public Sprite goalSprite_GiggleTree;
    public Sprite goalSprite_PlayerLevel;
    public Sprite goalSprite_BuildingCollect;
    public Sprite goalSprite_Tap;
    public Sprite goalSprite_Coin;
    public Sprite goalSprite_Gems;
    public Sprite goalSprite_Upgrade;
    public Sprite goalSprite_General;
    public Sprite goalSprite_StoreCoins;
    public Sprite goalSprite_StoreGems;
    public Sprite goalSprite_Building;
    public Sprite goalSprite_Characters;
    public Sprite goalSprite_Equip;
    public Sprite goalSprite_AddFriend;
    public Sprite goalSprite_Sticker;
    public Sprite goalSprite_Gift;
    public Sprite goalSprite_Assign;
    public Sprite goalSprite_Game_HatchFactor;
    public Sprite goalSprite_Game_HatchFactor_Round;
    public Sprite goalSprite_Game_HatchFactor_Score;
    public Sprite goalSprite_Game_FriendshipFarm;
    public Sprite goalSprite_Game_FriendshipFarm_Score;
    public Sprite goalSprite_Game_FriendshipFarm_Fruit;

    [Header("Lookups")]
    public Sprite[] achievementMedalSprites;
    public ChestData[] chestData;
    public Sprite[] defaultSocketIcons;
    public Sprite[] npcSprites;
    public NutritionData[] nutritionData;
    public Sprite[] raritySprites;
    public Color[] rarityTints;
    public Sprite[] rewardSprites;
    public Sprite[] stickerSprites;
    public Sprite[] themeIcons;
    public Sprite[] themeWallpapers;

    [Header("Prefabs")]
    public GameObject buildingConstructingArtPrefab;
    public GameObject buildingConstructionPFX;
    public GameObject buildingUpgradingPFX;
    public GameObject glitterBombPFX;
    public GameObject NewItemCountPrefab;
    public GameObject NewItemNotif;

    [Header("Feel")]
    public ShakeData PlaceItemShake;
    public ShakeData PickupItemShake;
    /// <summary>
    /// The scale of a tapped item over seconds: a short pop back to 1.
    /// </summary>
    public AnimationCurve tapSelectedCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.1f, 1.15f), new Keyframe(0.25f, 1f));
    public PlotAnimData plotAnimData = new PlotAnimData();

    public void Init()
    {
    }

    public void Deinit()
    {
    }

    public Sprite GetAchievementMedalSprite(int _stars) { return Pick(achievementMedalSprites, _stars); }
    public ChestData GetChestData(ChestTypes _chest) { return Pick(chestData, (int)_chest); }
    public Sprite GetDefaultSocketIcon(ClothingTypes _clothing) { return Pick(defaultSocketIcons, BitIndex((int)_clothing)); }
    public Sprite GetNPCSprite(NPCs _npc) { return Pick(npcSprites, (int)_npc); }
    public NutritionData GetNutritionData(MinigameFruit.NutritionTypes _nutrition) { return Pick(nutritionData, (int)_nutrition); }
    public Sprite GetRaritySprite(RarityTypes _rarity) { return Pick(raritySprites, BitIndex((int)_rarity)); }
    public Color GetRarityTint(RarityTypes _rarity) { return Pick(rarityTints, BitIndex((int)_rarity)); }
    public Sprite GetRewardSprite(RewardIcons _icon) { return Pick(rewardSprites, (int)_icon); }
    public Sprite GetStickerSprite(StickerTypes _sticker) { return Pick(stickerSprites, (int)_sticker); }
    public Sprite GetThemeIcon(ThemeTypes _theme) { return Pick(themeIcons, BitIndex((int)_theme)); }
    public Sprite GetThemeWallpaper(ThemeTypes _theme) { return Pick(themeWallpapers, BitIndex((int)_theme)); }

    /// <summary>
    /// The position of a single-bit flag (of its highest bit): 1 gives 0, 8 gives 3. Zero gives -1.
    /// </summary>
    private static int BitIndex(int _flag)
    {
        int index = -1;
        for (; _flag > 0; _flag >>= 1)
        {
            index++;
        }
        return index;
    }

    private static T Pick<T>(T[] _array, int _index)
    {
        return _array != null && _index >= 0 && _index < _array.Length ? _array[_index] : default(T);
    }
}
