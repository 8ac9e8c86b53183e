/*
 * On each enable, writes the stored high score for the configured minigame into the Text on this
 * object, or logs an error when no score is stored for it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UIMinigameScoreUpdater : MonoBehaviour
{
	[SerializeField]
	private MinigameTypes minigame;

	private Text myText;

	private void OnEnable()
	{
		if (!myText)
		{
			myText = GetComponent<Text>();
		}
		int value;
		if (PlayerDataManager.HatchPlayerData.playerPrefs.highscores.TryGetValue(minigame, out value))
		{
			myText.text = value.ToString();
		}
		else
		{
			Debug.LogError("The minigame " + minigame + " does not support a highscore, please add support for this minigame or resolve this component");
		}
	}
}
