/*
 * Variant whose Begin loads livesPerGame into its own lives field and whose LifeLost decrements
 * it, updates HUD and audio, and calls EOR at zero; its UpdateMinigame override does nothing.
 */
using UnityEngine;

public class MinigameBaseLives : MinigameBase
{
	[SerializeField, Header("Lives")]
	protected int livesPerGame = 3;

	[Header("Lives Audio"), SerializeField]
	protected string lostLifeSoundOverride = string.Empty;

	[SerializeField, Header("Start Timer Count Down")]
	protected int startTimeCountDown = 4;

	protected int lives;

	public override void Begin()
	{
		this.lives = this.livesPerGame;
		base.Begin();
	}

	public override void UpdateMinigame(float _dTime)
	{
	}

	public virtual void LifeLost()
	{
		this.lives--;
		this.UIObject.PlayMinigameAudio(MinigameSoundsUI.LifeLost);
		UIMaster.MinigameCommon.UpdateLives(this.lives);
		// EOR runs before the override sound plays.
		if (this.lives <= 0)
		{
			this.EOR();
		}
		if (!string.IsNullOrEmpty(this.lostLifeSoundOverride))
		{
			AudioController.Play(this.lostLifeSoundOverride);
		}
	}

	public virtual void UpdateLives()
	{
	}
}
