/*
 * Fill speed is desiredFill divided by fillTime per second, so the target is reached in fillTime
 * seconds from zero. For example, a target of 0.5 with fillTime 1 moves at 0.5 per second. A zero
 * target, as when only whole loops are set, uses 1 instead.
 */
using UnityEngine;


public class ImageFillFixedTime : ImageFillBase
{
	//-----------------------------------------------------------------------------------
	// Member Variables - - - - -
	//-----------------------------------------------------------------------------------
	[SerializeField] private float fillTime = 1f;

	//-----------------------------------------------------------------------------------
	// Implements Base Class
	//-----------------------------------------------------------------------------------
	protected override float Delta => (Time.deltaTime * (desiredFill > 0f ? desiredFill : 1f)) / fillTime;
}
