using UnityEngine;

/// <summary>
/// A button's way to change screen: Switch goes from the screen chosen in the inspector to the
/// other one, remembering the way back.
/// </summary>
public class PanelNotifier : MonoBehaviour
{
    [SerializeField] private PanelID fromScreen = PanelID.None;
    [SerializeField] private PanelID toScreen = PanelID.None;

    public void Switch()
    {
        PanelManager.Instance.SwitchToScreen(fromScreen, toScreen);
    }
}
