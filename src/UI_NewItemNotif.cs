/*
 * Adds a "new item" marker, and optionally a count badge, under configured transforms by
 * instantiating shared prefabs in Awake. SetCount shows both only for positive counts.
 */
using System;
using UnityEngine;

public class UI_NewItemNotif : MonoBehaviour
{
	[SerializeField]
	private Transform itemCountRoot;

	[SerializeField]
	private Transform newNotifRoot;

	[SerializeField]
	private bool showsCount;

	private UILocLabelBase itemCountLabel;

	private GameObject itemCountObject;

	private GameObject notificationObject;

	private void Awake()
	{
		if (showsCount)
		{
			itemCountObject = UnityEngine.Object.Instantiate(DataLoader.GlobalResources.NewItemCountPrefab, itemCountRoot);
			itemCountLabel = itemCountObject.GetComponentInChildren<UILocLabelText>(true);
			itemCountObject.SetActive(false);
		}
		notificationObject = UnityEngine.Object.Instantiate(DataLoader.GlobalResources.NewItemNotif, newNotifRoot);
		ShowNotif(false);
	}

	public void ShowNotif(bool _show)
	{
		notificationObject.SetActive(_show);
	}

	/// <summary>
	/// Does nothing unless showsCount is set. A count of 0 or less hides the badge and the marker
	/// but still writes the text.
	/// </summary>
	public void SetCount(int _count)
	{
		if (showsCount)
		{
			itemCountObject.SetActive(_count > 0);
			itemCountLabel.SetTextDirectly(_count.ToString());
			ShowNotif(_count > 0);
		}
	}
}
