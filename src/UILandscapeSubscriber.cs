/*
 * Registers one landscape UI icon for the object it sits on with the global landscape interface
 * and keeps a handle to it. The inspector type picks which icon class is requested. Subscribe
 * builds the init data and stores both the returned item and that data, keyed by the concrete
 * class. Unsubscribe hands the same data back when it releases the item. With subscribeOnAwake
 * set, Start subscribes and OnDestroy unsubscribes, so the icon lives as long as this component.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UILandscapeSubscriber : MonoBehaviour
{

    private enum LandscapeObjectType
    {
        /// <summary>
        /// House has no case in either switch, so for House Subscribe returns null and Unsubscribe
        /// does nothing.
        /// </summary>
        House,
        Plot,
        MoneyGenerator,
        Upgradeable,
        AwaitingComplete,
        GiggleTree
    }

    [Header("Settings")]
    [SerializeField]
    private LandscapeObjectType type;

    [SerializeField]
    private bool subscribeOnAwake;

    [Header("Optional")]
    [SerializeField]
    private Transform targetLocator;

    /// <summary>
    /// Falls back to this object's own transform when no locator is assigned.
    /// </summary>
    protected Transform targetTransform { get { return targetLocator ? targetLocator : this.transform; } }

    /// <summary>
    /// Keyed by icon class, so each subscriber holds at most one icon per class. The init data map
    /// uses the same keys, so Unsubscribe can return the data that created the item.
    /// </summary>
    protected Dictionary<System.Type, UILandscapeItemBase> uiLandscapeObjects = new Dictionary<System.Type, UILandscapeItemBase>();
    protected Dictionary<System.Type, UILandscapeItemBase.UILandscapeInitData> uiLandscapeObjectsInitData = new Dictionary<System.Type, UILandscapeItemBase.UILandscapeInitData>();

    /// <summary>
    /// This is a live view of the keys and changes as items are subscribed or removed.
    /// </summary>
    public Dictionary<System.Type, UILandscapeItemBase>.KeyCollection UITypeKeys { get { return uiLandscapeObjects.Keys; } }

    #region Unity Functions

    private void Start()
    {
        if (subscribeOnAwake)
        {
            Subscribe();
        }
    }

    private void OnDestroy ()
    {
        if (subscribeOnAwake)
        {
            Unsubscribe();
        }
    }

    #endregion

    #region UI Utility Functions

    protected UILandscapeItemBase Subscribe()
    {
        // Every icon type but the giggle tree's receives the base init data, not a subclass of it.
        UILandscapeItemBase.UILandscapeInitData initData = new UILandscapeItemBase.UILandscapeInitData
        {
            targetTrans = targetTransform
        };

        switch (type)
        {
            case LandscapeObjectType.Plot:
                return Subscribe<UILandscapeItemPlot>(initData);

            case LandscapeObjectType.MoneyGenerator:
                return Subscribe<UILandscapeMoneyGenerator>(initData);

            case LandscapeObjectType.Upgradeable:
                return Subscribe<UILandscapeItemProgressBar>(initData);
            case LandscapeObjectType.AwaitingComplete:
                return Subscribe<UILandscapeItemAwaitingComplete>(initData);
            case LandscapeObjectType.GiggleTree:
                // GiggleTree Init casts to its own init data type, which carries the upgrader
                // beside this subscriber.
                return Subscribe<UILandscapeItemGiggleTree>(new UILandscapeItemGiggleTree.UILandscapeInitDataGiggleTree { targetTrans = targetTransform, itemUpgrader = GetComponent<ItemUpgrade>() });
        }

        return null;
    }

    protected void Unsubscribe()
    {
        switch (type)
        {
            case LandscapeObjectType.Plot:
                Unsubscribe<UILandscapeItemPlot>();
                break;

            case LandscapeObjectType.MoneyGenerator:
                Unsubscribe<UILandscapeMoneyGenerator>();
                break;

            case LandscapeObjectType.Upgradeable:
                Unsubscribe<UILandscapeItemProgressBar>();
                break;
            case LandscapeObjectType.AwaitingComplete:
                Unsubscribe<UILandscapeItemAwaitingComplete>();
                break;

            case LandscapeObjectType.GiggleTree:
                Unsubscribe<UILandscapeItemGiggleTree>();
                break;
        }
    }

    public T Subscribe<T>(UILandscapeItemBase.UILandscapeInitData _initData) where T : UILandscapeItemBase
    {
        //Cancel If Already Subscribed
        if (uiLandscapeObjects.TryGetValue(typeof(T), out UILandscapeItemBase tempUIChat))
        {
            // The new _initData is ignored here, and the data from the first subscription stays
            // stored.
            return (T)tempUIChat;
        }


        //Create If New
        uiLandscapeObjectsInitData[typeof(T)] = _initData;
        // The interface result is stored as the base class and cast back to T on return, so it
        // must be a T.
        uiLandscapeObjects[typeof(T)] = (UILandscapeItemBase)UIMaster.UILandscapeInterface.SubscribeItem<T>(_initData);
        return (T)uiLandscapeObjects[typeof(T)];
    }

    public void Unsubscribe<T>() where T : UILandscapeItemBase
    {
        // The interface is told only when both maps hold the key. Either way both entries end up
        // removed, leaving neither map with the key.
        if (uiLandscapeObjects.ContainsKey(typeof(T)) && uiLandscapeObjectsInitData.ContainsKey(typeof(T)))
        {
            UIMaster.UILandscapeInterface.UnsubscribeItem(uiLandscapeObjectsInitData[typeof(T)], (T)uiLandscapeObjects[typeof(T)]);
        }

        uiLandscapeObjectsInitData[typeof(T)] = null;
        uiLandscapeObjects[typeof(T)] = null;

        uiLandscapeObjectsInitData.Remove(typeof(T));
        uiLandscapeObjects.Remove(typeof(T));
    }

    public T GetUIItem<T>() where T : UILandscapeItemBase
    {
        // Returns null when no icon of class T is subscribed.
        if (uiLandscapeObjects.ContainsKey(typeof(T)))
        {
            return (T)uiLandscapeObjects[typeof(T)];
        }

        return null;
    }

    /// <summary>
    /// Does the same lookup with a runtime Type, matching the keys in UITypeKeys.
    /// </summary>
    public UILandscapeItemBase GetUIItem (Type _type)
    {
        if (uiLandscapeObjects.ContainsKey(_type))
        {
            return uiLandscapeObjects[_type];
        }

        return null;
    }

    #endregion
}
