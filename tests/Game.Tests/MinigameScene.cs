using UnityEngine;

/// <summary>
/// The minigame tests' steps: a minigame loaded as the select screen does, and taps seen through
/// the game's camera.
/// </summary>
public static class MinigameScene
{
    // ---- the player's side ----

    /// <summary>A tap at a world point, seen through the game's camera: press for a frame, release for a frame.</summary>
    public static void Tap(Vector3 world)
    {
        Press(world);
        Release(world);
    }

    public static void Press(Vector3 world)
    {
        Input.SetMouse(GameMaster.ActiveCamera.WorldToScreenPoint(world), true);
        EngineHost.Step();
    }

    public static void Release(Vector3 world)
    {
        Input.SetMouse(GameMaster.ActiveCamera.WorldToScreenPoint(world), false);
        EngineHost.Step();
    }

    /// <summary>Loads the minigame as the select screen does and runs until it shows its start screen.</summary>
    public static T Load<T>(MinigameTypes type) where T : MinigameBase
    {
        MinigameManager.LoadAndPlayMinigame(type);
        Xunit.Assert.True(EngineHost.RunUntil(() => MinigameManager.CurrentState == MinigameStates.PreBegin
            && !PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen), 10f), "the minigame did not load");
        return (T)MinigameManager.CurrentMinigameBase;
    }
}
