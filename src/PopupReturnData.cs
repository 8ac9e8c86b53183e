/// <summary>
/// What a popup hands to its confirm or cancel callback. Popups with choices to report subclass
/// it (see PopupSellItem.ReturnData and PopupHouseLevelUp.ReturnData).
/// </summary>
public class PopupReturnData
{
}
