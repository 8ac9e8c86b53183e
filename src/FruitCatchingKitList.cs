/*
 * Asset holding four difficulty pools of kits, from which GetRandomKit returns one uniformly at
 * random for the requested type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "KitDataList", menuName = "ScriptableFruitCatchingKitList", order = 1)]
public class FruitCatchingKitList : ScriptableObject
{
	public enum FruitKitType { Easy, Medium, Hard, Bonus }

    [SerializeField]
    private FruitCatchingKit[] listDataEasy;
    [SerializeField]
    private FruitCatchingKit[] listDataMedium;
    [SerializeField]
    private FruitCatchingKit[] listDataHard;
	[SerializeField]
	private FruitCatchingKit[] listDataBonus;

	public FruitCatchingKit GetRandomKit(FruitKitType _type)
	{
		switch (_type)
		{
			case FruitKitType.Easy:
				// The int Random.Range excludes its maximum, so the index runs from 0 to Length
				// minus 1; each pool needs at least one kit.
				return listDataEasy[Random.Range(0, listDataEasy.Length)]; 
			case FruitKitType.Medium:
				return listDataMedium[Random.Range(0, listDataMedium.Length)];
			case FruitKitType.Hard:
				return listDataHard[Random.Range(0, listDataHard.Length)];
			case FruitKitType.Bonus:
				return listDataBonus[Random.Range(0, listDataBonus.Length)];
		}

		// Reached only for a value outside the four named types.
		return null;
	}
}
