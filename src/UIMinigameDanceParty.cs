/*
 * Shows the UI for a round-based minigame in which the game logic switches between a round banner,
 * a remember page and a your-turn page, and reports good or bad feedback. ChangeGameState updates
 * the one-based round label and cues UI audio for each phase. SetTextDisplay toggles one page and
 * can hide it again after a delay through a coroutine. ToggleFeedback plays the matching feedback
 * animation and sound and hides every page, while FeedbackOff clears the feedback.
 */
using System.Collections;
using UnityEngine;

public class UIMinigameDanceParty : UIMinigame
{
	[Header("Displays")]

	[SerializeField]
	private GameObject pageRound;

	[SerializeField]
	private GameObject pageRemember;

	[SerializeField]
	private GameObject pageYourTurn;

	[Header("Feedback Display")]

	[SerializeField]
	private GameObject feedbackGood;

	[SerializeField]
	private GameObject feedbackBad;

	[SerializeField]
	private Animator feedbackGoodAnim;

	[SerializeField]
	private Animator feedbackBadAnim;

	[Header("Round Text")]
	[SerializeField]
	private UILocLabelBase txtRound;

	public Vector3 pointsFlyoutOffset = new Vector3(0, 300, 0);

	protected override void OnEnable()
	{
		base.OnEnable();
		BGMusicManager.SetMusic(BGMusicManager.Music.MinigameSelect);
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
			case MinigameBase.MinigameState.RoundIntro:
				// _currentRound is zero-based, so round 0 shows as 1; only RoundIntro updates the
				// label.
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

		if (_isGood)
			feedbackGoodAnim.Play("Perfect");
		else
			feedbackBadAnim.Play("GoodTry");

		// All pages are hidden so the feedback is not drawn over the round or turn prompts.
		this.pageRound.SetActive(false);
		this.pageRemember.SetActive(false);
		this.pageYourTurn.SetActive(false);
	}

	public void FeedbackOff()
	{
		this.feedbackGood.SetActive(false);
		this.feedbackBad.SetActive(false);
	}

	public void SetTextDisplay(UINotifyTypes _type, bool _active, float _disableAfter = 0f)
	{
		switch (_type)
		{
			case UINotifyTypes.RoundX:
				this.pageRound.SetActive(_active);
				break;
			case UINotifyTypes.RememberThisTune:
				this.pageRemember.SetActive(_active);
				break;
			case UINotifyTypes.YourTurn:
				this.pageYourTurn.SetActive(_active);
				break;
			default:
				break;
		}
		// A positive delay schedules TurnOffUIAfter, which waits in scaled time. Earlier timers
		// are not cancelled, so one still pending hides its page even if the page was shown again.
		if (_active && _disableAfter > 0f)
		{
			StartCoroutine(TurnOffUIAfter(_type, _disableAfter));
		}
	}

	IEnumerator TurnOffUIAfter(UINotifyTypes _type, float _time)
	{
		yield return new WaitForSeconds(_time);
		switch (_type)
		{
			case UINotifyTypes.RoundX:
				this.pageRound.SetActive(false);
				break;
			case UINotifyTypes.RememberThisTune:
				this.pageRemember.SetActive(false);
				break;
			case UINotifyTypes.YourTurn:
				this.pageYourTurn.SetActive(false);
				break;
			default:
				break;
		}
		yield break;
	}

	public enum UINotifyTypes
	{
		RoundX,
		RememberThisTune,
		YourTurn
	}
}
