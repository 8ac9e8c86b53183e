/*
 * A selectable landscape item: selecting it fires OnSelected, deselecting does nothing, and
 * selection is always allowed.
 */
using UnityEngine;
using UnityEngine.Events;

public class LandscapeSelectableItem : UILandscapeSubscriber, ISelectable
{

	[Header("Events")]
	public UnityEvent OnSelected;

	public virtual void Selected()
	{
		OnSelected.Invoke();
	}

	public virtual void Deselected()
	{
	}

	public virtual bool CanBeSelected()
	{
		return true;
	}
}
