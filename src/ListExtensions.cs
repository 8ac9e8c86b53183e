/*
 * Shuffles any IList<T> in place, walking from the last index down and swapping each slot with a
 * random slot at or below it.
 */
using System.Collections.Generic;

public static class ListExtensions
{
    /// <summary>
    /// Shuffles in place (Fisher-Yates) with UnityEngine.Random.
    /// </summary>
    public static void Shuffle<T>(this IList<T> _list)
    {
        for (int i = _list.Count - 1; i > 0; i--)
        {
            // Range excludes its int max, so i + 1 lets j equal i; lists of zero or one item skip
            // the loop.
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = _list[i];
            _list[i] = _list[j];
            _list[j] = swap;
        }
    }
}
