/*
 * Shows the UI for a round-based minigame: a round label set at PreRound, good or bad feedback
 * animations with matching sounds, and combo flyouts spawned at a locator. The game logic calls
 * ChangeGameState per phase to cue audio, ToggleFeedback and FeedbackOff to show and clear
 * feedback, and SpawnCombo with the current count.
 */
using UnityEngine;

public class UIMinigameFruitCatching : UIMinigame
{
	[Header("Feedback Display")]

	[SerializeField]
	private GameObject feedbackGood;

	[SerializeField]
	private GameObject feedbackBad;

	[SerializeField]
	private Animator feedbackGoodAnim;

	[SerializeField]
	private Animator feedbackBadAnim;

	// Filled when a minigame begins
	public Sprite comboIcon;

	[Header("Round Text")]
	[SerializeField]
	private UILocLabelBase txtRound;

	[Header("Combo Locator")]
	[SerializeField]
	private RectTransform locatorCombo;

	public Vector3 pointsFlyoutOffset = new Vector3(0, -1f, 0);

	protected override void OnEnable()
	{
		base.OnEnable();
		BGMusicManager.SetMusic(BGMusicManager.Music.MinigameSelect);
	}

	public override void Begin()
	{
		base.Begin();
	}

	public override void EOR(MinigameEORData _eorData)
	{
		base.EOR(_eorData);
		AudioController.Play("UI_LevelUp_Player");
	}

	public void ChangeGameState(MinigameBase.MinigameState _state, int _currentRound = -1)
	{
		switch (_state)
		{
			case MinigameBase.MinigameState.PreRound:
				// _currentRound is zero-based, so round 0 shows as 1; here the label is set at
				// PreRound, not RoundIntro.
				this.txtRound.SetSubstituteStrings(new string[]
				{
				(_currentRound + 1).ToString()
				}, true);

				PlayMinigameAudio(MinigameSoundsUI.RoundUp);
				break;
			case MinigameBase.MinigameState.InProgress:
				PlayMinigameAudio(MinigameSoundsUI.None);
				break;
			case MinigameBase.MinigameState.PostRound:
				PlayMinigameAudio(MinigameSoundsUI.None);
				break;
		}
	}

	public void ToggleFeedback(bool _isGood)
	{
		PlayMinigameAudio(_isGood ? MinigameSoundsUI.EmoteHappy : MinigameSoundsUI.EmoteSad);

		this.feedbackGood.SetActive(_isGood);
		this.feedbackBad.SetActive(!_isGood);

		// Unlike the page-based feedback elsewhere, no text pages are hidden here; only the two
		// feedback objects switch.
		if (_isGood)
			feedbackGoodAnim.Play("Perfect");
		else
			feedbackBadAnim.Play("GoodTry");
	}

	public void FeedbackOff()
	{
		this.feedbackGood.SetActive(false);
		this.feedbackBad.SetActive(false);
	}

	public void SpawnCombo(int _comboCount)
	{
		// The flyout is emitted at the locator, then parented under the fruit-catching UI root.
		// SetParent keeps the world transform, so the local scale is reset to one and the locator
		// position is applied again.
		Transform combo = FXMaster.EmitFX(FXTypes.Flyout_Feedback_Combo, this.locatorCombo.position, null, null).transform;


		combo.SetParent(UIMaster.MinigameFruitCatching.transform);
		combo.localScale = MeldaRia.Consts.Vec3One;
		combo.position = this.locatorCombo.position;
		combo.GetComponent<Animator>().Play("On");
		// The count goes into the first TMP_Text found on the flyout or its children.
		combo.GetComponentInChildren<TMPro.TMP_Text>().text = _comboCount.ToString();
	}
}
