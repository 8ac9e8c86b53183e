/*
 * Shows one core loop panel by setting its image sprite and its label's localisation id from a
 * PanelInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CoreLoopPanel : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.Image image = null;
	[SerializeField] private UILocLabelBase label = null;

	// ----------------------------------------------

	public void Populate(CoreLoopDatabase.PanelInfo _panelInfo)
	{
		image.sprite = _panelInfo.sprite;
		label.SetNewLocID(_panelInfo.locID, true);
	}
}
