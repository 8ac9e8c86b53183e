/*
 * Splits an owner's item list into fixed-size pages of pooled button objects. Only a window of
 * pages around the current one is built at a time, and page dots act as the pager. The owner,
 * given through Init as IPageScroll, supplies the item count and fills each button. Page turns go
 * through buttonContainerController: the click or swipe handlers ask it to turn off, and
 * TurnOffComplete then switches the page and asks it to turn on from the matching side.
 * SetPageNumber is the single point where visibility, the cached window, the arrow buttons, the
 * dots and OnPageChanged are updated.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_ScrollPages : MonoBehaviour
{
    [Header("Heirarchy")]
    [SerializeField]
    private UI_InvButtonCntr buttonContainerController;

    [Header("Buttons")]
    [SerializeField]
    private GameObject buttonPrefab;

    [SerializeField]
    private Transform buttonParent;

    [SerializeField]
    private Button prevPageButton;

    [SerializeField]
    private Button nextPageButton;

    [SerializeField]
    private Transform paginatorContainer;

    [SerializeField]
    private UI_PageButton paginatorDotPrefab;

    /// <summary>
    /// Items per page are chosen from these by aspect ratio in InitButtonPool.
    /// </summary>
    [SerializeField]
    private int numButtons4_3 = 5;

    [SerializeField]
    private int numButtons16_9 = 6;

    [SerializeField]
    private int numButtonsIPhoneX = 7;

    [Header("Pages")]
    [SerializeField]
    private int numCachedPages = 3;

    /// <summary>
    /// Swipes count only when the touch x, as a fraction of screen width, lies strictly between
    /// swipeMinX and swipeMaxX.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField]
    private float swipeMinX;

    [Range(0f, 1f)]
    [SerializeField]
    private float swipeMaxX = 1f;

    private List<UI_PageButton> spawnedPaginatorDots = new List<UI_PageButton>();

    private int itemsPerPage = 0;

    private RecycleStack buttonPool = new RecycleStack();

    private ObjectPool<UI_PageButton> pageDotsPool = new ObjectPool<UI_PageButton>();

    private IPageScroll owningScrollable;

    /// <summary>
    /// Page index mapped to its button objects; having a key means the page is loaded, even when
    /// its list is empty.
    /// </summary>
    private Dictionary<int, List<GameObject>> loadedPages = new Dictionary<int, List<GameObject>>();

    /// <summary>
    /// True for a forward turn and false for a backward one; set by the click handlers and read in
    /// TurnOffComplete.
    /// </summary>
    private bool turningDirection;

    public Action<int, int> OnPageChanged;

    public Transform ContentRoot
    {
        get
        {
            return buttonParent;
        }
    }

    public bool Initted { get; private set; }

    public int PageNo { get; private set; }

    /// <summary>
    /// Runs once. The owner is stored before InitButtonPool, because loading pages needs its item
    /// count.
    /// </summary>
    public void Init(IPageScroll _owningScrollable)
    {
        if (!Initted)
        {
            owningScrollable = _owningScrollable;
            pageDotsPool.SetAttachAndPoolTransform(paginatorContainer);
            if (itemsPerPage == 0)
            {
                InitButtonPool();
            }
            SetPageNumber(0, true);
            Initted = true;
        }
    }

    private void OnEnable()
    {
        prevPageButton.onClick.AddListener(OnClick_PrevPage);
        nextPageButton.onClick.AddListener(OnClick_NextPage);
    }

    private void OnDisable()
    {
        prevPageButton.onClick.RemoveListener(OnClick_PrevPage);
        nextPageButton.onClick.RemoveListener(OnClick_NextPage);
    }

    /// <summary>
    /// A left swipe moves to the next page and a right swipe to the previous one, unless one of the
    /// listed overlay screens is open.
    /// </summary>
    private void Update()
    {
        switch (GameMaster.TouchGestures.GetGesture())
        {
            case TouchGestures.GestureTypes.SwipeLeft:
                if (CanUpdate() && IsTouchPosWithinSwipeRange())
                {
                    OnClick_NextPage();
                }
                break;
            case TouchGestures.GestureTypes.SwipeRight:
                if (CanUpdate() && IsTouchPosWithinSwipeRange())
                {
                    OnClick_PrevPage();
                }
                break;
        }
    }

    private bool CanUpdate()
    {
        if (!PanelManager.Instance.IsScreenEnabled(PanelID.PlayerLevel) && !PanelManager.Instance.IsScreenEnabled(PanelID.BecomeVIP) && !PanelManager.Instance.IsScreenEnabled(PanelID.ParentalGate) && !PanelManager.Instance.IsScreenEnabled(PanelID.Popups))
        {
            return !PanelManager.Instance.IsScreenEnabled(PanelID.VIPMoment);
        }
        return false;
    }

    private bool IsTouchPosWithinSwipeRange()
    {
        Vector3 _pos;
        if (MeldaRia.Input.GetTouchPosition(out _pos))
        {
            _pos.x /= Screen.width;
            return _pos.x > swipeMinX && _pos.x < swipeMaxX;
        }
        return false;
    }

    /// <summary>
    /// Device aspect ratio sets itemsPerPage; ratios other than 4:3, 16:10 and 16:9 use the largest
    /// count. The first numCachedPages pages are then built up front.
    /// </summary>
    private void InitButtonPool()
    {
        switch (AspectRatio.Ratio)
        {
            case AspectRatio.ASPECT_RATIO.Landscape_4_3:
                itemsPerPage = numButtons4_3;
                break;
            case AspectRatio.ASPECT_RATIO.Landscape_16_10:
            case AspectRatio.ASPECT_RATIO.Landscape_16_9:
                itemsPerPage = numButtons16_9;
                break;
            default:
                itemsPerPage = numButtonsIPhoneX;
                break;
        }
        for (int i = 0; i < numCachedPages; i++)
        {
            LoadPage(i);
        }
    }

    private void Start()
    {
        buttonContainerController.parentPageHandler = this;
    }

    public void OnClick_PrevPage()
    {
        if (PageNo != 0)
        {
            turningDirection = false;
            buttonContainerController.TurnOff_L();
        }
    }

    public void OnClick_NextPage()
    {
        if (!IsOnLastPage())
        {
            turningDirection = true;
            buttonContainerController.TurnOff_R();
        }
    }

    public void TurnOffComplete()
    {
        if (turningDirection)
        {
            SwitchToNextPage();
            buttonContainerController.TurnOn_R();
        }
        else
        {
            SwitchToPrevPage();
            buttonContainerController.TurnOn_L();
        }
    }

    public void TurnOnComplete()
    {
    }

    /// <summary>
    /// With 6 per page and 12 items, page 1 gives 2 * 6 &gt;= 12, so it is the last page. An empty
    /// list makes page 0 the last page.
    /// </summary>
    public bool IsOnLastPage()
    {
        return (PageNo + 1) * itemsPerPage >= GetItemCount();
    }

    private void SwitchToPrevPage()
    {
        SetPageNumber(PageNo - 1);
    }

    private void SwitchToNextPage()
    {
        SetPageNumber(PageNo + 1);
    }

    private void RefreshDots(bool _countChanged = true)
    {
        // The dots are made again whenever their number no longer matches the pages.
        _countChanged = _countChanged || spawnedPaginatorDots.Count != GetNumPages();
        if (_countChanged)
        {
            while (spawnedPaginatorDots.Count > 0)
            {
                pageDotsPool.Recycle(spawnedPaginatorDots[0]);
                spawnedPaginatorDots.RemoveAt(0);
            }
        }
        // A single page gets no dots.
        int numPages = GetNumPages();
        if (numPages == 1)
        {
            return;
        }
        for (int i = 0; i < numPages; i++)
        {
            UI_PageButton uI_PageButton = null;
            if (_countChanged)
            {
                uI_PageButton = pageDotsPool.RetrieveOrCreate(paginatorDotPrefab);
                uI_PageButton.transform.ResetTransform();
                uI_PageButton.transform.SetSiblingIndex(i);
                uI_PageButton.Init(this, i);
                spawnedPaginatorDots.Add(uI_PageButton);
            }
            else
            {
                uI_PageButton = spawnedPaginatorDots[i];
            }
            uI_PageButton.SetCurrent(i == PageNo);
        }
    }

    /// <summary>
    /// Only values above the last page are clamped, so a too-high request lands on the last page.
    /// The old page's buttons are hidden before the window moves. OnPageChanged receives the old
    /// and new page numbers.
    /// </summary>
    public void SetPageNumber(int _page, bool _respawnDots = false)
    {
        SetPageItemsVisible(PageNo, false);
        int numPages = GetNumPages();
        if (_page > numPages - 1)
        {
            _page = numPages - 1;
        }
        int pageNo = PageNo;
        PageNo = _page;
        LoadAndUnloadCorrectPages();
        SetPageItemsVisible(PageNo, true);
        prevPageButton.gameObject.SetActive(PageNo != 0);
        nextPageButton.gameObject.SetActive(!IsOnLastPage());
        RefreshDots(_respawnDots);
        if (OnPageChanged != null)
        {
            OnPageChanged(pageNo, PageNo);
        }
    }

    /// <summary>
    /// Passing -1 keeps the current page. Reloading everything also respawns the dots, because the
    /// count may have changed.
    /// </summary>
    public void ResetPage(bool _reloadAll, int _newPage = -1)
    {
        if (_newPage == -1)
        {
            _newPage = PageNo;
        }
        if (_reloadAll)
        {
            UnloadAllPages();
        }
        SetPageNumber(_newPage, _reloadAll);
    }

    private void SetAllPageItemsVisible(bool _visible)
    {
        int numPages = GetNumPages();
        for (int i = 0; i < numPages; i++)
        {
            SetPageItemsVisible(i, false);
        }
    }

    private void SetPageItemsVisible(int _page, bool _visible)
    {
        if (!IsPageLoaded(_page))
        {
            return;
        }
        List<GameObject> list = loadedPages[_page];
        for (int i = 0; i < list.Count; i++)
        {
            list[i].SetActive(_visible);
        }
    }

    /// <summary>
    /// With 3 cached pages and PageNo 4, pages 3 to 5 stay built. Pages outside the window are
    /// unloaded first, so their buttons go back to the pool before the new pages take from it.
    /// </summary>
    private void LoadAndUnloadCorrectPages()
    {
        int firstCachedPage = PageNo - numCachedPages / 2;
        int lastCachedPage = PageNo + numCachedPages / 2;
        int numPages = GetNumPages();
        for (int i = 0; i < numPages; i++)
        {
            if (i < firstCachedPage || i > lastCachedPage)
            {
                UnloadPage(i);
            }
        }
        for (int j = 0; j < numPages; j++)
        {
            if (j >= firstCachedPage && j <= lastCachedPage)
            {
                LoadPage(j);
            }
        }
    }

    /// <summary>
    /// Item range for the page: with 6 per page and 15 items, page 2 covers items 12 to 14 with
    /// sibling indices 0 to 2. A page past the end gets an empty list because the start is clamped
    /// to the end.
    /// </summary>
    private void LoadPage(int _page)
    {
        if (!IsPageLoaded(_page))
        {
            loadedPages.Add(_page, new List<GameObject>());
            int endItem = Mathf.Min(GetItemCount(), (_page + 1) * itemsPerPage);
            int startItem = Mathf.Min(_page * itemsPerPage, endItem);
            for (int i = startItem; i < endItem; i++)
            {
                AddButtonToPage(_page, i, i - startItem);
            }
        }
    }

    private void UnloadPage(int _page)
    {
        if (IsPageLoaded(_page))
        {
            SetPageItemsVisible(_page, false);
            while (loadedPages[_page].Count > 0)
            {
                buttonPool.Recycle(loadedPages[_page][0]);
                loadedPages[_page].RemoveAt(0);
            }
            loadedPages.Remove(_page);
        }
    }

    private void UnloadAllPages()
    {
        int numPages = GetNumPages();
        for (int i = 0; i < numPages; i++)
        {
            UnloadPage(i);
        }
    }

    private bool IsPageLoaded(int _page)
    {
        return loadedPages.ContainsKey(_page);
    }

    /// <summary>
    /// New buttons start inactive; SetPageItemsVisible shows them only when their page becomes
    /// current.
    /// </summary>
    private GameObject AddButtonToPage(int _page, int _btnIndex, int _siblingIndex)
    {
        GameObject gameObject = buttonPool.RetrieveOrCreate(buttonPrefab);
        loadedPages[_page].Add(gameObject);
        gameObject.transform.ParentAndResetTransform(buttonParent);
        gameObject.transform.SetSiblingIndex(_siblingIndex);
        owningScrollable.PopulatePagesItem(gameObject, _btnIndex);
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// Defaults to the current page; returns null when that page is not loaded.
    /// </summary>
    public List<T> GetRootsOnPage<T>(int _page = -1) where T : MonoBehaviour
    {
        if (_page == -1)
        {
            _page = PageNo;
        }
        if (!IsPageLoaded(_page))
        {
            return null;
        }
        List<T> list = new List<T>();
        for (int i = 0; i < loadedPages[_page].Count; i++)
        {
            list.Add(loadedPages[_page][i].GetComponent<T>());
        }
        return list;
    }

    public int GetItemCount()
    {
        if (owningScrollable == null)
        {
            return 0;
        }
        return owningScrollable.GetPagesItemCount();
    }

    /// <summary>
    /// Integer division rounds up: 13 items at 6 per page gives 12 / 6 + 1 = 3. Zero items still
    /// gives 1 page, because -1 / 6 is 0.
    /// </summary>
    public int GetNumPages()
    {
        return (GetItemCount() - 1) / itemsPerPage + 1;
    }

    /// <summary>
    /// Covers every page in the cached window, not only the visible one.
    /// </summary>
    public List<T> GetAllLoadedItems<T>()
    {
        List<T> list = new List<T>();
        foreach (KeyValuePair<int, List<GameObject>> loadedPage in loadedPages)
        {
            for (int i = 0; i < loadedPage.Value.Count; i++)
            {
                list.Add(loadedPage.Value[i].GetComponent<T>());
            }
        }
        return list;
    }
}
