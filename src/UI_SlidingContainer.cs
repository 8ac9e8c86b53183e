/*
 * Slides a UI element between its starting anchored position and that position plus an offset.
 * Progress runs from 0 (on) to 1 (off). Update steps it toward the target, places the element
 * along the curve and disables the component on arrival, so it only ticks while moving.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SlidingContainer : MonoBehaviour
{
	[Header("Hierarchy")]
	[SerializeField]
	private AnimationCurve animCurve = new AnimationCurve(
		new Keyframe(0, 0),
		new Keyframe(1, 1));

	[Header("Tuning")]
	[SerializeField]
	private float slideDuration = 0.3f;
	[SerializeField]
	private Vector2 offPosOffset = new Vector2(0, -250);

	private float progress = 0;
	private float targetProgress = 0;
	private float slideSpeed = 1;

	RectTransform myTrans = null;
	Vector2 originalPos;

	System.Action slideOffCompleteCallback = null;

	public bool IsOnOrSlidingOn { get { return targetProgress == 0 && gameObject.activeInHierarchy; } }

	private void Update()
	{
		if(targetProgress == 0)
		{
			progress -= slideSpeed * Time.deltaTime;
			if(progress < targetProgress)
			{
				progress = targetProgress;
				enabled = false;
			}
		}
		else
		{
			progress += slideSpeed * Time.deltaTime;
			if(progress > targetProgress)
			{
				progress = targetProgress;
				enabled = false;

				// Only slide-off has a completion callback; sliding on gives no notice. It runs once:
				// it is cleared before it is invoked.
				System.Action callback = slideOffCompleteCallback;
				slideOffCompleteCallback = null;
				callback?.Invoke();
			}
		}

		// With the default offset and a linear curve, progress 0.5 puts the element 125 units
		// below its start.
		myTrans.anchoredPosition = originalPos + (offPosOffset * animCurve.Evaluate(progress));
	}

	/// <summary>
	/// The position at the first slide or snap becomes the on position.
	/// </summary>
	private void CacheStartingState()
	{
		myTrans = GetComponent<RectTransform>();
		originalPos = myTrans.anchoredPosition;
	}

	public void SlideOn()
	{
		// Starting from the current progress lets a reversal mid-slide continue without a jump.
		StartSliding(progress, 0);

		if(gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}
	}
	public void SlideOff(System.Action _slideOffCompleteCallback)
	{
		slideOffCompleteCallback = _slideOffCompleteCallback;
		StartSliding(progress, 1);
	}

	private void StartSliding(float _startProgress, float _targetProgress)
	{
		if(myTrans == null)
		{
			CacheStartingState();
		}

		progress = _startProgress;
		targetProgress = _targetProgress;

		//duration of 1 means 1/1 = 1 per second, where 0.5 would be 1/0.5 = 2 per second.
		slideSpeed = 1 / slideDuration;
		// A zero duration gives infinite speed, so the slide completes on the next frame.
		enabled = true;
	}

	public void SnapOn()
	{
		if(myTrans == null)
		{
			CacheStartingState();
		}

		progress = targetProgress = 0;

		if(gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		// The direct Update applies the position at once; with a positive frame step it also
		// clamps and disables the component.
		Update();
	}

	public void SnapOff()
	{
		if(myTrans == null)
		{
			CacheStartingState();
		}

		progress = targetProgress = 1;
		// As with SnapOn, the direct Update applies the off position, and with a positive frame
		// step it also fires any pending slide-off callback.
		Update();
	}
}
