/*
 * Shows and hides the loading panel through PanelManager and drives its progress slider. Show
 * silences background music. Hide fills the bar, completes the matching FTUE step, and then turns
 * the panel off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_LoadingScreen : MonoBehaviour
{
	[Header("Hierarchy")]
	[SerializeField] private CanvasGroup mainCanvasGroup = null;

	[SerializeField] private Slider progressBarSlider = null;

	public void Show(float _startingProgress = 0f)
	{
		BGMusicManager.SetMusic(BGMusicManager.Music.None);
		PanelManager.Instance.EnableScreen(PanelID.LoadingScreen);
		SetProgress(_startingProgress);
	}

	/// <summary>
	/// Hide this loading screen instantly.
	/// </summary>
	public void Hide()
	{
		// To finish it off.
		SetProgress(1f);

		GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.WaitForLoadingScreen);
		PanelManager.Instance.DisableScreen(PanelID.LoadingScreen);
	}

	public void SetProgress(float _progress)
	{
		progressBarSlider.value = _progress;
	}

	public bool IsFullyShown()
	{
		// Any alpha above 0.99 counts as fully visible, so values just under 1 still pass.
		return mainCanvasGroup.alpha > 0.99f;
	}
}
