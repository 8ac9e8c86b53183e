/*
 * Plays a particle effect at the point of each left mouse press, but only while the static
 * BlipsEnabled flag is on. Awake caches the effect's transform and its starting position. Update
 * then overwrites only x and y, so the effect keeps the depth it was placed at in the scene.
 */
using UnityEngine;

public class BlipManager : MonoBehaviour
{
	//-----------------------------------------------------------------------------------
	// Member Variables - - - - -
	//-----------------------------------------------------------------------------------
	[SerializeField]	private ParticleSystem	blipPFX = null;

	private				Transform				blipTransform = null;
	/// <summary>
	/// Working copy of the effect position, whose z is never changed after Awake.
	/// </summary>
	private				Vector3					blipPos = Vector3.zero;

	//-----------------------------------------------------------------------------------
	// Static Variables - - - - -
	//-----------------------------------------------------------------------------------
	public static bool BlipsEnabled { get; private set; }

	//-----------------------------------------------------------------------------------
	// Static Functions - - - - -
	//-----------------------------------------------------------------------------------
	public static void ToggleBlips( bool _enabled )
	{
		BlipsEnabled = _enabled;
	}

	//-----------------------------------------------------------------------------------
	// Unity Functions - - - - -
	//-----------------------------------------------------------------------------------
	// Use this for initialization
	void Awake()
	{
		blipTransform = blipPFX.transform;
		blipPos = blipTransform.position;
		// Any ToggleBlips(false) made before this Awake runs is undone here.
		BlipsEnabled = true;
	}
	
	//-----------------------------------------------------------------------------------
	// Update is called once per frame
	void Update()
	{
		if( BlipsEnabled && Input.GetMouseButtonDown( 0 ) ) {
			// Only x and y of the converted point are used, so the z that ScreenToWorldPoint
			// produces is ignored.
			Vector3 touchPos = UIMaster.UICamera.ScreenToWorldPoint( Input.mousePosition );
			blipPos.x = touchPos.x;
			blipPos.y = touchPos.y;
			blipTransform.position = blipPos;
			blipPFX.Play();
		}
	}
}
