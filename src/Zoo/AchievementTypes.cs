/*
 * Names each achievement kind, from None at zero up to Count at the end.
 */
using UnityEngine;

namespace Zoo
{
    public enum AchievementTypes
    {
        None,
        InteriorDecorator,
        CharmingDesigner,
        Fancy,
        Glamscaper,
        PartyPals,
        DanceChamp,
        CoinCollector,
        HighLevelHatchi,
        HatchiFashionista,
        HatchiHomeImprovement,
        HatchiPals,
        Gifted,
        Explorer,
        ForeverFriends,
        /// <summary>
        /// Count equals 15 and includes None, so it is one more than the 14 real kinds.
        /// </summary>
        Count // used for length
    }
}
