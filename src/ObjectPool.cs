using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of a component's prefab. Items handed out are listed in activeItems and sit
/// under the attach transform; recycled items are switched off and moved under the pool transform
/// (the attach transform if no pool transform is set) until handed out again.
/// </summary>
public class ObjectPool<T> where T : Component
{
    public List<T> activeItems = new List<T>();

    private readonly Stack<T> pooledItems = new Stack<T>();
    private Transform attachTransform;
    private Transform poolTransform;

    public void SetAttachTransform(Transform _attach)
    {
        attachTransform = _attach;
    }

    public void SetPoolTransform(Transform _pool)
    {
        poolTransform = _pool;
    }

    public void SetAttachAndPoolTransform(Transform _transform)
    {
        attachTransform = _transform;
        poolTransform = _transform;
    }

    /// <summary>
    /// A pooled item, or a new copy of _prefab, parented under the attach transform.
    /// </summary>
    /// <param name="_setActive">Whether the item is switched on.</param>
    /// <param name="_worldPositionStays">Passed to SetParent; false keeps the local position,
    /// rotation and scale.</param>
    public T RetrieveOrCreate(T _prefab, bool _setActive = true, bool _worldPositionStays = true)
    {
        T item = null;
        // Objects destroyed while pooled compare equal to null and are dropped.
        while (item == null && pooledItems.Count > 0)
        {
            item = pooledItems.Pop();
        }
        if (item == null)
        {
            item = Object.Instantiate(_prefab);
        }
        if (attachTransform != null)
        {
            item.transform.SetParent(attachTransform, _worldPositionStays);
        }
        item.gameObject.SetActive(_setActive);
        activeItems.Add(item);
        return item;
    }

    /// <summary>
    /// Makes _count switched-off copies of _prefab ready in the pool.
    /// </summary>
    public void Prefill(T _prefab, int _count)
    {
        for (int i = 0; i < _count; i++)
        {
            T item = Object.Instantiate(_prefab);
            Store(item);
        }
    }

    public void Recycle(T _item)
    {
        activeItems.Remove(_item);
        if (_item == null)
        {
            return;
        }
        Store(_item);
    }

    public void RecycleAllActive()
    {
        for (int i = activeItems.Count - 1; i >= 0; i--)
        {
            Recycle(activeItems[i]);
        }
        activeItems.Clear();
    }

    private void Store(T _item)
    {
        _item.gameObject.SetActive(false);
        Transform parent = poolTransform != null ? poolTransform : attachTransform;
        if (parent != null)
        {
            _item.transform.SetParent(parent, false);
        }
        pooledItems.Push(_item);
    }
}
