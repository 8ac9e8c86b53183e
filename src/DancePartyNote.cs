/*
 * A clickable note that sends mouse clicks to the current dance-party minigame, unless it is
 * paused. Init must run first, or minigame is null when clicked.
 */
using UnityEngine;

public class DancePartyNote : MonoBehaviour
{
	[SerializeField] private CharacterArt myCharacter;
	private MinigameDanceParty minigame;
	private int noteIndex = -1;
	public CharacterArt CharacterArt { get { return myCharacter; } }

	public void Init (int _index)
	{
		minigame = (MinigameDanceParty)MinigameManager.CurrentMinigameBase;
		noteIndex = _index;
	}

	void OnMouseDown()
	{
		if (minigame.IsPaused)
			return;
        
		ButtonWithCooldown.ForceReset();

		minigame.PlayerPlayNote (noteIndex);
	}
}
