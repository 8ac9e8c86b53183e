using UnityEngine;
using UnityEngine.UI;

public class UI_InventoryNotifer : MonoBehaviour
{
    [SerializeField] private ItemTypes itemType;

    public void ForceTabType()
    {
        // Switch to the selected tab first
        UIMaster.InvSelection.SwitchToTabAndPage(itemType, EnvironmentTypes.NA);
    }
}
