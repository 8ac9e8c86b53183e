/*
 * Drives one falling fruit in the fruit-catching game. It looks up its child Rigidbody2D and its
 * shadow sprite once, and spawns an aura for its nutrition type on Awake. Init puts the body back
 * at the local origin with a random angle and spin, then places the shadow. UpdateShadow pins the
 * shadow at the ground height taken from MinigameFruitCatching.MinY, growing it and fading it out
 * as the fruit rises. OnCaughtByPlayer applies the slow effect and the catch sound.
 */
using UnityEngine;

public class MinigameFruit : MinigameObject
{
	public enum NutritionTypes
	{
		Good,
		Bad,
		NotANutrition,
	}
	
	public enum FruitIDs
	{
		None = -1,
		Apple,
		Orange,
		Banana,
		Apple_Rotten,       //bad
		Grapes,
		Pear,
		Watermelon,
		Pumpkin,
		Rotten_Pumpkin,     // bad
		Gold_Apple,
		COUNT,
	}

	#region Defaults
	[Header("Defaults")]
	[SerializeField]
	NutritionTypes nutritionType;

	[SerializeField]
	FruitIDs fruitID;

	[SerializeField]
	int pointValue;

	[SerializeField]
	TrailRenderer trailRenderer;

	// Stink Lines
	[SerializeField]
	Transform stinkLinesNode;

	[Header("Shadow Data")]
	[SerializeField]
	Transform tranShadowParent;
	[SerializeField]
	Transform tranShadowImg;
	[SerializeField]
	Transform auraRoot;

	[SerializeField]
	Vector3 lockRotation;
	#endregion

	/// <summary>
	/// rbTrans is the transform of the child rigidbody, which moves separately from this object's
	/// own transform. Position reads and writes it.
	/// </summary>
	Rigidbody2D rb;
	Transform rbTrans;

	SpriteRenderer sr;

	float minHieght;
	float ZPos;

	#region Effects

	[SerializeField]
	float slowEffectMult = 1f;
	[SerializeField]
	float slowTime = 1f;


	[Header("Effects")]
	[SerializeField]
	string catchAudio = string.Empty;

	[SerializeField]
	float initRotationForceMin = -15f;
	[SerializeField]
	float initRotationForceMax = 15f;

	[SerializeField]
	float alphaMax = 0.5f;
	[SerializeField]
	float maxDistance = 2f;
	[SerializeField]
	float sizeSmall = 0.2f;
	[SerializeField]
	float sizeLarge = 0.4f;

	#endregion

	#region Properties
	public int PointValue
	{
		get
		{
			return pointValue;
		}
	}
	public FruitIDs FruitID
	{
		get
		{
			return fruitID;
		}
	}
	public NutritionTypes NutritionType
	{
		get
		{
			return nutritionType;
		}
	}

	public Vector3 Position
	{
		get
		{
			return rbTrans.position;
		}
		set
		{
			rbTrans.position = value;
		}
	}

	public bool IsGoldFruit
	{
		get
		{
			// Pumpkin counts as gold alongside Gold_Apple.
			return ( fruitID == FruitIDs.Gold_Apple || fruitID == FruitIDs.Pumpkin );
		}
	}

	#endregion

	#region Vars
	bool initialised = false;
	#endregion

	public bool isRushTimeFruit = false;

	#region Lifecycle

	void PreInit()
	{
		// PreInit is reached from both Awake and Init, and this flag makes the lookups run only
		// once.
		if( initialised )
			return;

		if( rb == null )
		{
			rb = GetComponentInChildren<Rigidbody2D>();
		}

		if( sr == null )
		{
			sr = tranShadowImg.GetComponent<SpriteRenderer>();
		}

		if( ( rb != null ) && ( rbTrans == null ) )
		{
			rbTrans = rb.transform;
		}

		initialised = true;
	}

	void Awake()
	{
		PreInit();
		Instantiate( DataLoader.GlobalResources.GetNutritionData( nutritionType ).auraFX, auraRoot );
	}

	public override void SetMinigame( MinigameBase _minigame )
	{
		base.SetMinigame( _minigame );
		// The cast requires the minigame to be a MinigameFruitCatching. Its MinY is the ground
		// height used for the shadow.
		minHieght = ( (MinigameFruitCatching)_minigame ).MinY;
	}

	public void Init()
	{
		PreInit();

		rbTrans.localPosition = MeldaRia.Consts.Vec3Zero;
		// Random whole-degree starting angle from 0 to 359 about Z, plus a random torque for spin.
		rbTrans.localRotation = Quaternion.Euler( new Vector3( 0f, 0f, UnityEngine.Random.Range( 0, 360 ) ) );

		rb.AddTorque( Random.Range( initRotationForceMin, initRotationForceMax ) );

		// The shadow stays at the depth of this object's root as it was at Init.
		ZPos = this.transform.position.z;

		isRushTimeFruit = false;

		if( trailRenderer )
		{
			// Clears any trail drawn before Init.
			trailRenderer.Clear();
		}

		UpdateShadow();
	}
	#endregion

	public void OnCaughtByPlayer( FruitCatchingCharacter _character )
	{
		// A slowTime of zero or less skips the slow entirely.
		if( slowTime > 0 )
			_character.Slow( slowEffectMult, slowTime );

		AudioController.Play( catchAudio );
	}

	public void UpdateShadow()
	{
		tranShadowParent.transform.position = new Vector3( rbTrans.position.x, minHieght, ZPos );
		// Height above ground is mapped to 0–1 over maxDistance. With the defaults, a fruit 1 unit
		// up gives 0.5, a shadow scale of 0.3 and an alpha of 0.25. At 2 or more units the shadow
		// is at its largest and fully transparent.
		float normMaxHeight = Mathf.Clamp01( ( rbTrans.position.y - minHieght ) / maxDistance );
		tranShadowImg.localScale = MeldaRia.Consts.Vec3One * Mathf.Lerp( sizeSmall, sizeLarge, normMaxHeight );

		Color col = sr.color;
		col.a = Mathf.Lerp( alphaMax, 0f, normMaxHeight );
		sr.color = col;

		// A fixed world rotation keeps the shadow from spinning with the fruit.
		tranShadowImg.rotation = Quaternion.Euler( lockRotation );
	}

	// Stink Lines
	public void UpdateStinkLines()
	{
		if( stinkLinesNode )
		{
			// Keeps the stink lines upright however the fruit spins.
			stinkLinesNode.rotation = Quaternion.identity;
		}
	}
}
