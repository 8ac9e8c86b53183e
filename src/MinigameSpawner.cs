/*
 * Builds the current minigame when the scene wakes. It loads the Resources path at the index given
 * by CurrentMinigame's enum value, so the array order must follow the enum. It parents the result
 * here and picks the active camera. Init runs last, after the camera is chosen.
 */
using UnityEngine;

public class MinigameSpawner : MonoBehaviour
{
    public Camera minigameCamera;
    public string[] minigamePrefabDirs;

    private MinigameBase minigameObject;
      
    private void Awake()
    {
        minigameObject = (Instantiate(Resources.Load(minigamePrefabDirs[(int)MinigameManager.CurrentMinigame])) as GameObject).GetComponent<MinigameBase>();
        minigameObject.transform.SetParent(transform, false);

        GameMaster.ActiveCamera = minigameCamera;
        if (minigameObject.OverrideCamera)
        {
            minigameCamera.gameObject.SetActive(false);
            GameMaster.ActiveCamera = minigameObject.OverrideCamera;
        }

        minigameObject.Init();
    }
}
