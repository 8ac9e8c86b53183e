/*
 * Runs an egg-sitting game. New hatchimals appear on empty egg locators over time, and the player
 * drags one at a time between locators. UpdateMinigame keeps the held hatchimal under the touch
 * point, ticks every locator, and spawns an egg whenever the spawn timer reaches an interval read
 * from a curve by current score. SubscribeHatchimal lifts a hatchimal off its locator to be held,
 * and UnsubscribeHatchimal drops it on the nearest free locator. Score grows through FinishEgg.
 */
using UnityEngine;

public class MinigameEggSitting : MinigameBase
{
	public enum ActivityType
	{
		/// <summary>
		/// -1 means no activity. Egg is 0, which is the int passed to a new hatchimal's Init.
		/// </summary>
		None = -1,
		Egg,        // The initial activity that the hatchimal is assigned.
		Swing,
		Pool,
		Bed,
		Tree
	}

	#region Defaults
	[Header( "Prefabs" )]
	[SerializeField]
	GameObject hatchimalPrefab;
	[Header( "Locators" )]
	[SerializeField]
	EggSittingLocator[] locators;
	[Header( "Spawning Eggs" )]
	[SerializeField]
	AnimationCurve eggSpawningFrequency;
	#endregion

	#region Vars
	EggSittingHatchimal myHatchimal = null;
	float addEggTime;
	float addEggTimer;

	/// <summary>
	/// Depth in front of the camera at which the held hatchimal is placed.
	/// </summary>
	readonly float movingPosZ = 5f;

	#endregion

	#region MinigameBase
	public override UIMinigame UIObject
	{
		get
		{
			return UIMaster.MinigameEggSitting;
		}
	}

	public override PanelID UIPanel
	{
		get
		{
			return PanelID.MinigameEggSitting;
		}
	}

	public override void Init()
	{
		base.Init();
	}

	public override void Exit()
	{
		base.Exit();
		BGMusicManager.SetMusic( BGMusicManager.Music.None );
	}

	public override void UpdateMinigame( float _dTime )
	{
		base.UpdateMinigame( _dTime );

		if( myHatchimal )
		{
			// Update the position of the hatchimal
			Vector3 touchWorldPos;
			MeldaRia.Input.GetTouchPosition( out touchWorldPos );

			// ScreenToWorldPoint reads z as the distance from the camera, so the hatchimal follows
			// the touch on a plane movingPosZ units away.
			touchWorldPos.z = movingPosZ;
			myHatchimal.transform.position = GameMaster.ActiveCamera.ScreenToWorldPoint( touchWorldPos );
			// Turns the hatchimal to face along the line from the camera to it.
			myHatchimal.transform.rotation = Quaternion.LookRotation( myHatchimal.transform.position - GameMaster.ActiveCamera.transform.position, MeldaRia.Consts.Vec3Up );
		}

		for( int n = 0; n < locators.Length; n++ )
		{
			locators[n].UpdateHatchimal( _dTime );
		}

		// Egg Spawning
		addEggTimer += _dTime;
		// When no egg locator is empty, AddEgg spawns nothing but still restarts the timer, so the
		// next attempt waits a full interval.
		if( addEggTimer >= addEggTime )
		{
			AddEgg();
		}
	}

	public override void Begin()
	{
		base.Begin();

		BGMusicManager.SetMusic( BGMusicManager.Music.MinigameEggSitting );

		AddEgg();
	}

	#endregion

	public void FinishEgg( int _score = 1 )
	{
		AddScore( _score );
	}

	public void AddEgg()
	{
		// The interval is sampled at the current score, so the curve's shape decides how spawning
		// speeds up or slows as the player scores.
		addEggTime = eggSpawningFrequency.Evaluate( Score );
		addEggTimer = 0f;


		for( int n = 0; n < locators.Length; n++ )
		{
			EggSittingLocator loc = locators[n];

			// Only the first empty locator with the Egg activity gets a hatchimal, so each call
			// spawns at most one.
			if( loc.Activity == ActivityType.Egg && !loc.MyHatchimal )
			{
				EggSittingHatchimal hatch = GameObject.Instantiate( hatchimalPrefab ).GetComponent<EggSittingHatchimal>();
				hatch.Init( (int)ActivityType.Egg );
				hatch.SetLocator( loc, true );

				hatch.transform.rotation = Quaternion.LookRotation( hatch.transform.position - GameMaster.ActiveCamera.transform.position, MeldaRia.Consts.Vec3Up );

				return;
			}
		}
	}

	public bool SubscribeHatchimal( EggSittingHatchimal _hatchimal )
	{
		// Only one hatchimal can be held at a time; a second request is refused.
		if( myHatchimal != null )
			return false;

		myHatchimal = _hatchimal;
		myHatchimal.RemoveLocator( );
		return true;
	}

	public bool UnsubscribeHatchimal( EggSittingHatchimal _hatchimal )
	{
		// Only the hatchimal currently held can be released.
		if( myHatchimal != _hatchimal || myHatchimal == null )
			return false;

		myHatchimal = null;

		EggSittingLocator closestLocator = FindClosestFreeLocator( _hatchimal );
		// With no free locator, the hatchimal is released unattached and the call still returns
		// true.
		if( closestLocator != null )
		{
			_hatchimal.SetLocator( closestLocator );
		}
		return true;
	}

	EggSittingLocator FindClosestFreeLocator( EggSittingHatchimal _hatchimal )
	{
		Transform hatch = _hatchimal.transform;
		EggSittingLocator targetLocator = null;

		TryUpdatedClosestLocator( hatch, locators, ref targetLocator );

		return targetLocator;
	}

	void TryUpdatedClosestLocator( Transform _hatchimal, EggSittingLocator[] _array, ref EggSittingLocator _targetLocator )
	{
		// Scans the free locators and keeps the one at the smallest squared distance, which orders
		// the same as true distance without square roots. On ties the earlier locator stays. A
		// non-null starting target sets the distance to beat.
		float targetSqrDist = _targetLocator == null ? float.MaxValue : Vector3.SqrMagnitude( _hatchimal.position - _targetLocator.transform.position );
		for( int i = 0; i < _array.Length; i++ )
		{
			if( !_array[i].IsFree )
				continue;

			if( _targetLocator == null )
			{
				_targetLocator = _array[i];
				targetSqrDist = Vector3.SqrMagnitude( _hatchimal.position - _array[i].transform.position );
			}
			else
			{
				float contenderSqrDist = Vector3.SqrMagnitude( _hatchimal.position - _array[i].transform.position );
				if( contenderSqrDist < targetSqrDist )
				{
					_targetLocator = _array[i];
					targetSqrDist = contenderSqrDist;
				}
			}
		}
	}
}
