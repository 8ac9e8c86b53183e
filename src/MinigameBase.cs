/*
 * Runs a minigame as a per-frame round state machine driven by Update, with optional time, lives
 * and rounds conditions set in the inspector and indexed by condition in Awake. Init sets up
 * panels and the common HUD, Begin resets counters and enters the first state, and UpdateMinigame
 * then ticks subscribed MinigameObjects, advances the shared elapsed clock and steps the round
 * state. Rounds cycle RoundIntro, PreRound, InProgress, PostRound, RoundOutro and back to
 * RoundIntro, and each transition records its start time for the intro, outro and round timers.
 * EOR ends the game in GameOver, optionally rolls a reward through PlayFab and stores a new
 * highscore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MeldaRia;
using TMPro;
using UnityEngine;

public class MinigameBase : MonoBehaviour
{
	[SerializeField, Header("Rewards")]
	private bool autoRollReward = true;

	[Header("Override Camera")]
	[SerializeField]
	private Camera overridecamera;

	/// <summary>
	/// Copied into the conditions dictionary in Awake; a condition left out of this list counts as
	/// off for HasCondition and every check built on it.
	/// </summary>
	[Header("Minigame Conditions"), SerializeField]
	private MinigameBase.ConditionData[] conditionData;

	[SerializeField]
	private bool hasRoundTime;

	/// <summary>
	/// When a timed round runs out, the round is reported as failed if this is set and as won
	/// otherwise.
	/// </summary>
	[SerializeField, EditCondition("hasRoundTime")]
	private bool failRoundByTime;

	[SerializeField, EditCondition("hasRoundTime")]
	private float roundTime;

	/// <summary>
	/// If set, Begin enters InitialCountdown, which a coroutine leaves for RoundIntro after three
	/// seconds; otherwise play starts at RoundIntro.
	/// </summary>
	[SerializeField, Header("Rounds")]
	private bool hasInitialCountdownRound = true;

	/// <summary>
	/// Without an exit time RoundIntro never ends by itself and waits for ProgressRoundState;
	/// RoundOutro below works the same way.
	/// </summary>
	[SerializeField]
	private bool hasRoundIntroExitTime;

	[SerializeField, EditCondition("hasRoundIntroExitTime")]
	private float roundIntroTime;

	[SerializeField]
	private bool hasRoundOutroExitTime;

	[SerializeField, EditCondition("hasRoundOutroExitTime")]
	private float roundOutroTime;

	public MinigameBase.MinigameState RoundState { get; private set; }

	public int Lives { get; private set; }

	public int Round { get; private set; }

	public int RoundsWon { get; private set; }

	/// <summary>
	/// Reads the Time condition's value, so the dictionary indexer throws KeyNotFoundException when
	/// no Time condition is configured.
	/// </summary>
	public float MinigameTime
	{
		get
		{
			return this.conditions[MinigameBase.MinigameConditions.Time].value;
		}
	}

	public float RoundTime
	{
		get
		{
			return this.roundTime;
		}
	}

	/// <summary>
	/// Example: a 60-second limit with 15 seconds elapsed leaves 45, and UpdateMinigame passes
	/// 45/60 = 0.75 as the timer fraction.
	/// </summary>
	public float MinigameTimeRemaining
	{
		get
		{
			return this.MinigameTime - this.minigameTimeElapsed;
		}
	}

	public float RoundTimeRemaining
	{
		get
		{
			return this.RoundTime - this.ElapsedRoundTime;
		}
	}

	public float ElapsedMinigameTime
	{
		get
		{
			return this.minigameTimeElapsed;
		}
	}

	public float ElapsedRoundTime
	{
		get
		{
			// Measured from roundStartTime, which is set each time a round enters InProgress.
			return this.minigameTimeElapsed - this.roundStartTime;
		}
	}

	protected float RoundStateTimeElapsed
	{
		get
		{
			return this.ElapsedMinigameTime;
		}
	}

	protected int Score
	{
		get
		{
			return this.score;
		}
	}

	public virtual UIMinigame UIObject
	{
		get
		{
			return UIMaster.MinigameCommon;
		}
	}

	public virtual PanelID UIPanel
	{
		get
		{
			return PanelID.MinigameBase;
		}
	}

	public MinigameEORData EORData
	{
		get
		{
			return MinigameManager.EORData;
		}
	}

	public Camera OverrideCamera
	{
		get
		{
			return this.overridecamera;
		}
	}

	public bool IsPaused { get; protected set; }

	[Header("Stars")]
	public int[] starLevels;

	private void Update()
	{
		this.UpdateMinigame(Time.deltaTime);
	}

	/// <summary>
	/// Dictionary.Add throws on a repeated key, so each condition may appear only once in
	/// conditionData. Sleep timeout -1 keeps the screen awake until OnDestroy restores the system
	/// setting (-2).
	/// </summary>
	private void Awake()
	{
		for (int i = 0; i < this.conditionData.Length; i++)
		{
			this.conditions.Add(this.conditionData[i].condition, this.conditionData[i]);
		}
		Screen.sleepTimeout = -1;
	}

	private IEnumerator CountdownRoutine()
	{
		yield return new WaitForSeconds(3f);
		this.SetRoundState(MinigameBase.MinigameState.RoundIntro);
		yield break;
	}

	/// <summary>
	/// The HUD shows lives, round and timer only for conditions that exist and are marked
	/// displayed; the pause button starts disabled.
	/// </summary>
	public virtual void Init()
	{
		MinigameManager.SubscribeMinigame(this);
		PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.MinigameBase);
		this.UpdateCurrenyUI(true);
		if (this.UIPanel != PanelID.MinigameBase)
		{
			PanelManager.Instance.EnableScreen(this.UIPanel);
		}
		UIMaster.MinigameCommon.SetPauseButtonEnabled(false);
		UIMaster.MinigameCommon.SetShowLives(this.HasCondition(MinigameBase.MinigameConditions.Lives) && this.conditions[MinigameBase.MinigameConditions.Lives].displayed);
		UIMaster.MinigameCommon.SetShowRound(this.HasCondition(MinigameBase.MinigameConditions.Rounds) && this.conditions[MinigameBase.MinigameConditions.Rounds].displayed);
		UIMaster.MinigameCommon.SetShowTimer(this.HasCondition(MinigameBase.MinigameConditions.Time) && this.conditions[MinigameBase.MinigameConditions.Time].displayed);
	}

	private void OnDestroy()
	{
		Screen.sleepTimeout = -2;
	}

	public void SubscribeObject(MinigameObject _obj)
	{
		this.minigameObjects.Add(_obj);
	}

	public void UnsubscribeObject(MinigameObject _obj)
	{
		this.minigameObjects.Remove(_obj);
	}

	public virtual void Exit()
	{
		this.UpdateCurrenyUI(false);
		if (this.UIPanel != PanelID.MinigameBase)
		{
			PanelManager.Instance.DisableScreen(this.UIPanel);
		}
	}

	protected virtual void UpdateCurrenyUI(bool _on)
	{
		if (_on)
		{
			// Turns all five currency buttons off, then re-enables only Regular and Premiums; the
			// path below enables all five again.
			UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Off, UI_MainMenu.Buttons.Currency_PlayerLvl | UI_MainMenu.Buttons.Currency_Visitors | UI_MainMenu.Buttons.Currency_Regular | UI_MainMenu.Buttons.Currency_Premiums | UI_MainMenu.Buttons.Currency_VIP, true);
			UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Enabled, UI_MainMenu.Buttons.Currency_Regular, true);
			UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Enabled, UI_MainMenu.Buttons.Currency_Premiums, true);
			return;
		}
		UIMaster.MainMenu.SetButtonsState(UI_MainMenu.ButtonStates.Enabled, UI_MainMenu.Buttons.Currency_PlayerLvl | UI_MainMenu.Buttons.Currency_Visitors | UI_MainMenu.Buttons.Currency_Regular | UI_MainMenu.Buttons.Currency_Premiums | UI_MainMenu.Buttons.Currency_VIP, true);
	}

	/// <summary>
	/// Does nothing unless the manager is InPlay and the game is not paused. Objects tick first,
	/// then the timer is shown and end conditions checked (only when Time is displayed), then the
	/// clock advances and the round state steps, so the check sees the previous frame's elapsed
	/// time.
	/// </summary>
	public virtual void UpdateMinigame(float _dTime)
	{
		if (MinigameManager.CurrentState != MinigameStates.InPlay || this.IsPaused)
		{
			return;
		}
		for (int i = 0; i < this.minigameObjects.Count; i++)
		{
			this.minigameObjects[i].UpdateMinigame(_dTime);
		}
		if (this.HasCondition(MinigameBase.MinigameConditions.Time) && this.conditions[MinigameBase.MinigameConditions.Time].displayed)
		{
			UIMaster.MinigameCommon.UpdateTimer(this.MinigameTimeRemaining, this.MinigameTimeRemaining / this.MinigameTime);
			this.CheckForLose();
		}
		this.minigameTimeElapsed += _dTime;
		this.UpdateRoundState();
	}

	protected virtual void UpdateMinigameInProgress(float _dTime)
	{
		for (int i = 0; i < this.minigameObjects.Count; i++)
		{
			this.minigameObjects[i].UpdateMinigameInProgress(_dTime);
		}
	}

	protected virtual bool CheckForLose()
	{
		if (this.CheckForEndCondition())
		{
			this.EOR();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs each frame and after every SetRoundState, so a state that can end at once chains into
	/// the next in one call. PreRound and PostRound pass straight through without a Rounds
	/// condition and otherwise wait for ProgressRoundState; InitialCountdown, GameOver and None do
	/// nothing here.
	/// </summary>
	protected void UpdateRoundState()
	{
		switch (this.RoundState)
		{
		case MinigameBase.MinigameState.RoundIntro:
			if (this.HasRoundIntroFinished())
			{
				this.ProgressRoundState(false);
				return;
			}
			break;
		case MinigameBase.MinigameState.PreRound:
			if (!this.HasCondition(MinigameBase.MinigameConditions.Rounds))
			{
				this.ProgressRoundState(false);
				return;
			}
			break;
		case MinigameBase.MinigameState.InProgress:
			this.UpdateMinigameInProgress(Time.deltaTime);
			if (this.HasRoundFinished())
			{
				this.TriggerRoundComplete(!this.failRoundByTime);
				return;
			}
			break;
		case MinigameBase.MinigameState.PostRound:
			if (!this.HasCondition(MinigameBase.MinigameConditions.Rounds))
			{
				this.ProgressRoundState(false);
				return;
			}
			break;
		case MinigameBase.MinigameState.RoundOutro:
			if (this.HasRoundOutroFinished())
			{
				this.SetRoundState(MinigameBase.MinigameState.RoundIntro);
			}
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// Manual step to the next state; from InProgress it completes the round with _roundWon.
	/// </summary>
	public void ProgressRoundState(bool _roundWon = false)
	{
		switch (this.RoundState)
		{
		case MinigameBase.MinigameState.PreRound:
			this.SetRoundState(MinigameBase.MinigameState.InProgress);
			return;
		case MinigameBase.MinigameState.InProgress:
			this.TriggerRoundComplete(_roundWon);
			return;
		case MinigameBase.MinigameState.PostRound:
			this.SetRoundState(MinigameBase.MinigameState.RoundOutro);
			return;
		case MinigameBase.MinigameState.RoundIntro:
			this.SetRoundState(MinigameBase.MinigameState.PreRound);
			return;
		case MinigameBase.MinigameState.RoundOutro:
			this.SetRoundState(MinigameBase.MinigameState.RoundIntro);
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// OnRoundStateChanged stamps the timers before UpdateRoundState evaluates the new state.
	/// </summary>
	protected void SetRoundState(MinigameBase.MinigameState _state)
	{
		MinigameBase.MinigameState roundState = this.RoundState;
		this.RoundState = _state;
		this.OnRoundStateChanged(roundState, _state);
		this.UpdateRoundState();
	}

	/// <summary>
	/// Only loss conditions count, and any one met ends the game. Time compares against the value
	/// truncated to int, so a 30.7 limit is met once elapsed exceeds 30; Rounds is met once Round
	/// reaches the value.
	/// </summary>
	protected bool CheckForEndCondition()
	{
		foreach (KeyValuePair<MinigameBase.MinigameConditions, MinigameBase.ConditionData> keyValuePair in this.conditions)
		{
			MinigameBase.ConditionData value = keyValuePair.Value;
			if (value.isLossCondition)
			{
				switch (value.condition)
				{
				case MinigameBase.MinigameConditions.Time:
					if (this.ElapsedMinigameTime > (int)value.value)
					{
						return true;
					}
					break;
				case MinigameBase.MinigameConditions.Lives:
					if (this.Lives <= 0)
					{
						return true;
					}
					break;
				case MinigameBase.MinigameConditions.Rounds:
					if (this.Round >= (int)value.value)
					{
						return true;
					}
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Clocks are zeroed before the first SetRoundState so the first state's start time is stamped
	/// at zero; lives are set to 3 only with a Lives condition.
	/// </summary>
	public virtual void Begin()
	{
		this.UIObject.Begin();
		this.roundStartTime = 0f;
		this.minigameTimeElapsed = 0f;
		this.SetScore(0);
		this.SetRound(0);
		this.RoundsWon = 0;
		if (this.HasCondition(MinigameBase.MinigameConditions.Lives))
		{
			this.SetLives(3);
		}
		this.SetRoundState(this.hasInitialCountdownRound ? MinigameBase.MinigameState.InitialCountdown : MinigameBase.MinigameState.RoundIntro);
		UIMaster.MinigameCommon.UpdateCoins(-1);
	}

	public virtual void Pause()
	{
		this.IsPaused = true;
	}

	public virtual void Resume()
	{
		this.IsPaused = false;
	}

	/// <summary>
	/// Ignored in PostRound and None, so a round is counted once even if both the timer and a
	/// caller complete it.
	/// </summary>
	public void TriggerRoundComplete(bool _succeeded)
	{
		if (this.RoundState == MinigameBase.MinigameState.PostRound || this.RoundState == MinigameBase.MinigameState.None)
		{
			return;
		}
		this.OnRoundComplete(_succeeded);
		this.SetRoundState(MinigameBase.MinigameState.PostRound);
	}

	protected virtual void OnRoundComplete(bool _succeeded)
	{
		this.Round++;
		this.RoundsWon += (_succeeded ? 1 : 0);
	}

	/// <summary>
	/// Example: entering RoundIntro at 10 s with roundIntroTime 2 finishes once elapsed passes 12
	/// s.
	/// </summary>
	protected virtual bool HasRoundIntroFinished()
	{
		return this.hasRoundIntroExitTime && this.minigameTimeElapsed > this.roundStateStartTime + this.roundIntroTime;
	}

	protected virtual bool HasRoundOutroFinished()
	{
		return this.hasRoundOutroExitTime && this.minigameTimeElapsed > this.roundStateStartTime + this.roundOutroTime;
	}

	protected virtual bool HasRoundFinished()
	{
		return this.hasRoundTime && this.RoundTimeRemaining <= 0f;
	}

	/// <summary>
	/// roundStateStartTime is stamped on every change and feeds the intro and outro exit timers;
	/// roundStartTime is stamped only on entering InProgress and feeds ElapsedRoundTime.
	/// </summary>
	protected virtual void OnRoundStateChanged(MinigameBase.MinigameState _oldState, MinigameBase.MinigameState _newState)
	{
		this.roundStateStartTime = this.minigameTimeElapsed;
		if (_newState == MinigameBase.MinigameState.InProgress)
		{
			this.roundStartTime = this.minigameTimeElapsed;
		}
		if (_newState == MinigameBase.MinigameState.InitialCountdown)
		{
			base.StartCoroutine(this.CountdownRoutine());
		}
	}

	protected void SetRound(int _round)
	{
		this.Round = _round;
	}

	protected void AddLife(int _lives)
	{
		this.SetLives(this.Lives + _lives);
	}

	protected void SetLives(int _lives)
	{
		this.Lives = _lives;
		UIMaster.MinigameCommon.UpdateLives(_lives);
	}

	protected void AddScore(int _value = 1)
	{
		this.SetScore(this.score + _value);
	}

	public virtual void SetScore(int _score)
	{
		this.score = _score;
		UIMaster.MinigameCommon.UpdateScore(this.score);
	}

	/// <summary>
	/// Entering GameOver stops UpdateRoundState from acting. The stored highscore is read before
	/// any overwrite and that old value goes to the HUD: a score of 50 over 40 saves 50, pushes
	/// PlayerPrefs and shows 40.
	/// </summary>
	public virtual void EOR()
	{
		this.IsPaused = false;
		UIMaster.MinigameCommon.SetPauseButtonEnabled(false);
		this.SetRoundState(MinigameBase.MinigameState.GameOver);
		if (this.autoRollReward)
		{
			this.RollReward(delegate()
			{
				MinigameManager.EOR(true);
			}, null);
		}
		int highscore = PlayerDataManager.HatchPlayerData.playerPrefs.highscores[MinigameManager.CurrentMinigame];
		if (this.Score > highscore)
		{
			PlayerDataManager.HatchPlayerData.playerPrefs.highscores[MinigameManager.CurrentMinigame] = this.Score;
			PlayerDataManager.PushPlayerData("PlayerPrefs", false, null, null);
		}
		UIMaster.MinigameCommon.UpdateHighscore(highscore);
	}

	public bool HasCondition(MinigameBase.MinigameConditions _condition)
	{
		return this.conditions.ContainsKey(_condition);
	}

	public bool HasLossCondition(MinigameBase.MinigameConditions _condition)
	{
		return this.conditions.ContainsKey(_condition) && this.conditions[_condition].isLossCondition;
	}

	/// <summary>
	/// rollingReward blocks a second request until either callback clears it; a call made while a
	/// roll is pending runs neither action.
	/// </summary>
	public void RollReward(Action _finishedRoll = null, Action _failedRoll = null)
	{
		if (this.rollingReward)
		{
			return;
		}
		this.rollingReward = true;
		GameMaster.PlayFabManager.RollMinigameReward(MinigameManager.CurrentMinigame, this.score, delegate(RollMinigameRewardResult _result)
		{
			this.OnRewardRollComplete(_result);
			if (_finishedRoll != null)
			{
				_finishedRoll();
			}
		}, delegate(HatchiPlayFabError _result)
		{
			this.OnRewardRollFailed(_result);
			if (_failedRoll != null)
			{
				_failedRoll();
			}
		});
	}

	private void OnRewardRollComplete(RollMinigameRewardResult _reward)
	{
		this.rollingReward = false;
		MinigameManager.SetMinigameResults(_reward);
	}

	private void OnRewardRollFailed(HatchiPlayFabError _error)
	{
		this.rollingReward = false;
	}

	/// <summary>
	/// Viewport coordinates run 0 to 1, so scaling by the reference resolution gives an anchored
	/// position: viewport (0.5, 0.5) at 1920x1080 becomes (960, 540). The offset is then added
	/// locally and z zeroed.
	/// </summary>
	protected void CreatePointsFlyout(Vector3 _worldPos, Vector3 _offset2D, int _displayAmount)
	{
		Transform transform = FXMaster.EmitFX(FXTypes.Flyout_Feedback_Score, Consts.Vec3Zero, null, null).transform;
		transform.SetParent(UIMaster.MinigameCommon.transform);
		transform.localScale = Consts.Vec3One;
		Vector3 viewportPos = GameMaster.ActiveCamera.WorldToViewportPoint(_worldPos);
		transform.GetComponent<RectTransform>().anchoredPosition = (Vector2)viewportPos * UIMaster.CanvasScaler.referenceResolution;
		Vector3 localPosition = transform.localPosition + _offset2D;
		localPosition.z = 0f;
		transform.localPosition = localPosition;
		transform.GetComponent<Animator>().Play(this.animHashOn);
		transform.GetComponentInChildren<TMP_Text>().text = _displayAmount.ToString();
	}

	private readonly int animHashOn = Animator.StringToHash("On");

	private Dictionary<MinigameBase.MinigameConditions, MinigameBase.ConditionData> conditions = new Dictionary<MinigameBase.MinigameConditions, MinigameBase.ConditionData>();

	private float minigameTimeElapsed;

	private float roundStartTime;

	protected float roundStateStartTime;

	/// <summary>
	/// Stays -1 until Begin sets it to 0.
	/// </summary>
	private int score = -1;

	private List<MinigameObject> minigameObjects = new List<MinigameObject>();

	private bool rollingReward;

	public enum MinigameState
	{
		None,
		InitialCountdown,
		RoundIntro,
		PreRound,
		InProgress,
		PostRound,
		RoundOutro,
		GameOver
	}

	public enum MinigameConditions
	{
		Time,
		Lives,
		Rounds
	}

	[Serializable]
	public class ConditionData
	{
		public MinigameBase.MinigameConditions condition;

		public bool displayed;

		public bool isLossCondition;

		public float value;
	}
}
