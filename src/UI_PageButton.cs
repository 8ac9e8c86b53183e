/*
 * One page indicator for a UI_ScrollPages. Init stores the owner and the page number, SetCurrent
 * swaps between the current and not-current visuals, and GoToPage asks the owner to jump to that
 * page.
 */
using UnityEngine;

public class UI_PageButton : MonoBehaviour
{
	[SerializeField] private GameObject currentRoot = null;
	[SerializeField] private GameObject notCurrentRoot = null;

	private int pageNum = 0;
	private UI_ScrollPages pages;

	internal virtual void Init(UI_ScrollPages _pages, int _pageNum)
	{
		pages = _pages;
		pageNum = _pageNum;
	}

	public void SetCurrent(bool _current)
	{
		currentRoot.SetActive(_current);
		notCurrentRoot.SetActive(!_current);
	}

	public void GoToPage()
	{
		pages.SetPageNumber(pageNum);
	}
}
