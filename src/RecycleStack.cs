using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of one prefab: recycled objects are switched off and handed out again before
/// new ones are made. The caller parents them.
/// </summary>
public class RecycleStack
{
    private readonly Stack<GameObject> pool = new Stack<GameObject>();

    public GameObject RetrieveOrCreate(GameObject _prefab, bool _setActive = true)
    {
        GameObject item = null;
        // Objects destroyed while pooled compare equal to null and are dropped.
        while (item == null && pool.Count > 0)
        {
            item = pool.Pop();
        }
        if (item == null)
        {
            item = Object.Instantiate(_prefab);
        }
        item.SetActive(_setActive);
        return item;
    }

    public void Recycle(GameObject _item)
    {
        if (_item == null)
        {
            return;
        }
        _item.SetActive(false);
        pool.Push(_item);
    }
}
