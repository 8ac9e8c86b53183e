/*
 * Runs a memory dance game. Each round the note sequence in noteSounds is played back during
 * PreRound, then the player taps the same notes in order during InProgress. PlayBackUpdate steps
 * through the sequence one beat at a time. A beat lasts 60 / BPM seconds, with BPM sampled from a
 * curve by rounds won, and the round state is progressed after the last note. PlayerPlayNote
 * judges each tap against the next expected note, scoring hits and ending the round on a miss or a
 * full match. OnRoundComplete adds one note after a win and resets playback. EOR_Anim takes a life
 * on a loss before advancing or ending the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinigameDanceParty : MinigameBase
{
	#region Defaults
	[Header( "All In Play Notes" )]
	[SerializeField]
	DancePartyNote[] notes;

	[Header( "Song BPM Per Round" )]
	[SerializeField]
	AnimationCurve BPM;

	[Header( "Note Sounds" )]
	[SerializeField]
	string[] noteSound;
	[SerializeField]
	GameObject[] noteLights;

	[Header( "TEMP Anim Length" )]
	[SerializeField]
	float animTime = 0.5f;

	[Header( "Number Of Notes Per Round" )]
	[SerializeField]
	int minNotesCount = 3;

	[Header( "Score" )]
	[SerializeField]
	int scorePerNote = 10;

	// Animation Refs
	[Header( "Anim Values" )]
	[SerializeField]
	Transform curtainObject;
	[SerializeField]
	float curtainAnimMoveTime = 0.5f;
	[SerializeField]
	float curtainAnimWaitTime = 0.5f;
	[SerializeField]
	float curtainYPosUp = 5.2f;
	[SerializeField]
	float curtainYPosDown = 1.75f;
	[SerializeField]
	float displayTextTime = 0.5f;

	[Header( "Feedback Anim" )]
	[SerializeField]
	float feedbackTime = 1f;

	#endregion

	#region Vars

	/// <summary>
	/// Seconds into the current playback beat. It resets to 0 at each beat boundary, and a value of
	/// exactly 0 is what makes PlayBackUpdate sound the next note.
	/// </summary>
	float danceTimer;

	int noteCount;
	int coinsEarned;
	/// <summary>
	/// Counts down from 1.5 beats after any note plays. While it is positive, PlayerPlayNote
	/// ignores a repeat tap on that same note.
	/// </summary>
	float noteTimer;

	/// <summary>
	/// Index of the most recently lit note, or -1 when none has been lit. It is used to switch off
	/// the previous light and to block quick double taps.
	/// </summary>
	int lastNotePlayed = -1;
	float lightTimer = -1f;

	/// <summary>
	/// Length of one beat in seconds, computed as 60 / BPM.Evaluate(RoundsWon). For example, a
	/// curve value of 120 gives 0.5 s.
	/// </summary>
	float noteTime = -1;

	/// <summary>
	/// Position in noteSounds. During playback it is the next note to sound; during the player's
	/// turn it is the next note the player must match.
	/// </summary>
	int notesPlayedBack;

	/// <summary>
	/// Note indices shared by notes, noteSound and noteLights, one entry per step of the current
	/// sequence.
	/// </summary>
	List<int> noteSounds = new List<int>();
	List<float> noteTimings = new List<float>();

	Coroutine curtainAnimRoutine = null;

	#endregion

	#region Properties

	bool IsPlayersFirstTurn
	{
		get
		{
			// True only while no life has been lost and no round has been won. IntroAnimRoutine
			// uses it to add an extra pause before the first round text.
			return Lives == 3 && RoundsWon == 0;
		}
	}

	public override UIMinigame UIObject
	{
		get
		{
			return UIMaster.MinigameDanceParty;
		}
	}

	public UIMinigameDanceParty UIDanceParty
	{
		get
		{
			return UIMaster.MinigameDanceParty;
		}
	}

	public override PanelID UIPanel
	{
		get
		{
			return PanelID.MinigameDanceParty;
		}
	}
	#endregion

	#region MinigameBase

	public override void Init()
	{
		base.Init();

		// Each note receives its array position, which is the same index used for noteSound,
		// noteLights and the entries of noteSounds.
		for( int i = 0; i < notes.Length; i++ )
		{
			notes[i].Init( i );
		}
	}

	public override void Exit()
	{
		base.Exit();

		AudioController.Stop( "MG_Music_CrowdBase_Lp" );
		BGMusicManager.SetMusic( BGMusicManager.Music.None );
	}

	public override void UpdateMinigame( float _dTime )
	{
		base.UpdateMinigame( _dTime );

		// Returning here also skips UpdateLightTimer, so a lit note stays on for the whole pause.
		if( IsPaused )
			return;

		switch( RoundState )
		{
			case MinigameState.PreRound:
				PlayBackUpdate();
				break;

			case MinigameState.InProgress:
				PlayerInputUpdate();
				break;

			case MinigameState.PostRound:
				break;
		}

		UpdateLightTimer( _dTime );
	}

	public override void Begin()
	{
		base.Begin();

		// Snap the curtain to its lowered height first, so the raise animation starts from a known
		// place.
		curtainObject.position = new Vector3( curtainObject.position.x, curtainYPosDown, curtainObject.position.z );

		PlayCurtainAnim( true );

		BGMusicManager.SetMusic( BGMusicManager.Music.MinigameDanceParty );

		noteCount = minNotesCount;
		coinsEarned = 0;

		ClearNotes();
		ResetRoundNotes( noteCount );

		UIMaster.MinigameCommon.ToggleTimer( false );
	}

	public override void EOR()
	{
		base.EOR();

		// Goals and the achievement progress only if at least one note was hit. The coin flyout
		// below runs either way, using coinsEarned.
		if( Score > 0 )
		{
			GoalSystem.ProgressGoals( Goal.GoalTypes.HatchFactorPlay, 1 );
			GoalSystem.ProgressGoals( Goal.GoalTypes.HatchFactorReachScore, Score );
			GoalSystem.ProgressGoalsTowardsFixedTarget(Goal.GoalTypes.HatchFactorReachRound, RoundsWon);
			GameMaster.AchievementManager.ProgressAchievementTowardsFixedValue( AchievementTypes.DanceChamp, Score );
		}
		UIMaster.CurrencyFlyoutManager.StartFlyoutFromUIPos( UI_CurrencyFlyoutManager.FlyoutTypes.Coins, MeldaRia.Consts.Vec3Zero, coinsEarned, coinsEarned, CurrencyManager.CurrencyModifyReasons.MinigameFlyout );

		StartCoroutine( EOR_LOST() );
	}
	#endregion

	#region Note Stuff
	public void ClearNote( int _index )
	{
		noteTimings.RemoveAt( _index );
		noteSounds.RemoveAt( _index );
		// Removing a note also recomputes the beat length from the current RoundsWon.
		noteTime = 60 / BPM.Evaluate( RoundsWon );
	}

	public void ClearNotes()
	{
		noteTimings.Clear();
		noteSounds.Clear();
		noteTime = 60 / BPM.Evaluate( RoundsWon );
	}

	public void AddNote()
	{
		// Each entry stores the beat length at the time the note was added. Playback here reads
		// noteTime rather than these stored values.
		noteTimings.Add( noteTime );
		// The first note is always index 2. Later notes are random across all notes but never
		// equal the note just before, so 2,0,2,1 can occur but 2,2 cannot. The loop needs notes to
		// hold at least two entries to find a different value.
		int newNoteSound = noteSounds.Count > 0 ? Random.Range( 0, notes.Length ) : 2;

		while( noteSounds.Count > 0 && newNoteSound == noteSounds[noteSounds.Count - 1] )
		{
			newNoteSound = Random.Range( 0, notes.Length );
		}

		noteSounds.Add( newNoteSound );
	}

	void UpdateLightTimer( float _dTime )
	{
		if( lastNotePlayed < 0 )
			return;

		// PlayNote sets lightTimer to one beat. The light goes off on the frame the timer reaches
		// zero, and the non-positive value then stops further countdown.
		if( lightTimer > 0f )
		{
			lightTimer -= _dTime;

			if( lightTimer <= 0f )
			{
				noteLights[lastNotePlayed].SetActive( false );
			}
		}
	}

	public void PlayerInputReset()
	{
		notesPlayedBack = 0;
		lastNotePlayed = -1;
	}

	public void PlayBackReset()
	{
		notesPlayedBack = 0;
		danceTimer = 0;
		noteTime = 60 / BPM.Evaluate( RoundsWon );
	}

	public void PlayBackUpdate()
	{
		// On the first frame of each beat (danceTimer exactly 0) the next note sounds, then time
		// accumulates until a full beat passes and the counter advances. With noteTime 0.5 and
		// three notes, notes sound at about 0, 0.5 and 1.0 s, and the round state is progressed at
		// about 1.5 s.
		if( danceTimer < noteTime )
		{
			if( danceTimer == 0 && notesPlayedBack < noteSounds.Count )
				PlayNote( noteSounds[notesPlayedBack] );

			danceTimer += Time.deltaTime;

			if( danceTimer >= noteTime )
			{
				danceTimer = 0f;
				notesPlayedBack++;

				if( notesPlayedBack >= noteSounds.Count )
				{
					ProgressRoundState( false );
				}
			}
		}
	}

	void PlayerInputUpdate()
	{
		if( noteTimer > 0 )
		{
			noteTimer -= Time.deltaTime;
		}
	}

	void PlayNote( int _index )
	{
		// _index selects the sound, the light and the character together, so noteSound, noteLights
		// and notes must share order and length.
		AudioController.Play( noteSound[_index] );
		if( lastNotePlayed >= 0 )
			noteLights[lastNotePlayed].SetActive( false );
		noteLights[_index].SetActive( true );
		AudioController.Play( "MG_StageLight_On" );
		// Both this timer and the NoteLightAnim coroutine turn the light off after one beat.
		lightTimer = noteTime;
		lastNotePlayed = _index;

		// start the note light/particles anim
		StartCoroutine( NoteLightAnim( noteLights[_index] ) );

		// start the character spin animation
		notes[_index].CharacterArt.PlayAnimByHash( CharacterArt.animHashDance );

		AudioController.Play( "MG_CharSpin" );

		// Range(0, 100) yields 0 to 99, so values 0 to 59 play the voice line, a 60% chance.
		if( UnityEngine.Random.Range( 0, 100 ) < 60 )
		{
			AudioController.Play( "VO_Hatch_Wheee" );
		}

		// Blocks repeat taps of this same note for 1.5 beats, for example 0.75 s at 120 BPM.
		noteTimer = noteTime * 1.5f;
	}

	void ResetRoundNotes( int _numOfNotes )
	{
		ClearNotes();
		for( int i = 0; i < _numOfNotes; i++ )
		{
			AddNote();
		}
	}

	public bool PlayerPlayNote( int _index )
	{
		if( RoundState != MinigameState.InProgress )
			return false;

		// A second tap of the just-played note within the cooldown is dropped without being
		// judged, so it cannot count as a wrong note. A different note can be tapped at once.
		if( _index == lastNotePlayed && noteTimer > 0 )
			return false;

		// The note sounds and lights before it is judged, so wrong taps are heard too.
		PlayNote( _index );

		// A match with the next expected note scores scorePerNote and shows a flyout at that
		// character. A mismatch ends the round as failed immediately.
		if( noteSounds[notesPlayedBack] == _index )
		{
			AddScore( scorePerNote );
			CreatePointsFlyout(notes[_index].CharacterArt.transform.position,UIMaster.MinigameDanceParty.pointsFlyoutOffset, scorePerNote);
		}
		else
		{
			TriggerRoundComplete( false );

			return true;
		}

		notesPlayedBack++;

		// Matching the whole sequence ends the round as won.
		if( notesPlayedBack >= noteSounds.Count )
		{
			TriggerRoundComplete( true );
		}

		return true;
	}

	protected override void OnRoundComplete( bool _succeeded )
	{
		base.OnRoundComplete( _succeeded );

		if( _succeeded )
		{
			// The earlier notes are kept and one is appended, so the next round repeats the same
			// tune plus one note.
			noteCount++;
			AddNote();

			StartCoroutine( EOR_Anim( true ) );


			AudioController.Play( "MG_Music_Success" );
			AudioController.Play( "MG_Music_SuccessCheer" );
		}
		else
		{
			AudioController.Play( "MG_Music_Fail" );

			StartCoroutine( EOR_Anim( false ) );
		}

		// Playback restarts from the first note, with the beat length recomputed from the current
		// RoundsWon.
		PlayBackReset();
	}
	#endregion

	#region Animation
	protected override void OnRoundStateChanged( MinigameState _oldState, MinigameState _newState )
	{
		base.OnRoundStateChanged( _oldState, _newState );

		// The your-turn text is hidden on every state change and shown again only on entering
		// InProgress.
		UIDanceParty.SetTextDisplay(UIMinigameDanceParty.UINotifyTypes.YourTurn, false);

		switch( _newState )
		{
			case MinigameState.RoundIntro:
				StartCoroutine( IntroAnimRoutine() );
				break;

			case MinigameState.PreRound:
				UIMaster.MinigameCommon.SetPauseButtonEnabled( true );
				break;

			case MinigameState.InProgress:
				UIDanceParty.SetTextDisplay( UIMinigameDanceParty.UINotifyTypes.RememberThisTune, false, 0f );
				UIDanceParty.SetTextDisplay( UIMinigameDanceParty.UINotifyTypes.YourTurn, true, 0f );
				PlayerInputReset();
				break;

			case MinigameState.RoundOutro:
				// RoundOutro has no animation of its own and is passed straight through.
				ProgressRoundState( false );
				break;
		}

		UIDanceParty.ChangeGameState( _newState, RoundsWon );
	}

	[System.Obsolete( "Used for the old temp UI" )]
	public void StartNoteAnim( Transform _target )
	{
		StartCoroutine( NoteAnim( _target ) );
	}

	[System.Obsolete( "Used for the old temp UI" )]
	IEnumerator NoteAnim( Transform _target )
	{
		float timer = 0f;
		// The scale pop lasts at most one beat.
		float animLength = Mathf.Min( noteTime, animTime );

		while( timer < animLength )
		{
			_target.localScale = ( 1f * MeldaRia.Consts.Vec3One ) * Easings.EaseOutElastic( 1f, 1.2f, timer / ( animLength ) );

			timer += Time.deltaTime;

			yield return null;
		}

		// snap to final state
		_target.localScale = MeldaRia.Consts.Vec3One;
	}

	IEnumerator NoteLightAnim( GameObject _target )
	{
		_target.SetActive( true );

		// Waits one beat, using the beat length at the time the coroutine started.
		yield return new WaitForSeconds( noteTime );

		_target.SetActive( false );
	}

	void PlayCurtainAnim( bool _up )
	{
		// stop any existing anim
		if( curtainAnimRoutine != null )
			StopCoroutine( curtainAnimRoutine );

		curtainAnimRoutine = StartCoroutine( CurtainAnim( _up ) );
	}

	IEnumerator CurtainAnim( bool _up )
	{
		Vector3 startPos = curtainObject.position;
		Vector3 endPos = startPos;

		if( _up )
		{
			endPos.y = curtainYPosUp;
			AudioController.Play( "MG_Curtain_Up" );
		}
		else
		{
			endPos.y = curtainYPosDown;
			AudioController.Play( "MG_Curtain_Down" );
		}

		// Timing comes from RoundStateTimeElapsed, so the move is measured from the start of the
		// current round state, not from when this coroutine started. If that time already exceeds
		// move plus wait, the curtain does not move at all.
		while( RoundStateTimeElapsed < ( curtainAnimMoveTime + curtainAnimWaitTime ) )
		{
			if( RoundStateTimeElapsed < curtainAnimMoveTime )
				curtainObject.position = Vector3.Lerp( startPos, endPos, RoundStateTimeElapsed / curtainAnimMoveTime );

			yield return null;
		}
	}

	IEnumerator IntroAnimRoutine()
	{
		if(IsPlayersFirstTurn)
		{
			yield return new WaitForSeconds( displayTextTime );
		}

		// display next round text
		UIDanceParty.SetTextDisplay( UIMinigameDanceParty.UINotifyTypes.RoundX, true, displayTextTime );
		yield return new WaitForSeconds( displayTextTime );
		UIDanceParty.SetTextDisplay( UIMinigameDanceParty.UINotifyTypes.RememberThisTune, true, 0f );
		yield return new WaitForSeconds( displayTextTime );

		// Leave RoundIntro once both texts have been shown.
		ProgressRoundState( false );
	}

	IEnumerator OutroAnimRoutine()
	{
		yield return null;
		ProgressRoundState( false );
	}

	IEnumerator EOR_Feedback(bool _winRound) 
	{
		float feedbackTimer = 0f;

		// Pausing resets the wait to zero rather than holding it, so a full unpaused feedbackTime
		// must pass. Feedback appears after the first such wait and stays up through the second.
		while(feedbackTimer < feedbackTime)
		{
			if(!IsPaused)
				feedbackTimer += Time.deltaTime;
			else
				feedbackTimer = 0f;

			yield return null;
		}

		UIDanceParty.ToggleFeedback( _winRound );

		feedbackTimer = 0f;

		while(feedbackTimer < feedbackTime)
		{
			if(!IsPaused)
				feedbackTimer += Time.deltaTime;
			else
				feedbackTimer = 0f;

			yield return null;
		}
	}

	IEnumerator EOR_Anim(bool _winRound, bool skipFeedback = false)
	{
		if( !_winRound )
		{
			// On a loss, wait animTime before taking a life.
			yield return new WaitForSeconds( animTime );

			AddLife(-1);
		}

		// Feedback is skipped once no lives remain, going straight to the lose check.
		if(!skipFeedback && Lives > 0)
		{
			yield return StartCoroutine( EOR_Feedback(_winRound) );
		}
		UIDanceParty.FeedbackOff();

		// The round state is advanced here only when CheckForLose reports no loss.
		if( !CheckForLose() )
		{
			ProgressRoundState( false );
		}
	}

	IEnumerator EOR_LOST()
	{
		// start the win/lose music
		AudioController.Play( "MG_Music_Success" );
		AudioController.Play( "MG_Music_SuccessCheer" );

		AudioController.Play( DataLoader.AudioDatabase.GetAudioMinigame( MinigameSoundsUI.RoundUp ) );

		// start the "curtain close" anim (animations need to wait on the trigger)
		PlayCurtainAnim( false );

		// Completes only when the curtain coroutine itself finishes its move and wait.
		yield return curtainAnimRoutine;
	}
	#endregion
}
