/// <summary>
/// An item's class in the catalogue (its ItemClass names a member). Each type is one bit, so types
/// OR into a filter mask; the eight types fill the low byte, which is why EnumStatics.ANY_ITEM is
/// 255. NONE and ALL are the two "no filter" values that FilterExtensions reads.
/// </summary>
public enum ItemTypes
{
    NONE = 0,
    NA = 1,
    Character = 2,
    Clothing = 4,
    Decor = 8,
    Building = 16,
    Road = 32,
    Wallpaper = 64,
    Floorpaper = 128,
    ALL = 255,
}
