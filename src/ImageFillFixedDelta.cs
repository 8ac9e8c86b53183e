/*
 * Advances the fill by a constant rate of delta per second, so the default 0.1 takes ten seconds
 * for one full loop.
 */
using UnityEngine;

public class ImageFillFixedDelta : ImageFillBase
{
	//-----------------------------------------------------------------------------------
	// Member Variables - - - - -
	//-----------------------------------------------------------------------------------
	[SerializeField] private float delta = 0.1f;

	//-----------------------------------------------------------------------------------
	// Implements Base Class
	//-----------------------------------------------------------------------------------
	protected override float Delta => delta * Time.deltaTime;

	//-----------------------------------------------------------------------------------
}
