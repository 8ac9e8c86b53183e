/*
 * Turns off the linked page scroller's swipes and arrow-button listeners while this object is
 * enabled.
 */
using UnityEngine;

public class UI_ScrollPagesLock : MonoBehaviour
{
	[SerializeField]
	private UI_ScrollPages pages;

	private void OnEnable()
	{
		pages.enabled = false;
	}

	private void OnDisable()
	{
		pages.enabled = true;
	}
}
