using System.Linq;
using UnityEngine;

// Currently all used flag enum just starts from 1 and shifts upwards ( 1, 2, 4, 8, 16, ))
// Which also is a binary sequence of numbers using the same enum

namespace Zoo
{
    /// <summary>
    /// NA uses bit 1 rather than 0, so it combines and tests like any other member. A zero value
    /// matches no named member.
    /// </summary>
    public enum SizeTypes { NA = 1, Small = 2, Medium = 4, Large = 8 }
    public enum RarityTypes { NA = 1, Common = 2, Rare = 4 }
    public enum SeasonTypes { NA = 1, Spring = 2, Summer = 4, Autumn = 8, Winter = 16, } // Types Supported Currently
    public enum PlacementTypes { NA = 1, Floor = 2, Wall = 4 }
    public enum ThemeTypes { NA = 1, Forest = 2, Savannah = 4, Garden = 8, Ocean = 16, Rainbow = 32 }
    /// <summary>
    /// The game's code uses the global ThemeTypes, RarityTypes, SeasonTypes, SizeTypes and
    /// PlacementTypes of GameEnums.cs; the types from here on are the only ones of their names.
    /// NONE (0) and ALL (every member ORed) are the "no filter" values that FilterExtensions reads.
    /// </summary>
    public enum EnvironmentTypes { NONE = 0, NA = 1, Outdoor = 2, Indoor = 4, ALL = 7 }
    /// <summary>
    /// Count is 128, the next bit after Held, not the number of members. ANY_CLOTHING and ALL leave
    /// it out, giving 127.
    /// </summary>
    public enum ClothingTypes { NONE = 0, NA = 1, Hat = 2, Accessory = 4, Dress = 8, Shirt = 16, Pant = 32, Held = 64, Count = 128, ALL = 127 }
    public enum BodyTypes { NONE = 0, NA = 1, Quad = 2, Biped = 4, Biped_A = 8, Biped_A_Special = 16, Aquatic = 32, ALL = 63 }

    public static class EnumStatics
    {
        /// <summary>
        /// Every member ORed together: 1+2+4+8+16+32 = 63. A new body type must also be added here
        /// to be matched.
        /// </summary>
        public const BodyTypes ANY_BODY = (BodyTypes)BodyTypes.NA | BodyTypes.Quad | BodyTypes.Biped | BodyTypes.Biped_A | BodyTypes.Biped_A_Special | BodyTypes.Aquatic;
        public const PlacementTypes ANY_PLACEMENT = (PlacementTypes)PlacementTypes.NA | PlacementTypes.Floor | PlacementTypes.Wall;
        public const SizeTypes ANY_SIZE = (SizeTypes)SizeTypes.NA | SizeTypes.Small | SizeTypes.Medium | SizeTypes.Large;
        public const SeasonTypes ANY_SEASON = (SeasonTypes)SeasonTypes.NA | SeasonTypes.Spring | SeasonTypes.Summer | SeasonTypes.Autumn | SeasonTypes.Winter;
        public const ClothingTypes ANY_CLOTHING = (ClothingTypes)ClothingTypes.NA | ClothingTypes.Shirt | ClothingTypes.Pant | ClothingTypes.Dress | ClothingTypes.Hat | ClothingTypes.Accessory | ClothingTypes.Held;
        public const RarityTypes ANY_RARITY = (RarityTypes)RarityTypes.NA | RarityTypes.Common | RarityTypes.Rare;
        public const ThemeTypes ANY_THEME = (ThemeTypes)ThemeTypes.NA | ThemeTypes.Forest | ThemeTypes.Garden | ThemeTypes.Ocean | ThemeTypes.Savannah | ThemeTypes.Rainbow;
        /// <summary>
        /// 255 sets the eight low bits, 1 through 128.
        /// </summary>
        public const ItemTypes ANY_ITEM = (ItemTypes)255;
        public const EnvironmentTypes ANY_ENVIRONMENT = (EnvironmentTypes)EnvironmentTypes.NA | EnvironmentTypes.Outdoor | EnvironmentTypes.Indoor;
    }
}
