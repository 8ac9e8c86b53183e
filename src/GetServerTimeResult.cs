/*
 * Serializable container for one server time value held as a long.
 */
using UnityEngine;

[System.Serializable]
public class GetServerTimeResult
{
    public long serverTime;
}
