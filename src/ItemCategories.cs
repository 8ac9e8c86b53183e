/// <summary>
/// What a placeable item is, from its PlacementData. The values index the category arrays of
/// AudioDatabase, and each member has a text key named "ItemCategory_" + the member. The Any
/// members are wildcards that goals ask for.
/// </summary>
public enum ItemCategories
{
    None = 0,
    IndoorShelf = 1,
    IndoorBed = 2,
    IndoorStandingPlant = 3,
    IndoorDoor = 4,
    IndoorRug = 5,
    IndoorChair = 6,
    IndoorTable = 7,
    IndoorWindow = 8,
    IndoorClock = 9,
    IndoorStandingLamp = 10,
    OutdoorHouse = 11,
    IndoorHangingPlant = 12,
    IndoorHangingLamp = 13,
    OutdoorTree = 14,
    OutdoorPath = 15,
    IndoorWallpaper = 16,
    IndoorFloorpaper = 17,
    IndoorWallDecor = 18,
    OutdoorPlant = 19,
    IndoorHangingDecor = 20,
    AccessoryDress = 21,
    AccessoryWaistItem = 22,
    AccessoryShirt = 23,
    AccessoryHeldItem = 24,
    AccessoryHat = 25,
    AccessoryFaceItem = 26,
    OutdoorSwing = 27,
    OutdoorSlide = 28,
    OutdoorDecor = 29,
    IndoorFloorDecor = 30,
    AccessoryAny = 31,
    IndoorAny = 32,
    OutdoorAny = 33,
    IndoorDecor = 34,
    IndoorWallLamp = 35,
}
