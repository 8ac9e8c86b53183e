/*
 * Moves the player character sideways by device tilt. Tilt feeds a velocity that is clamped,
 * decayed by drag, optionally slowed, and kept within the minigame's X bounds. SetMinigame must
 * run first, because it stores the minigame and spawns the character art that each update uses.
 * Each update also drives the sway animation and the footstep sound and makes the basket follow
 * the head node. Fruit entering the trigger is reported to the minigame as caught; fruit colliding
 * plays an impact sound.
 */
using UnityEngine;

public class FruitCatchingCharacter : MinigameObject
{
    #region Fields

    [Header("Art")]
	[SerializeField] private Transform basketContainer;
	public Transform BasketContainer { get { return this.basketContainer; } }

    /// <summary>
    /// Added to the head node's Euler angles and position to place the basket.
    /// </summary>
    [SerializeField] private Vector3 basketOffsetRotation;
    [SerializeField] private Vector3 basketOffsetPosition;

    [SerializeField] private Transform characterContainer;

    [Header("Colliders")]
	[SerializeField] private BoxCollider2D targetCollider;
    public Vector3 colldierPosition { get { return this.targetCollider.transform.position; } }

    [Header("Movement")]
    [SerializeField] private float maxSpeed;

	[SerializeField] private float outlineStrength = 0.1f;
	[SerializeField] private float acceleration = 10.0f;
	/// <summary>
	/// Fraction of velocity kept per second, applied as drag to the power of frame time, so the
	/// decay does not depend on frame rate; 0.9 over a 0.5-second frame keeps about 0.949.
	/// </summary>
	[SerializeField] private float drag = 0.9f;
	[SerializeField] private float swaySpeed = 1f;

	[Header("Defult")]
	[SerializeField] private CharacterArt defultCharacter;
	private CharacterArt characterArt;

	#endregion

	#region Private

	private float input;
	private float velocity;

	private float slowTimer;
	private float slowEffect;

	private float currentSway;
	private MinigameFruitCatching minigameFruit;

    #endregion

    #region Public methods

    public override void SetMinigame( MinigameBase _minigame)
	{
        base.SetMinigame(_minigame);
        minigameFruit = (MinigameFruitCatching)_minigame;
        SceneHandlingManager.SetGlobalOutline(outlineStrength);
        SpawnCharacterArt();
        characterArt.PlayCatchFruitAnim(MinigameFruit.NutritionTypes.NotANutrition);
    }

	private void SpawnCharacterArt()
	{
		CharacterArt character;

		if (PlayerDataManager.FavouriteCharacter != null)
		{
			var itemInfo = PlayerDataManager.FavouriteCharacter.ItemInfo;
			character = ResourceManager.GetCharacterArt(itemInfo.PlacementData.ItemObjectResource, true);
		}
		else
		{
			character = defultCharacter;
		}

		this.characterArt = Instantiate(character);
        this.characterArt.transform.SetParent(this.characterContainer);
        // Resets the local transform so the art sits exactly on the container.
        this.characterArt.transform.localPosition = MeldaRia.Consts.Vec3Zero;
        this.characterArt.transform.localRotation = MeldaRia.Consts.identity;
        this.characterArt.transform.localScale = MeldaRia.Consts.Vec3One;

        this.characterArt.ToggleAnimOverlayLayer(true);

        if (PlayerDataManager.FavouriteCharacter != null)
		{
			this.characterArt.GetComponent<CharacterAccessories>().Refresh(PlayerDataManager.FavouriteCharacter);
		}
	}

	public override void UpdateMinigameInProgress(float _dTime)
	{
		base.UpdateMinigameInProgress(_dTime);

		slowTimer -= _dTime;

		input = 0f;

		input = Input.acceleration.x;

		// Eases toward twice the tilt at a rate scaled by swaySpeed.
		currentSway = Mathf.Lerp(currentSway, input * 2, _dTime * swaySpeed);

		characterArt.PlayCatchSwayAnim(currentSway);

		// Velocity is added to x once per update without time scaling, so it acts as a per-update
		// displacement.
		velocity = Mathf.Clamp(velocity + acceleration * input * Time.deltaTime, -maxSpeed, maxSpeed);

		velocity *= Mathf.Pow(drag, Time.deltaTime);

		var footStepsSound = "MG_Player_Footstep";

		// Tilt of exactly 0.1 matches neither branch, so the footstep sound keeps its current
		// state.
		if (Mathf.Abs(input) > 0.1f)
		{
			if (!AudioController.IsPlaying(footStepsSound))
			{
				AudioController.Play(footStepsSound);
			}
		}
		else if (Mathf.Abs(input) < 0.1f)
		{
			if (AudioController.IsPlaying(footStepsSound))
			{
				AudioController.Stop(footStepsSound);
			}
		}

		if (slowTimer > 0f)
		{
			// The multiplier hits the stored velocity on every update while the timer runs, so it
			// compounds; 0.5 halves the velocity each frame.
			velocity *= slowEffect;
		}

		var x = transform.position.x + velocity;

		if (x > minigameFruit.MaxX || x < minigameFruit.MinX)
		{
			x = Mathf.Clamp(transform.position.x + velocity, minigameFruit.MinX, minigameFruit.MaxX);

			// Zeroing velocity at an edge stops the character pressing against the bound on later
			// frames.
			velocity = 0f;
		}

		transform.position = new Vector3(x, transform.position.y, transform.position.z);

		if (characterArt.FruitCatchingHeadNode)
		{
			Quaternion helmetRotation = characterArt.FruitCatchingHeadNode.rotation;
			Vector3 helmetPosition = characterArt.FruitCatchingHeadNode.position;

			helmetRotation = Quaternion.Euler(helmetRotation.eulerAngles + basketOffsetRotation);
			helmetPosition += basketOffsetPosition;

			basketContainer.rotation = helmetRotation;
			basketContainer.position = helmetPosition;

		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.attachedRigidbody == null)
		{
			return;
		}

		// Looks for the fruit on the body's object or its parents, so colliders on child objects
		// still count.
		var fruit = other.attachedRigidbody.GetComponentInParent<MinigameFruit>();

		if (fruit == null)
		{
			return;
		}

		characterArt.PlayCatchFruitAnim(fruit.NutritionType);

		minigameFruit.PlayerCaughtFruit(fruit);
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.otherRigidbody == null)
		{
			return;
		}

		var fruit = collision.otherRigidbody.GetComponentInParent<MinigameFruit>();

		if (fruit == null)
		{
			return;
		}

        AudioController.Play("MG_Impact_Basket");
	}

	public void OnCaughtFruit(MinigameFruit _fruit)
	{
		
	}

	public void Slow(float _slowEffect, float _slowTime)
	{
        AudioController.Play("MG_Player_Confusion_Lp");

        // A new slow replaces both the effect and the remaining time instead of stacking.
        this.slowEffect = _slowEffect;
		this.slowTimer = _slowTime;
	}

	#endregion

}
