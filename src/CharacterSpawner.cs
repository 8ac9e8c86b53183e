/*
 * On each enable, compares the placement manager's environment with the one last seen. Only on a
 * change does it destroy the previous character and instantiate the indoor or outdoor prefab as a
 * child; any other environment leaves no character.
 */
using UnityEngine;

public class CharacterSpawner : MonoBehaviour {
    [SerializeField]
    GameObject indoorPrefab;
    [SerializeField]
    GameObject outdoorPrefab;

    GameObject currentCharacter;
    EnvironmentTypes currentEnvironment = EnvironmentTypes.NA;

    private void OnEnable() {
        EnvironmentTypes oldEnv = currentEnvironment;
        currentEnvironment = GameMaster.PlacementManager.CurrentEnvironmentType;

        if (oldEnv != currentEnvironment) {
            if (currentCharacter) {
                Destroy(currentCharacter);
            }

            switch (currentEnvironment) {
                case EnvironmentTypes.Indoor:
                    currentCharacter = Instantiate(indoorPrefab, transform);
                    break;
                case EnvironmentTypes.Outdoor:
                    currentCharacter = Instantiate(outdoorPrefab, transform);
                    break;
                default:
                    break;
            }
        }
    }

}
