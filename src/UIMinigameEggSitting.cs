/*
 * Overrides Begin and EOR only to call the base minigame UI, adding no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMinigameEggSitting : UIMinigame {
	public override void Begin()
	{
		base.Begin();
	}

	public override void EOR(MinigameEORData _eorData)
	{
		base.EOR(_eorData);
	}
}
