/*
 * Pools and refreshes HUD widgets that follow objects in the landscape. SubscribeItem takes a
 * pooled instance of the requested type, or instantiates one from that type's prefab. It records
 * the instance in a per-type used list, initialises it with the subscriber's data and activates
 * it. UnsubscribeItem takes the instance out of the used list and returns it, deactivated, to a
 * per-type queue. On enable, and every frame while GameMaster.PinchZoom exists, UpdateItem runs on
 * every used instance. Pools are keyed by the generic argument's Type, so an item must be
 * unsubscribed with the same T it was subscribed with.
 */
using System;
using System.Collections.Generic;
using MeldaRia;
using UnityEngine;

public class UILandscapeInterface : MonoBehaviour
{
    // List of Transforms that will be constantly updated
    private List<UILandscapeItemBase.UILandscapeInitData> subscribedTransforms = new List<UILandscapeItemBase.UILandscapeInitData>();

    [SerializeField]
    private UILandscapeItemPlot UILandscapeItemPlotPrefab = null;

    [SerializeField]
    private UILandscapeMoneyGenerator UILandscapeItemMoneyGeneratorPrefab = null;

    [SerializeField]
    private UILandscapeItemHatchimal UILandscapeItemHatchimalPrefab = null;

    [SerializeField]
    private UILandscapeItemProgressBar UILandscapeItemProgressBarPrefab = null;

    [SerializeField]
    private UILandscapeItemAwaitingComplete UILandscapeItemAwaitingCompletePrefab = null;

    [SerializeField]
    private UILandscapeItemGiggleTree UILandscapeItemGiggleTreePrefab = null;

    /// <summary>
    /// Active widgets per requested type; only these receive UpdateItem calls.
    /// </summary>
    private Dictionary<Type, List<UILandscapeItemBase>> usedLandscapeUI = new Dictionary<Type, List<UILandscapeItemBase>>();
    /// <summary>
    /// Inactive widgets per requested type, waiting to be reused before any new instance is
    /// created.
    /// </summary>
    private Dictionary<Type, Queue<UILandscapeItemBase>> unusedLandscapeUI = new Dictionary<Type, Queue<UILandscapeItemBase>>();

    private void OnEnable()
    {
        UpdateSubscribedItemPositions();
    }

    // Update is called once per frame
    private void Update()
    {
        // With no PinchZoom present, positions are refreshed only on enable and on each subscribe.
        if (GameMaster.PinchZoom != null)
        {
            UpdateSubscribedItemPositions();
        }
    }

    public void UpdateSubscribedItemPositions()
    {
        // Walks every type's list, so one call refreshes all active widgets, not only one kind.
        foreach (var list in usedLandscapeUI.Values)
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].UpdateItem();
            }
        }
    }

    public T SubscribeItem <T>(UILandscapeItemBase.UILandscapeInitData _subscriber) where T : UILandscapeItemBase
    {
        subscribedTransforms.Add(_subscriber);

        // The cast holds because pools are keyed by typeof(T), so anything dequeued for T was
        // created for T.
        T uiObject = (T)GetLandscapeItemUI<T>();
        GetUsedList<T>().Add(uiObject);

        // Init runs before activation so the widget is set up with this subscriber's data when it
        // becomes visible.
        uiObject.Init(_subscriber);
        uiObject.gameObject.SetActive(true);
        // Refreshes every active widget, including the new one, so it is placed before the next
        // frame.
        UpdateSubscribedItemPositions();

        return uiObject;
    }

    public void UnsubscribeItem<T>(UILandscapeItemBase.UILandscapeInitData _subscriber, T _uiObject)  where T : UILandscapeItemBase
    {
        subscribedTransforms.Remove(_subscriber);
        // List.Remove matches by reference; if the widget is not in the list, nothing is removed.
        GetUsedList<T>().Remove(_uiObject);
        // A destroyed item is not queued, so it is never dequeued again.
        if (_uiObject)
        {
            GetUnusedQueue<T>().Enqueue(_uiObject);
            _uiObject.gameObject.SetActive(false);
        }
    }

    private List<UILandscapeItemBase> GetUsedList<T>() where T : UILandscapeItemBase
    {
        // Creates the list the first time a type is used, so callers never get null.
        if (!usedLandscapeUI.TryGetValue(typeof(T), out List<UILandscapeItemBase> uiItems))
        {
            usedLandscapeUI.Add(typeof(T), new List<UILandscapeItemBase>());
            uiItems = usedLandscapeUI[typeof(T)];
        }
        return uiItems;
    }

    private Queue<UILandscapeItemBase> GetUnusedQueue<T>() where T : UILandscapeItemBase
    {
        if (!unusedLandscapeUI.TryGetValue(typeof(T), out Queue<UILandscapeItemBase> uiItems))
        {
            unusedLandscapeUI.Add(typeof(T), new Queue<UILandscapeItemBase>());
            uiItems = unusedLandscapeUI[typeof(T)];
        }
        return uiItems;
    }

    /// <summary>
    /// Reuses the oldest queued widget first and instantiates only when the queue for T is empty.
    /// </summary>
    private UILandscapeItemBase GetLandscapeItemUI<T>() where T : UILandscapeItemBase
    {
        var unused = GetUnusedQueue<T>();
        if(unused.Count > 0)
        {
            return unused.Dequeue();
        }

        return CreateNewLandscapeItemUI<T>();
    }

    private UILandscapeItemBase CreateNewLandscapeItemUI<T>() where T : UILandscapeItemBase
    {
        UILandscapeItemBase uiObject = null;

        // Each check compares exact types, so only these six types are matched. Each instance is
        // created at the origin with identity rotation, as a child of this object.
        if (typeof(T) == typeof(UILandscapeItemPlot))
        {
            uiObject = Instantiate(UILandscapeItemPlotPrefab.gameObject, Consts.Vec3Zero, Consts.identity, transform).GetComponent<UILandscapeItemBase>();
        }

        if (typeof(T) == typeof(UILandscapeMoneyGenerator))
        {
            uiObject = Instantiate(UILandscapeItemMoneyGeneratorPrefab.gameObject, Consts.Vec3Zero, Consts.identity, transform).GetComponent<UILandscapeItemBase>();
        }

        if (typeof(T) == typeof(UILandscapeItemHatchimal))
        {
            uiObject = Instantiate(UILandscapeItemHatchimalPrefab.gameObject, Consts.Vec3Zero, Consts.identity, transform).GetComponent<UILandscapeItemBase>();
        }

        if(typeof(T) == typeof(UILandscapeItemProgressBar))
        {
            uiObject = Instantiate(UILandscapeItemProgressBarPrefab.gameObject, Consts.Vec3Zero, Consts.identity, transform).GetComponent<UILandscapeItemBase>();
        }

        if (typeof(T) == typeof(UILandscapeItemAwaitingComplete))
        {
            uiObject = Instantiate(UILandscapeItemAwaitingCompletePrefab.gameObject, Consts.Vec3Zero, Consts.identity, transform).GetComponent<UILandscapeItemAwaitingComplete>();
        }

        if(typeof(T) == typeof(UILandscapeItemGiggleTree))
        {
            uiObject = Instantiate(UILandscapeItemGiggleTreePrefab.gameObject, Consts.Vec3Zero, Consts.identity, transform).GetComponent<UILandscapeItemBase>();
        }

        // Uses Unity's object truth test, so any T outside the six listed types throws here.
        if (!uiObject)
        {
            throw new UnityException("uiObject is NULL! No prefab Instantiate available for " + typeof(T) + " in CreateNewLandscapeItemUI() ");
        }

        return uiObject;
    }
}
