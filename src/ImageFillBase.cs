/*
 * Animates a UI Image's fillAmount toward a target, wrapping through whole loops. SetFill splits
 * an amount into complete loops and a fractional target. Update adds the subclass's per-frame
 * Delta. Each time the fill reaches 1, it resets to 0, uses up one loop and fires onFill. Init
 * sets the fill at once without animating.
 */
using UnityEngine;

[RequireComponent( typeof( UnityEngine.UI.Image ) )]
public class ImageFillBase : MonoBehaviour 
{
	//-----------------------------------------------------------------------------------
	// Member Variables - - - - -
	//-----------------------------------------------------------------------------------
	protected		UnityEngine.UI.Image	image = null;
	/// <summary>
	/// With the base value of zero the fill never moves, so a subclass must override this.
	/// </summary>
	protected virtual float					Delta => 0f;

	protected		float					desiredFill = 0f;
	protected		float					currentFill = 0f;

	/// <summary>
	/// The number of complete fills still to play before the fill stops at desiredFill.
	/// </summary>
	private			int						loopsRemaining = 0;

	[ SerializeField ] private UnityEngine.Events.UnityEvent onFill = null;


	//-----------------------------------------------------------------------------------
	// Functions - Public - - - - -
	//-----------------------------------------------------------------------------------
	// Use this for initialization
	void Start ()
	{
		if( !image ) {
			image = GetComponent<UnityEngine.UI.Image>();
		}
	}

	public void Init( float _value )
	{
		// Init can run before Start, so the image is fetched here too.
		if( !image ) {
			image = GetComponent<UnityEngine.UI.Image>();
		}
		currentFill = _value;
		image.fillAmount = _value;
	}

	//-----------------------------------------------------------------------------------
	// Update is called once per frame
	void Update ()
	{
		// While loops remain, the fill climbs without clamping, and the 1 threshold in
		// SetFillInternal does the wrapping.
		if( loopsRemaining > 0 ) {
			SetFillInternal( currentFill + Delta );
		} else {
			// The fill only rises; a target below the current fill leaves it where it is.
			if( currentFill < desiredFill ) {
				// pass desired value to internal clamping
				if( currentFill + Delta > desiredFill ) {
					// Clamp so the last step lands exactly on the target.
					SetFillInternal( desiredFill );
				} else {
					SetFillInternal( currentFill + Delta );
				}
			}
		}
	}

	//-----------------------------------------------------------------------------------
	// Functions - Private - - - - -
	//-----------------------------------------------------------------------------------
	void SetFillInternal( float _fill ) {
		currentFill = _fill;
		image.fillAmount = currentFill;

		// OnFilled calls back in with 0, which is below 1, so the recursion stops after one level.
		if( currentFill >= 1f ) {
			OnFilled();
		}
	}
	//-----------------------------------------------------------------------------------
	void OnFilled() {
		// are more loops required?
		if( loopsRemaining > 0 ) {
			loopsRemaining--;
		}
		// reset to zero
		SetFillInternal( 0f );

		// call properties
		if( onFill == null ) {
			return;
		}
		onFill.Invoke();
	}

	//-----------------------------------------------------------------------------------
	// Functions - Public - - - - -
	//-----------------------------------------------------------------------------------
	public void SetFill( float _amount) {
		// add as many loops as needed
		while( _amount >= 1f ) {
			// For example, SetFill(2.3) adds two loops and leaves desiredFill near 0.3. Loops are
			// added to any still pending, not replacing them.
			loopsRemaining++;
			_amount--;
		}
		desiredFill = _amount;
	}
}
