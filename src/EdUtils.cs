using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coroutine and collection helpers.
/// </summary>
public static class EdUtils
{
    /// <summary>
    /// A random element, or default(T) when the list is empty.
    /// </summary>
    public static T GetRandom<T>(this IList<T> _list)
    {
        if (_list == null || _list.Count == 0)
        {
            return default(T);
        }
        return _list[UnityEngine.Random.Range(0, _list.Count)];
    }

    /// <summary>
    /// Coroutine: waits _seconds (scaled time), then runs _action.
    /// </summary>
    public static IEnumerator Delay(float _seconds, Action _action)
    {
        yield return new WaitForSeconds(_seconds);
        _action?.Invoke();
    }

    /// <summary>
    /// Coroutine: waits _seconds (scaled time), ending early on the first frame _condition is true.
    /// </summary>
    public static IEnumerator TimerLoopWithCondition(float _seconds, Func<bool> _condition)
    {
        float timer = 0f;
        while (timer < _seconds && !_condition())
        {
            yield return null;
            timer += Time.deltaTime;
        }
    }
}
