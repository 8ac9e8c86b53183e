/*
 * Lists the active in-app products of one category as items in a scroll page. Start filters title
 * data once into products, registers this object as the scroll page's item source, and optionally
 * builds the pages. The scroll page then calls GetPagesItemCount and PopulatePagesItem for each
 * item.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_IAP_Page : MonoBehaviour, IPageScroll
{
	[Header("Filter")]
	[SerializeField] private string iapCategory = null;

	[Header("Scroll Pgae")]
	[SerializeField] private UI_ScrollPages scrollPage = null;

	private List<IAPData> products = null;

	[SerializeField]
	private bool populateOnStart = true;

	private void Start()
	{
		products = new List<IAPData>();

		var data = TitleDataManager.HatchTitleData.iapData.Values;
		foreach (IAPData d in data)
		{
			if (d.category == iapCategory && d.active)
			{
				products.Add(d);
			}
		}

		scrollPage.Init(this);

		if (populateOnStart)
		{
			RefreshItems();
		}
	}

	public void RefreshItems()
	{
		scrollPage.ResetPage(true);
	}

	public void PopulatePagesItem(GameObject _instances, int _itemIndex)
	{
		UI_StoreIAPButton btn = _instances.GetComponent<UI_StoreIAPButton>();

		System.DateTime? timer = null;
		// Only the weekend pack gets a countdown to Sunday midnight; all other products pass a
		// null timer.
		if (products[_itemIndex].id == "weekend_sale_pack")
		{
			timer = UI_TimeCountdownManager.SundayMidnightTime;
		}

		var data = new UI_StoreIAPButton.StoreIAPButtonInitData(null, null, null, products[_itemIndex], timer);
		btn.Init(data);
	}

	public int GetPagesItemCount()
	{
		return products.Count;
	}
}
