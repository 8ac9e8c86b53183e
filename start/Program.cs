using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: loads the Base scene, runs frames, and passes the player's taps on. Each line
/// of standard input is a tap, `Type.Method [args]` (the button's call on the live component of
/// that type), or `wait S` to let S seconds pass. At the end of input the application quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        BaseScene.Register();
        EngineHost.BeforeUpdate += ReportScreens;
        SceneManager.LoadSceneAsync("Base", LoadSceneMode.Single);
        Settle();

        string line;
        while ((line = Console.ReadLine()) != null && !EngineHost.QuitRequested)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts[0] == "wait")
                EngineHost.Run(float.Parse(parts[1], CultureInfo.InvariantCulture));
            else
                Tap(parts[0], parts.Skip(1).ToArray());
            Settle();
        }

        EngineHost.Quit();
        Console.WriteLine(Debug.ErrorCount == 0 ? "Quit." : "Quit, with " + Debug.ErrorCount + " error(s) logged.");
    }

    /// <summary>Invokes the public method on the first live component of the type.</summary>
    static void Tap(string call, string[] args)
    {
        int dot = call.LastIndexOf('.');
        string typeName = dot > 0 ? call.Substring(0, dot) : call;
        string methodName = call.Substring(dot + 1);

        MonoBehaviour target = LiveComponents().FirstOrDefault(c => c.GetType().Name == typeName);
        if (target == null)
        {
            Console.WriteLine("  no live " + typeName);
            return;
        }
        MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
        if (method == null)
        {
            Console.WriteLine("  " + typeName + " has no public " + methodName + " taking " + args.Length + " argument(s)");
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        try
        {
            method.Invoke(target, values);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException ?? e);
        }
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The scripts of the loaded scenes, active ones first.</summary>
    static IEnumerable<MonoBehaviour> LiveComponents()
    {
        List<MonoBehaviour> all = new List<MonoBehaviour>();
        foreach (string name in Enum.GetNames(typeof(SceneHandlingManager.Scenes)))
        {
            Scene scene = SceneManager.GetSceneByName(name);
            if (scene.IsValid())
                foreach (GameObject root in scene.GetRootGameObjects())
                    all.AddRange(root.GetComponentsInChildren<MonoBehaviour>(true));
        }
        return all.OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1);
    }

    // ---- frames ----

    /// <summary>Runs frames until no loading or spinner screen is up a second after the last went (120 tries at most).</summary>
    static void Settle()
    {
        for (int i = 0; i < 120 && !EngineHost.QuitRequested; i++)
        {
            EngineHost.RunUntil(() => !Busy(), 60f);
            EngineHost.Run(1f);
            if (!Busy())
                return;
        }
    }

    static bool Busy()
    {
        PanelManager panels = PanelManager.Instance;
        return panels != null && (panels.IsScreenEnabled(PanelID.LoadingScreen) || panels.IsScreenEnabled(PanelID.SpinningBlocker));
    }

    static string lastScreens = "";

    /// <summary>Prints the screens that are on when they change.</summary>
    static void ReportScreens()
    {
        PanelManager panels = PanelManager.Instance;
        if (panels == null || panels.panels == null)
            return;
        string screens = string.Join(", ", panels.panels.Where(p => p != null && p.IsEnabled).Select(p => p.id));
        if (screens != lastScreens)
        {
            lastScreens = screens;
            Console.WriteLine("[screens: " + screens + "]");
        }
    }
}
