/*
 * Drives the shared minigame HUD during play and the end-of-round (EOR) reward screen afterwards.
 * During play, the running minigame pushes score, coins, timer, lives and combo values through the
 * public Update and Set methods. Pause, Resume and Quit change Time.timeScale together with the
 * matching MinigameManager call. At round end, EOR calls StartEORSequence, which seeds level and
 * XP from MinigameEORData and hands control to a state machine. That state machine advances each
 * frame through Update and on the Next button through ProgressEOR. While levelling, the XP bar
 * fills and each level reached grants its reward, slides the bar and icons one slot left and
 * rebuilds the icons from title data, until the XP runs out or no further level exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMinigameCommon : UIMinigame
{
	private readonly string animStarsLevel = "Stars";

	[Header("MiniGameBase Specific")]
	[SerializeField]
	private SuperButton pauseButton;

	[SerializeField]
	private SuperButton closeButton;

	[Header("Pause Screen")]
	[SerializeField]
	private GameObject ScreenPause;

	/// <summary>
	/// Composite format used by UpdateCoins; the default zero-pads to four digits, so 42 shows as
	/// 0042.
	/// </summary>
	[SerializeField]
	private string coinsFormat = "{0:0000}";

	[Header("Gameover")]
	[SerializeField]
	private Animator animGameover;

	[Header("Timer")]
	[SerializeField]
	private GameObject timerObject;

	[SerializeField]
	private Text txtTimer;

	[SerializeField]
	private Image imgSlider;

	[Header("Hierarchy - Hatching")]
	[SerializeField]
	private SuperButton nextButton;

	[Header("Star")]
	[SerializeField]
	private Animator starAnimator;

	[SerializeField]
	private Image[] stars;

	[Header("Score")]
	[SerializeField]
	private UILocLabelBase txtScoreInGame;

	[SerializeField]
	private Text txtHighscore;

	[Header("Combos")]
	[SerializeField]
	private GameObject comboHierarchy;

	[SerializeField]
	private Slider comboSlider;

	[SerializeField]
	private GameObject comboTextHierarchy;

	[SerializeField]
	private TMPro.TMP_Text comboAmountLabel;

	// Filled when a minigame begins
	[SerializeField]
	private Image comboIcon;

	/// <summary>
	/// Divisor for the combo slider; it stays 5 until InitComboMeter sets the per-game maximum.
	/// </summary>
	private int maxCombo = 5;

	[Header("Lives")]
	[SerializeField]
	private UILocLabelBase txtLives;

	[SerializeField]
	private GameObject livesObject;

	[SerializeField]
	private Image[] imgLivesLeft;

	[SerializeField]
	private Animator animLivesLeft;

	[Header("Rounds")]
	[SerializeField] 
	private GameObject roundObject;

	[Header("Count Down")]
	[SerializeField]
	private Animator countdownAnimator;

	[Header("Coins")]
	[SerializeField]
	private GameObject nodeCoins;

	[SerializeField]
	private UILocLabelBase txtCoins;

	[Header("Local Flyouts")]
	[SerializeField]
	private UI_CurrencyFlyoutManager minigameFlyoutManager;

	private Animator animator;

	private int[] starLevels;

	private int cachedScore;

	private int starLevel;

	[Header("EOR - Anims")]
	[SerializeField]
	private Animator eorAnimator;

	[SerializeField]
	private Animator rewardBarAnim;

	[Header("EOR - Generic Rewards")]
	[SerializeField]
	private UILocLabelBase rewardXPLabel;

	[SerializeField]
	private UILocLabelBase rewardCoinsLabel;

	[SerializeField]
	private UILocLabelBase scoreLabel;

	[SerializeField]
	private GameObject genericCoinObject;

	[SerializeField]
	private GameObject genericXPObject;

	[SerializeField]
	private GameObject eorNextButton;

	[Header("EOR - Reward Bar")]
	[SerializeField]
	private Slider levelProgress;

	[SerializeField]
	private UILocLabelBase scoreProgressLabel;

	[SerializeField]
	private UIMinigameRewardEntry rewardEntryPrefab;

	[SerializeField]
	private Transform rewardContainer;

	[SerializeField]
	private AnimationCurve shiftBarProgressWeight;

	[SerializeField]
	private float shiftBarDuration;

	[SerializeField]
	private int numDisplayRewards = 4;

	/// <summary>
	/// Reward icons are recycled through this pool whenever PlaceNextRewardIcons rebuilds them,
	/// while rewardEntries holds the icons currently shown, in build order.
	/// </summary>
	private ObjectPool<UIMinigameRewardEntry> rewardIconPool = new ObjectPool<UIMinigameRewardEntry>();

	private List<UIMinigameRewardEntry> rewardEntries = new List<UIMinigameRewardEntry>();

	[Header("EOR - Timing")]
	[SerializeField]
	private float initialWait;

	[SerializeField]
	private float genericRewardWait;

	[SerializeField]
	private float levelUpTime;

	[SerializeField]
	private float levelUpDelay;

	/// <summary>
	/// Current EOR phase; in None and the phases without a case, UpdateEORState only advances
	/// stateTimer.
	/// </summary>
	private EORState state;

	/// <summary>
	/// Seconds since the last SetEORState call, also reset by RewardReached so filling pauses after
	/// each level-up.
	/// </summary>
	private float stateTimer;

	private MinigameEORData eorData;

	private string minigameType;

	private int currentLevel;

	/// <summary>
	/// XP within the current level only; RewardReached subtracts the level's requirement when it is
	/// crossed and keeps the overflow.
	/// </summary>
	private float currentXP;

	/// <summary>
	/// XP earned this round that the bar has not yet animated in.
	/// </summary>
	private float xpToAdd;

	private bool isShiftingBar;

	private float shiftBarTimer;

	/// <summary>
	/// Static access goes through UIMaster.MinigameCommon, so it needs that reference to be set.
	/// </summary>
	public static UI_CurrencyFlyoutManager MinigameFlyoutManager
    {
        get
        {
			return UIMaster.MinigameCommon.minigameFlyoutManager;
        }
    }

	private void Awake()
	{
		this.animator = base.GetComponent<Animator>();
		minigameFlyoutManager.Init();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.nextButton.gameObject.SetActive(false);
		// The close button is offered only when the base class allows leaving from the title
		// screen; the combo meter stays hidden until InitComboMeter shows it.
		this.closeButton.gameObject.SetActive(this.CanExitFromTitleScreen);
		comboHierarchy.SetActive(false);
	}

	public void PlayPressed()
	{
		// The FTUE step is completed only if it is the one waiting on this button, then the
		// minigame starts.
		GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.WaitForMinigame_Play);
		MinigameManager.Begin();
	}

	public void BackButtonPressed()
	{
		GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.WaitForMinigame_Close);
		MinigameManager.Exit();
	}

	public override void Begin()
	{
		base.Begin();
		this.cachedScore = 0;
		this.ResetStarsAndLives();

		this.countdownAnimator.gameObject.SetActive(true);
		this.countdownAnimator.Play("On");

		this.animator.Play("OnGame");

		// Currency and building-menu panels are hidden for play; StartEORSequence turns the
		// currency panel back on for the reward screen.
		PanelManager.Instance.DisableScreenInstant(PanelID.Currency);
		PanelManager.Instance.DisableScreenInstant(PanelID.BuildingMenuPopup);

		UpdateCombo(0);
	}

	public virtual void Pause()
	{
		// A zero time scale also halts the EOR state machine and other Time.deltaTime-driven code
		// here until Resume or Quit restores it.
		Time.timeScale = 0f;
		MinigameManager.Pause();
		ScreenPause.SetActive(true);
	}

	public virtual void Resume()
	{
		Time.timeScale = 1f;
		MinigameManager.Resume();
		ScreenPause.SetActive(false);
	}

	public virtual void Quit()
	{
		// Time scale is restored so quitting from the pause screen does not leave the game frozen.
		Time.timeScale = 1f;
		MinigameManager.Quit();
		ScreenPause.SetActive(false);
		UpdateCombo(0);
	}

	public void ShowRewardScreen()
	{
		// Rewards are shown first, then both this shared screen and the active minigame's own UI
		// start their generic EOR.
		RewardManager.ShowAllRewards(RewardReason.MinigameEOR, ChestTypes.None, null);
		this.GenericStartEOR();

		MinigameManager.CurrentMinigameBase.UIObject.GenericStartEOR();
	}

	public void SetShowTimer(bool _show)
	{
		timerObject.SetActive(_show);
	}

	public void SetShowRound(bool _show)
	{
		roundObject.SetActive(_show);
	}

	public void SetShowLives(bool _show)
	{
		livesObject.SetActive(_show);
	}

	public void SetPauseButtonEnabled(bool _enabled)
	{
		if (this.pauseButton != null)
		{
			this.pauseButton.interactable = _enabled;
		}
	}

	public void UpdateScore(int _score)
	{
		this.cachedScore = _score;
		this.txtScoreInGame.SetTextDirectly(_score.ToString());
	}

	public void UpdateHighscore(int _score)
	{
		this.txtHighscore.text = _score.ToString();
	}

	public void UpdateCoins(int _coins)
	{
		// A negative value hides the coin counter instead of showing a number.
		nodeCoins.SetActive(_coins >= 0);
		if (_coins >= 0)
		{
			this.txtCoins.SetTextDirectly(String.Format(coinsFormat, _coins));
		}
	}

	public void UpdateTimer(float _timer, float _percent)
	{
		// The cast truncates, so 4.9 seconds shows as 4.
		this.txtTimer.text = ((int)_timer).ToString();
		this.imgSlider.fillAmount = _percent;
	}

	public void ToggleTimer(bool _enabled)
	{
		timerObject.SetActive(_enabled);		
	}

	public void UpdateLives(int _lives)
	{
		if (this.txtLives != null)
		{
			this.txtLives.SetTextDirectly(_lives.ToString());
		}

		if (this.animLivesLeft.gameObject.activeInHierarchy)
		{
			// Counts lost hearts out of three: 1 life left gives 2 and plays Heart_02; skipped
			// while the heart animator is not active in the hierarchy.
			int toggleHearts = 3 - _lives;
			this.animLivesLeft.SetInteger("Hearts", toggleHearts);
			this.animLivesLeft.Play("Heart_0" + toggleHearts);
		}

		// The game-over overlay shows at zero or fewer lives and is hidden again for any positive
		// count.
		bool gameOver = _lives <= 0;
		this.animGameover.gameObject.SetActive(gameOver);
		if (gameOver)
		{
			animGameover.Play("GameOver");
		}
	}

	public override void EOR(MinigameEORData _eorData)
	{
		base.EOR(_eorData);
		this.StartEORSequence(_eorData);
	}

	/// <summary>
	/// Hides every star and makes every heart opaque white before a new round.
	/// </summary>
	private void ResetStarsAndLives()
	{
		for (int i = 0; i < this.stars.Length; i++)
		{
			this.stars[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < this.imgLivesLeft.Length; i++)
		{
			this.imgLivesLeft[i].color = Color.white;
		}

		if (this.animLivesLeft.gameObject.activeInHierarchy)
		{
			this.animLivesLeft.SetInteger("Hearts", 0);
			this.animLivesLeft.Play("Idle");
		}
	}

	private void UpdateStarLevel()
	{
		starLevels = MinigameManager.CurrentMinigameBase.starLevels;
		for (int i = 0; i < this.starLevels.Length; i++)
		{
			if (this.cachedScore >= this.starLevels[i])
			{
				this.starLevel = i;
			}
			else
			{
				break;
			}
		}
		starAnimator.SetInteger(this.animStarsLevel, this.starLevel);
	}

	public void InitComboMeter(Sprite _icon, int _maxCombo)
	{
		// Shows the combo meter and sets the maximum that UpdateCombo divides by.
		comboHierarchy.SetActive(true);
		comboIcon.sprite = _icon;
		maxCombo = _maxCombo;
	}
	public void UpdateCombo(int _comboCount)
	{
		// Example: 3 with maxCombo 5 gives 0.6; the count label appears only from 2 upward and is
		// hidden at 1 or below.
		comboSlider.value = (float)_comboCount/(float)maxCombo;

		if (_comboCount > 1)
		{
			comboAmountLabel.text = _comboCount.ToString();
			if (!comboTextHierarchy.gameObject.activeSelf)
			{
				comboTextHierarchy.gameObject.SetActive(true);
			}
		}
		else if (comboTextHierarchy.gameObject.activeSelf)
		{
			comboTextHierarchy.gameObject.SetActive(false);
		}
	}

	private IEnumerator TEMP_EOR_Stars()
	{
		if (this.cachedScore > 0)
			yield return new WaitForSeconds(1f);
		yield return base.StartCoroutine(this.TEMP_Stars_Anim());
		if (this.cachedScore > 0)
			yield return new WaitForSeconds(1f);

		// If there are no starLevels then there are no stars to show
		if (this.starLevels == null || this.starLevels.Length <= 0)
		{
			yield break;
		}
		this.nextButton.gameObject.SetActive(true);
		this.screenGeneric.SetActive(true);
		yield break;
	}

	private IEnumerator TEMP_Stars_Anim()
	{
		int current = 0;
		while (current < this.cachedScore)
		{
			if (current >= this.starLevel)
			{
				break;
			}
			float timer = 0f;
			float time = 0.6f;
			while (timer < time)
			{
				timer += Time.deltaTime;
				this.stars[current].gameObject.SetActive(true);
				yield return null;
			}
			current++;
		}
		yield break;
	}

	private IEnumerator TEMP_Heart_Anim(Image _targetHeart)
	{
		float alpha = 1f;
		float t = 0f;
		while (t < 1f)
		{
			t += Time.deltaTime;
			alpha = Mathf.Pow(Easings.EaseInBounce(1f, 0f, t), 0.5f);
			_targetHeart.color = new Color(1f, 1f, 1f, alpha);
			yield return null;
		}
		_targetHeart.gameObject.SetActive(false);
		yield break;
	}

	private LevelProgressionData currentLevelReq
	{
		get
		{
			// Looked up on every access for the current level; the EOR logic treats null as there
			// being no further level to reach.
			return TitleDataManager.GetLevelProgressionData(minigameType, currentLevel);
		}
	}

	public void StartEORSequence(MinigameEORData _data)
	{
		AudioController.Stop("MG_Player_Footstep");

		eorData = _data;

		currentLevel = eorData.startingLevel;
		currentXP = eorData.startingXp;

		// The score label shows the XP earned, and the generic reward labels show its XP and
		// coins.
		scoreLabel.SetTextDirectly(eorData.xpEarned.ToString());
		rewardXPLabel.SetTextDirectly(eorData.genericReward.xp.ToString());
		rewardCoinsLabel.SetTextDirectly(eorData.genericReward.coins.ToString());

		PanelManager.Instance.EnableScreenInstant(PanelID.Currency);

		// Builds the title-data key from the minigame's enum number, e.g. value 2 gives Minigame2;
		// all level lookups below use it.
		minigameType = ("Minigame" + ((int)MinigameManager.CurrentMinigame).ToString());

		eorNextButton.SetActive(false);

		SetEORState(EORState.InitialWait);
	}

	private void StartGenericReward()
	{
	}

	private void Update()
	{
		UpdateEORState();
	}

	/// <summary>
	/// Resets stateTimer, records the phase and runs its entry action. Complete re-enters with None
	/// before calling EORComplete, so the per-frame update stops acting once the sequence ends.
	/// </summary>
	private void SetEORState(EORState _state)
	{
		stateTimer = 0f;
		state = _state;

		switch(_state)
		{
			case EORState.InitialWait:
				eorAnimator.Play("On");
				break;
			case EORState.GenericRewards:
				StartGenericReward();
				break;
			case EORState.GenericRewardsComplete:
				eorNextButton.SetActive(true);
				break;
			case EORState.LevelingUp:
				eorAnimator.Play("RewardBarOn");
				StartLevelSequence();
				break;
			case EORState.LevellingUpComplete:
				OnLevellingUpComplete();
				break;
			case EORState.Complete:
				SetEORState(EORState.None);
				EORComplete();
				break;
		}
	}

	private void UpdateEORState()
	{
		// stateTimer advances in every phase, including during the bar shift, so levelUpDelay
		// counts from the level-up rather than from the end of the shift.
		stateTimer += Time.deltaTime;

		switch (state)
		{
			case EORState.InitialWait:
				if (stateTimer > initialWait)
				{
					SetEORState(EORState.GenericRewards);
				}
				break;
			case EORState.GenericRewards:
				if (stateTimer > genericRewardWait)
				{
					SetEORState(EORState.GenericRewardsComplete);
				}
				break;
			case EORState.LevelingUp:
				if (isShiftingBar)
				{
					UpdateShiftingBar();
				}
				else
				{
					// With no shift running, a null requirement means the top level was reached,
					// and the sequence completes without waiting for Next; otherwise XP keeps
					// filling.
					if (currentLevelReq == null)
					{
						SetEORState(EORState.Complete);
					}
					else
					{
						UpdateRewardBarXP();
						break;
					}
				}
				break;
			case EORState.LevellingUpComplete:
				break;

		}
	}

	/// <summary>
	/// Reached only from the Next button. After the generic rewards, it finishes at once if there
	/// is no level to progress, granting the generic reward itself because StartLevelSequence will
	/// not run; otherwise it starts levelling. Other phases log an error.
	/// </summary>
	private void ProgressEOR()
	{
		switch (state)
		{
			case EORState.GenericRewardsComplete:
				if (currentLevelReq == null)
				{
					eorData.genericReward.AddItemsToAccount(genericCoinObject.transform.position);
					SetEORState(EORState.Complete);
				}
				else
				{
					SetEORState(EORState.LevelingUp);
				}
				break;
			case EORState.LevellingUpComplete:
				SetEORState(EORState.Complete);
				break;
			default:
				Debug.LogError(
					"Unhandled Minigame state '" + state + "'");
				break;
		}
	}

	private void StartLevelSequence()
	{
		// The generic reward is granted here on the levelling path, so it is added once whichever
		// branch ProgressEOR takes.
		eorData.genericReward.AddItemsToAccount(genericCoinObject.transform.position);

		xpToAdd = eorData.xpEarned;

		float curRatio = currentXP / currentLevelReq.xpRequired;

		// Maps progress within the level onto the segment between the claimed icon at 0.25 and the
		// next icon at 0.5. Lerp clamps, so 50 of 100 XP gives 0.375 and anything past the
		// requirement stops at 0.5.
		levelProgress.value = Mathf.Lerp(0.25f, 0.5f, curRatio);

		scoreProgressLabel.SetTextDirectly(currentXP.ToString("0"));

		rewardBarAnim.SetBool("Filling", true);
		eorNextButton.SetActive(false);

		PlaceNextRewardIcons();
	}

	private void PlaceNextRewardIcons()
	{
		int numLevels = TitleDataManager.GetNumLevels(minigameType);

		// Shows at most numDisplayRewards upcoming levels, and fewer near the end: with 4 shown,
		// 10 levels and current level 8, only 2.
		int numIcons = Mathf.Min(numDisplayRewards, numLevels - currentLevel);

		LevelProgressionData prevLevelData = TitleDataManager.GetLevelProgressionData(minigameType, currentLevel - 1);

		List<LevelProgressionData> rewardData = TitleDataManager.GetLevelDataRange(minigameType, currentLevel, numIcons);

		// Earlier icons go back to the pool and the list is emptied, so rewardEntries holds only
		// the icons built below.
		rewardIconPool.RecycleAllActive();
		rewardEntries.Clear();

		// The previous level goes first so its already-claimed threshold sits at the left of the
		// bar.
		rewardData.Insert(0, prevLevelData);

		for (int i = 0; i < rewardData.Count; i++)
		{
			LevelProgressionData levelData = rewardData[i];

			// Null data adds no icon, so later icons move down one index in rewardEntries while
			// their position and state still come from i.
			if (levelData == null)
			{
				continue;
			}

			RewardRequest rewardQuest = TitleDataManager.GetReward(rewardData[i].rewardName);

			UIMinigameRewardEntry entry = rewardIconPool.RetrieveOrCreate(rewardEntryPrefab, true, false);
			entry.transform.SetParent(rewardContainer, false);

			// Entry i marks the cumulative XP through level currentLevel + i - 1: the previous
			// level's total for i 0, and the current level's total for i 1.
			int requiredXP = GetTotalRequiredXP(minigameType, currentLevel + i - 1);

			UIMinigameRewardEntry.RewardEntryState startState = UIMinigameRewardEntry.RewardEntryState.Idle;
			if (i == 0)
			{
				// The first slot starts claimed, the second is marked as the next target, and the
				// rest are idle.
				startState = UIMinigameRewardEntry.RewardEntryState.Claimed;
			}
			else if (i == 1)
			{
				startState = UIMinigameRewardEntry.RewardEntryState.Next;
			}

			// Slots are a quarter of the bar apart: 0.25, 0.5, 0.75 and 1.0 for i 0 to 3.
			float posRatio = (i + 1) * 0.25f;

			entry.Init(posRatio, requiredXP, rewardQuest, startState);

			rewardEntries.Add(entry);
		}
	}

	/// <summary>
	/// Sums xpRequired for levels 0 through _currentLevel inclusive; with requirements 100, 200 and
	/// 300, level 1 gives 300. A negative index returns the first level's requirement, and an index
	/// past the list returns 0.
	/// </summary>
	private int GetTotalRequiredXP(string _levelType, int _currentLevel)
	{
		List<LevelProgressionData> levelData = TitleDataManager.HatchTitleData.levelData[_levelType];

		int totalXP = 0;

		for (int i = 0; i < levelData.Count; i++)
		{
			totalXP += levelData[i].xpRequired;

			if (i >= _currentLevel)
			{
				return totalXP;
			}
		}

		return 0;
	}

	private void UpdateRewardBar(float _xpAmount)
	{
		xpToAdd -= _xpAmount;
		currentXP += _xpAmount;

		float curRatio = currentXP / currentLevelReq.xpRequired;

		levelProgress.value = Mathf.Lerp(0.25f, 0.5f, curRatio);

		int progressValue = 0;

		// The label shows cumulative XP: in-level XP plus everything through the previous level,
		// capped at the total through this level. With 100, 200 and 300 at level 1 and 50 in-level
		// XP, that is 150 out of at most 300.
		progressValue = Mathf.RoundToInt(currentXP);
			
		if (currentLevel > 0)
		{
			progressValue += GetTotalRequiredXP(minigameType, currentLevel - 1);
		}

		progressValue = Mathf.Clamp(progressValue, 0, GetTotalRequiredXP(minigameType, currentLevel));

		scoreProgressLabel.SetTextDirectly(progressValue.ToString());

		// The check runs each step, so XP left over after one level-up can cross further levels on
		// later frames.
		if (currentLevelReq != null && currentXP >= currentLevelReq.xpRequired)
		{
			RewardReached();
		}
	}

	private void RewardReached()
	{
		// Marks the reached icon as claimed: index 0 when levelling from 0, otherwise index 1, the
		// icon after the claimed one.
		if (currentLevel == 0)
		{
			rewardEntries[0].SetState(UIMinigameRewardEntry.RewardEntryState.Claimed, false);
		}
		else
		{
			rewardEntries[1].SetState(UIMinigameRewardEntry.RewardEntryState.Claimed, false);
		}

		currentXP -= currentLevelReq.xpRequired;
		currentLevel++;

		rewardBarAnim.Play("RewardReached", 0, 0);

		// Restarting stateTimer holds the fill for levelUpDelay after the level-up.
		stateTimer = 0f;

		// The reward index counts levels gained this round: starting at level 3, the first
		// level-up makes currentLevel 4 and grants levelUpRewards[0], with the flyout starting at
		// the reached icon.
		eorData.levelUpRewards[currentLevel -1 - eorData.startingLevel].AddItemsToAccount(rewardEntries[currentLevel == 1 ? 0 : 1].transform.position);

		StartShiftingBar();
	}

	private void UpdateRewardBarXP()
	{
		// Fills one whole level in levelUpTime seconds: 100 XP over 2 seconds is 50 per second,
		// about 0.83 per frame at 60 frames per second, capped to the XP still to add.
		float levelUpStep = currentLevelReq.xpRequired / levelUpTime * Time.deltaTime;

		levelUpStep = Mathf.Min(levelUpStep, xpToAdd);

		// With nothing left to add, levelling ends and waits for Next; filling only runs once
		// stateTimer passes levelUpDelay.
		if (levelUpStep <= 0f)
		{
			SetEORState(EORState.LevellingUpComplete);
		}
		else if (stateTimer > levelUpDelay)
		{
			UpdateRewardBar(levelUpStep);
		}
	}

	private void StartShiftingBar()
	{
		isShiftingBar = true;
		shiftBarTimer = 0f;
	}

	private void UpdateShiftingBar()
	{
		shiftBarTimer += Time.deltaTime;

		// t runs from 0 to 1 over shiftBarDuration and is shaped by the curve; the bar falls from
		// the full 0.5 back to 0.25 while each icon slides one slot left.
		float t = shiftBarTimer / shiftBarDuration;

		if ( t >= 1)
		{
			t = 1;
		}

		float weightedProgress = shiftBarProgressWeight.Evaluate(t);

		levelProgress.value = Mathf.LerpUnclamped(0.5f, 0.25f, weightedProgress);

		for (int i = 0; i < rewardEntries.Count; i++)
		{
			// After a level-up from 0, index i is treated as slot i + 1, so icon 0 slides from 0.5
			// to 0.25 instead of from 0.25 to 0.
			int extraEntry = currentLevel == 1 ? 1 : 0;

			float ratioA = (i + extraEntry + 1) * 0.25f;
			float ratioB = (i + extraEntry) * 0.25f;

			float ratio = Mathf.LerpUnclamped(ratioA, ratioB, weightedProgress);

			rewardEntries[i].SetPosition(ratio);
		}

		// Only on the last frame are the icons rebuilt for the new level and filling allowed to
		// resume.
		if (t == 1)
		{
			PlaceNextRewardIcons();
			isShiftingBar = false;
		}
	}

	private void OnLevellingUpComplete()
	{
		// Shows Next so the player can finish, and stops the bar's filling animation.
		eorNextButton.SetActive(true);
		rewardBarAnim.SetBool("Filling", false);
	}

	private void EORComplete()
	{
		MinigameManager.EORComplete();
	}

	public void OnNextPressed()
	{
		ProgressEOR();
	}

	/// <summary>
	/// Phases in the order the EOR screen passes through them; Next presses move
	/// GenericRewardsComplete and LevellingUpComplete on.
	/// </summary>
	public enum EORState
	{
		None = 0,

		InitialWait,

		GenericRewards,
		GenericRewardsComplete,

		LevelingUp,
		LevellingUpComplete,

		Complete,
	}
}

/// <summary>
/// Round results passed to EOR: XP earned, the level and in-level XP before the round, the generic
/// reward, and one reward per level gained, indexed from the first level-up of the round.
/// </summary>
[Serializable]
public class MinigameEORData {
	public int xpEarned;
	public int startingXp;
	public int startingLevel;

	public RewardResult genericReward;
	public List<RewardResult> levelUpRewards;
}
