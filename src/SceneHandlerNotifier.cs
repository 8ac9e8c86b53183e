using UnityEngine;

public class SceneHandlerNotifier : MonoBehaviour {
    /// <summary>
    /// Picked in the inspector; used by LoadScene.
    /// </summary>
    [SerializeField] SceneHandlingManager.Scenes loadingScene;

    /// <summary>
    /// Loads the scene chosen in the inspector
    /// </summary>
	public void LoadScene()
    {
        // Can be bound to a UI event in the inspector, since it takes no arguments.
        SceneHandlingManager.SwitchToScene(loadingScene);
    }
}
