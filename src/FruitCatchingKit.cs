/*
 * Asset holding a fruit speed multiplier and an integer grid sized by kitSize.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "KitData", menuName = "FruitCatchingKit", order = 1)]
public class FruitCatchingKit : ScriptableObject
{
    public float fruitSpeedMultipler = 1f;
    public Vector2Int kitSize = new Vector2Int(8, 8);
    /// <summary>
    /// 64 entries match the default 8 by 8 size; nothing here resizes the array when kitSize
    /// changes.
    /// </summary>
    public int[] fruitKit = new int[8 * 8];
}
