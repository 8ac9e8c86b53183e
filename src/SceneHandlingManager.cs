/*
 * Drives scene transitions: the Base scene stays resident while one game scene at a time is loaded
 * additively on top of it, through a coroutine that steps a loading screen from 0 to 1. Two static
 * fields, the pending AsyncOperation and the current scene, are shared by the instance coroutine
 * and the static helpers. A load is refused while an operation is pending or when the target is
 * already current. A reset path wipes local and remote save data and reloads Base in Single mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using PlayFab.ClientModels;

/// Manages swapping between scenes.
/// No other script should ever use SceneManager directly.
public class SceneHandlingManager : MonoBehaviour
{
    /// <summary>
    /// Member names are passed through ToString as scene names to SceneManager, so renaming one
    /// changes which scene is loaded or unloaded.
    /// </summary>
    public enum Scenes
    {
        None = -1,
        Base = 0,
        __UNUSED_wasEggHatch = 1,
        Outdoor = 2,
        Interior = 3,
        __UNUSED_wasCodeScanning = 4,
        Minigames = 5,
    }
    private static AsyncOperation asyncOperation;          // Used so that multiple asyncOperations don't happen at once.

    [Header("Defaults")]
    [Tooltip("The first scene to be loaded after Splash Screen")]
    [SerializeField]
    private Scenes firstScene = Scenes.Outdoor;

    private static Scenes currentScene = Scenes.None;     // Current loaded Scene.
    public static Scenes CurrentScene                     // Read only.
    {
        get { return currentScene; }
    }

    private static SceneHandlingManager Instance
    {
        get { return GameMaster.SceneHandlingManager; }
    }

    public void Init()
    {
    }

    public static void SetGlobalOutline(float _outline)
    {
        Shader.SetGlobalFloat("_Global_OutlineVal", _outline);
    }

    public static void ResetGlobalOutline()
    {
        // The per-scene outline comes from global settings; when currentScene has no entry, such
        // as None, the shader value is left as it was.
        GlobalSettings.SceneInfo sceneInfo = DataLoader.GlobalSettings.GetSceneInfo(currentScene);

        if (sceneInfo == null)
        {
            return;
        }

        SetGlobalOutline(sceneInfo.CharacterOutlineGlobal);
    }

    /// Loads the first scene when the game starts
    public void LoadFirstScene(Action _sceneLoadedCallback)
    {
        // Does nothing when firstScene is None; otherwise it only loads if no game scene is
        // current, so a second call logs an error instead of stacking scenes.
        if (firstScene != Scenes.None)
        {
            if (currentScene == Scenes.None)
            {
                LoadScene(firstScene, _sceneLoadedCallback);
            }
            else
            {
                Debug.LogError("Can not load firstScene: '" + firstScene + "' as '" + currentScene + "' is already loaded");
            }
        }
    }

    /// Loads a scene
    public void LoadScene(Scenes _scene, Action _sceneLoadedCallback = null, Scenes _prevScene = Scenes.None)
    {
        // In either early return below, the callback is never invoked, so callers cannot rely on
        // it firing.
        if (asyncOperation != null && !asyncOperation.isDone) //If we are still loading, never reload this scene.
            return;

        if (currentScene == _scene) //Don't do anything if we already load this scene
            return;

        DebugConsole.Clear();
        StartCoroutine(LoadSceneAsync(_scene, _sceneLoadedCallback, _prevScene));
    }

    private IEnumerator LoadSceneAsync(Scenes _scene, Action _sceneLoadedCallback, Scenes _prevScene)
    {
        UIMaster.LoadingScreen.Show(0f);

        yield return new WaitForSeconds(.5f);

        if (currentScene != Scenes.None)
            UnloadScene();

        UIMaster.LoadingScreen.SetProgress(.25f);

        yield return new WaitUntil(() => asyncOperation == null || asyncOperation.isDone);

        GameMaster.instance.CheckDeleteAudioListener();

        // currentScene is set before loading so that ResetGlobalOutline reads the incoming scene's
        // settings, and so that further LoadScene calls for the same scene return early.
        currentScene = _scene;
        ResetGlobalOutline();
        asyncOperation = SceneManager.LoadSceneAsync(currentScene.ToString(), LoadSceneMode.Additive);     //Load scene.

        UIMaster.LoadingScreen.SetProgress(.5f);

        yield return new WaitUntil(() => asyncOperation == null || asyncOperation.isDone);

        UIMaster.LoadingScreen.SetProgress(.75f);

        // Wait until the loading screen has download the world.
        yield return new WaitUntil(() => (GameMaster.PlacementManager == null) || GameMaster.PlacementManager.HasDownloadedWorld());

        UIMaster.LoadingScreen.SetProgress(1f);

        asyncOperation = null;

        // Made active so that objects created later by scripts are placed in the new scene rather
        // than in Base.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(_scene.ToString()));

        // The callback runs while the loading screen is still up, before Hide.
        _sceneLoadedCallback?.Invoke();

        // After hiding, an arrival sound plays only for Interior to Outdoor or Outdoor to
        // Interior; LoadScene defaults _prevScene to None, so callers that omit it get no sound.
        UIMaster.LoadingScreen.Hide();

        // Trigger event if we are transitioning indoors // outdoors //
        if (_prevScene == Scenes.Interior && currentScene == Scenes.Outdoor)
        {
            AudioController.Play("Building_ArriveOutdoor", AudioController.Instance.transform);
        }
        else if (_prevScene == Scenes.Outdoor && currentScene == Scenes.Interior)
        {
            AudioController.Play("Building_ArriveIndoor", AudioController.Instance.transform);
        }
    }

    /// Unloads the currently loaded scene
    public static void UnloadScene()
    {
        if (currentScene != Scenes.None)
        {
            // The unload runs in the background; the field and currentScene are cleared right
            // after, so the next LoadScene is not held back by it.
            asyncOperation = SceneManager.UnloadSceneAsync(currentScene.ToString());
        }

        asyncOperation = null;
        currentScene = Scenes.None;
    }

    /// Unloads a scene by its string name
    public static void UnloadScene(string _stringName)
    {
        // Unlike the overload above, this leaves currentScene unchanged and keeps the operation in
        // the shared field, so LoadScene refuses to start until it finishes.
        asyncOperation = SceneManager.UnloadSceneAsync(_stringName);
    }

    public static void DeleteAndResetGame()
    {
        UIMaster.SpinningBlocker.Show();

        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        GameMaster.InventoryManager.Clear();
        CurrencyManager.DeleteAll();
        GoalSystem.DeleteAll();
        SaveDataHandler.DeleteSaveDataImmediate(SaveDataHandler.CurrentUserAccountName);

        GameMaster.IsRestartingGame = true;

        // On success the login details are cleared and Base is reloaded; on failure, retries start
        // with a count of 0.
        GameMaster.PlayFabManager.DeleteAccount((EmptyPlayFabResult) =>
        {
            GameMaster.PlayFabManager.SetLoginDetails(null);
            ReturnToMenu();
        }, (_error) => FailedToDeleteAcccount(_error, 0));
    }

    static void FailedToDeleteAcccount(HatchiPlayFabError _error, int _count)
    {
        // Retries until the count exceeds 3: failures with counts 0 to 3 each retry, so the server
        // is asked five times in all before the error is shown.
        if (_count > 3) // Display fail popup if deleting fails
        {
            HatchiErrorUtils.DisplayError(_error);
        }
        else // Tries deleting action
        {
            _count++;
            GameMaster.PlayFabManager.DeleteAccount((EmptyPlayFabResult) =>
            {
                GameMaster.PlayFabManager.SetLoginDetails(null);
                ReturnToMenu();
            }, (err) => FailedToDeleteAcccount(err, _count));
        }
    }

    public static void ReturnToMenu()
    {
        UIMaster.LoadingScreen.Show();
        SceneHandlingManager.UnloadScene();
        // Single mode replaces every loaded scene, including Base, with a fresh Base.
        SceneManager.LoadSceneAsync(Scenes.Base.ToString(), LoadSceneMode.Single);
    }

    /// FOR QA ONLY - Call to switch between game scenes from Console.
    public static void SwitchToScene(Scenes _scene)
    {
        // The previous scene is read before UnloadScene resets currentScene to None, which also
        // lets LoadScene reload the scene that was just current.
        Scenes prevScene = currentScene;
        SceneHandlingManager.UnloadScene();
        Instance.LoadScene(_scene, null, prevScene);
    }
}
