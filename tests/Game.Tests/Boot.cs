using System;
using System.Linq;
using System.Reflection;
using PlayFab.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Shared steps for the tests that start from a booted game: launch the app with the start's scenes
/// (start/BaseScene.cs registers them), create a world or resume the remembered one, and run to the
/// main menu.
/// </summary>
public static class Boot
{
    /// <summary>
    /// A launch: the game's static state as a new process has it, then the Base scene (or the
    /// code-test app's, "TestApp") loaded and its first frames run (the title screen is up, with
    /// this version's release notes closed if it showed them).
    /// </summary>
    public static void Launch(string _scene = "Base")
    {
        ResetStatics();
        PlayFabServerStandIn.Reload();
        BaseScene.Register();
        SceneManager.LoadSceneAsync(_scene, LoadSceneMode.Single);
        EngineHost.Run(1f);
        if (Scene.ShownPopup(Popup.PopupIDs.ReleaseNotes) != null)
            Scene.TapPopup(Popup.PopupIDs.ReleaseNotes);
    }

    /// <summary>Launch, tap to play, create a world, and run to the main menu.</summary>
    public static void NewWorld()
    {
        Launch();
        UIMaster.TitleScreen.OnTapToPlayPressed();
        UIMaster.TitleScreen.CreateNewWorldPressed();
        RunToMainMenu();
    }

    /// <summary>Launch and tap to play, which resumes the remembered world, and run to the main menu.</summary>
    public static void Resume()
    {
        Launch();
        UIMaster.TitleScreen.OnTapToPlayPressed();
        RunToMainMenu();
    }

    /// <summary>Runs frames until the main menu is up with no loading screen or spinner over it.</summary>
    public static void RunToMainMenu()
    {
        bool reached = EngineHost.RunUntil(() =>
            PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu)
            && !PanelManager.Instance.IsScreenEnabled(PanelID.LoadingScreen)
            && !PanelManager.Instance.IsScreenEnabled(PanelID.SpinningBlocker), 120f);
        Assert.True(reached, "the main menu was not reached");
        EngineHost.Run(1f);
    }

    /// <summary>
    /// Static fields of the game's and the SDK stand-ins' types back to their initial values, as in
    /// a new process (the engine's own state is EngineHost.Reset's): each field is cleared and the
    /// type's static initializer runs again. Types with static readonly fields keep theirs, since
    /// compiled code may hold on to the first values.
    /// </summary>
    public static unsafe void ResetStatics()
    {
        foreach (Type type in typeof(GameMaster).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition || (type.Namespace ?? "").StartsWith("UnityEngine"))
                continue;
            FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => !f.IsLiteral).ToArray();
            if (fields.Length == 0 || fields.Any(f => f.IsInitOnly))
                continue;
            foreach (FieldInfo field in fields)
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            if (type.TypeInitializer != null)
                ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
        }
    }
}
