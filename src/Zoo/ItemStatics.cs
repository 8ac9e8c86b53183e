using System.Linq;
using UnityEngine;

// Currently all used flag enum just starts from 1 and shifts upwards ( 1, 2, 4, 8, 16, ))
// Which also is a binary sequence of numbers using the same enum

namespace Zoo
{
    // ThemeTypes, RarityTypes, SeasonTypes, SizeTypes and PlacementTypes are the global ones in
    // GameEnums.cs, the set every caller uses; only the types below live in this namespace.

    /// <summary>
    /// NA uses bit 1 rather than 0, so it combines and tests like any other member. NONE (0) and ALL
    /// (every member ORed) are the "no filter" values that FilterExtensions reads.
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
        public const PlacementTypes ANY_PLACEMENT = PlacementTypes.ALL;
        public const SizeTypes ANY_SIZE = SizeTypes.ALL;
        public const SeasonTypes ANY_SEASON = SeasonTypes.ALL;
        public const ClothingTypes ANY_CLOTHING = (ClothingTypes)ClothingTypes.NA | ClothingTypes.Shirt | ClothingTypes.Pant | ClothingTypes.Dress | ClothingTypes.Hat | ClothingTypes.Accessory | ClothingTypes.Held;
        public const RarityTypes ANY_RARITY = RarityTypes.ALL;
        public const ThemeTypes ANY_THEME = ThemeTypes.ALL;
        /// <summary>
        /// 255 sets the eight low bits, 1 through 128.
        /// </summary>
        public const ItemTypes ANY_ITEM = (ItemTypes)255;
        public const EnvironmentTypes ANY_ENVIRONMENT = (EnvironmentTypes)EnvironmentTypes.NA | EnvironmentTypes.Outdoor | EnvironmentTypes.Indoor;
    }
}
