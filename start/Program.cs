using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: registers the scenes (start/BaseScene.cs), loads the Base scene (or, with the
/// argument `testapp`, the code-test app's), runs frames, and passes the player's input on as a
/// device would, one line of standard input at a time:
///   Type.Method [args]   a button's call on the live component of that type (Type#N: the Nth),
///                        or a public static method of a type that is no component
///   press NAME           a tap on the active button whose object is named NAME
///   down X Y [X Y ...]   fingers put down (or moved) at these screen points, for one frame
///   move X Y [X Y ...]   the fingers moved to these points, for one frame
///   up                   the fingers lifted
///   drag X1 Y1 X2 Y2     a finger put down at the first point, moved to the second and lifted
///   key NAME             a key (KeyCode) pressed for one frame, such as Escape
///   tilt X               the device tilted: the accelerometer's x, in g
///   camera TEXT          TEXT held up before the phone's camera (no TEXT: nothing)
///   wait S               S seconds pass (on the clock too)
/// At the end of input the application quits.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        BaseScene.Register();
        EngineHost.BeforeUpdate += ReportScreens;
        if (args.Contains("testapp"))
            EngineHost.BeforeUpdate += ReportTestApp;
        SceneManager.LoadSceneAsync(args.Contains("testapp") ? "TestApp" : "Base", LoadSceneMode.Single);
        Settle();

        string line;
        while ((line = Console.ReadLine()) != null && !EngineHost.QuitRequested)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string[] rest = parts.Skip(1).ToArray();
            switch (parts[0])
            {
                case "wait":
                    // The game's building, upgrade and coin timers read the clock, so the seconds
                    // pass in real time too.
                    DateTime until = DateTime.UtcNow.AddSeconds(Number(rest[0]));
                    EngineHost.Run(Number(rest[0]));
                    if (until > DateTime.UtcNow)
                        System.Threading.Thread.Sleep(until - DateTime.UtcNow);
                    break;
                case "press":
                    Press(string.Join(" ", rest));
                    break;
                case "down":
                case "move":
                    // The finger stays on the screen: one frame, so that a hold lasts as long as
                    // the waits that follow.
                    Fingers(rest);
                    continue;
                case "up":
                    Fingers(rest);
                    break;
                case "drag":
                    Drag(new Vector2(Number(rest[0]), Number(rest[1])), new Vector2(Number(rest[2]), Number(rest[3])));
                    break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest[0]);
                    UnityEngine.Input.SetKey(key, true);
                    EngineHost.Step();
                    UnityEngine.Input.SetKey(key, false);
                    break;
                case "tilt":
                    UnityEngine.Input.SetAcceleration(new Vector3(Number(rest[0]), 0f, 0f));
                    break;
                case "camera":
                    WebCamTexture.HoldUp(line.Substring("camera".Length).Trim());
                    break;
                default:
                    Tap(parts[0], rest);
                    break;
            }
            Settle();
        }

        EngineHost.Quit();
        Console.WriteLine(Debug.ErrorCount == 0 ? "Quit." : "Quit, with " + Debug.ErrorCount + " error(s) logged.");
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    // ---- the player's input ----

    /// <summary>
    /// Invokes the public method on the first live component of the type (Type#N: the Nth, from
    /// 1), or else the public static method of the game's type of that name; a result is printed.
    /// </summary>
    static void Tap(string call, string[] args)
    {
        int dot = call.LastIndexOf('.');
        string typeName = dot > 0 ? call.Substring(0, dot) : call;
        string methodName = call.Substring(dot + 1);
        int hash = typeName.IndexOf('#');
        int index = hash > 0 ? int.Parse(typeName.Substring(hash + 1)) : 1;
        typeName = hash > 0 ? typeName.Substring(0, hash) : typeName;

        MonoBehaviour target = LiveComponents().Where(c => c.GetType().Name == typeName).Skip(index - 1).FirstOrDefault();
        Type type = target != null ? target.GetType()
            : typeof(GameMaster).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && !typeof(Component).IsAssignableFrom(t));
        if (type == null)
        {
            Console.WriteLine("  no live " + typeName + (index > 1 ? " #" + index : ""));
            return;
        }
        MethodInfo method = type.GetMethods(target != null ? BindingFlags.Instance | BindingFlags.Public : BindingFlags.Static | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
        if (method == null)
        {
            Console.WriteLine("  " + typeName + " has no public " + (target == null ? "static " : "") + methodName + " taking " + args.Length + " argument(s)");
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        try
        {
            object result = method.Invoke(target, values);
            if (method.ReturnType != typeof(void))
                Console.WriteLine("  = " + result);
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

    /// <summary>
    /// A tap on the active button of that name (of two on different screens, the one on the
    /// screen drawn on top, the later in the hierarchy; on one screen, the first): the button
    /// under the pointer, a finger on it for a frame (at the screen's bottom left corner, as
    /// nothing is laid out) and lifted for a frame, then its onClick, as the event system sends
    /// it, if it is still active and interactable.
    /// </summary>
    static void Press(string name)
    {
        List<Button> named = LiveComponents<Button>().Where(b => b.gameObject.activeInHierarchy && b.gameObject.name == name).ToList();
        Transform top = named.Count > 0 ? ScreenOf(named[named.Count - 1]) : null;
        Button button = named.FirstOrDefault(b => ScreenOf(b) == top);
        if (button == null)
        {
            Console.WriteLine("  no active button " + name);
            return;
        }
        GraphicRaycaster.UnderPointer = button.gameObject;
        Fingers(new[] { "0", "0" });
        Fingers(new string[0]);
        if (!button.gameObject.activeInHierarchy || !button.interactable)
            Console.WriteLine("  " + name + " is not interactable");
        else
        {
            // The event system logs a handler's exception and goes on.
            try { button.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
        GraphicRaycaster.UnderPointer = null;
    }

    /// <summary>The screen a button is on: its ancestor just under the scene's root (the canvas).</summary>
    static Transform ScreenOf(Component _button)
    {
        Transform t = _button.transform;
        while (t.parent != null && t.parent.parent != null)
            t = t.parent;
        return t;
    }

    /// <summary>The fingers on the screen now, at these x y pairs of screen points (none: lifted), then a frame.</summary>
    static void Fingers(string[] coordinates)
    {
        Touch[] touches = new Touch[coordinates.Length / 2];
        for (int i = 0; i < touches.Length; i++)
            touches[i] = new Touch { fingerId = i, position = new Vector2(Number(coordinates[2 * i]), Number(coordinates[2 * i + 1])) };
        UnityEngine.Input.SetTouches(touches);
        EngineHost.Step();
    }

    /// <summary>A finger put down, moved over ten frames to the other point, and lifted.</summary>
    static void Drag(Vector2 from, Vector2 to)
    {
        const int steps = 10;
        for (int i = 0; i <= steps; i++)
        {
            UnityEngine.Input.SetTouches(new Touch { fingerId = 0, position = from + (to - from) * ((float)i / steps) });
            EngineHost.Step();
        }
        UnityEngine.Input.SetTouches();
        EngineHost.Step();
    }

    /// <summary>The scripts of the loaded scenes (not the inactive prefab holders), active ones first.</summary>
    static IEnumerable<MonoBehaviour> LiveComponents()
    {
        return LiveComponents<MonoBehaviour>().OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1);
    }

    static IEnumerable<T> LiveComponents<T>() where T : Component
    {
        List<T> all = new List<T>();
        foreach (string name in Enum.GetNames(typeof(SceneHandlingManager.Scenes)).Append("TestApp"))
        {
            Scene scene = SceneManager.GetSceneByName(name);
            if (scene.IsValid())
                foreach (GameObject root in scene.GetRootGameObjects())
                    if (root.activeSelf)
                        all.AddRange(root.GetComponentsInChildren<T>(true));
        }
        return all;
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

    /// <summary>The popup showing, with its message: "Popups (YesNo: ...)".</summary>
    static string ShownPopup()
    {
        Popup popup = UIMaster.PopupManager.GetComponentsInChildren<Popup>().FirstOrDefault();
        Text message = popup == null ? null : popup.GetComponentsInChildren<Text>().FirstOrDefault(t => t.name == "Message");
        return popup == null ? "Popups" : "Popups (" + popup.popupId + (message != null && message.text != "" ? ": " + message.text.Replace('\n', ' ').Trim() : "") + ")";
    }

    static string lastApp = "";

    /// <summary>
    /// The code-test app's screens (plain objects under UI_TestApp) shown, with their texts,
    /// printed when they change: "[app: Results (ABC123, Name, ...)]".
    /// </summary>
    static void ReportTestApp()
    {
        UI_TestApp app = LiveComponents<UI_TestApp>().FirstOrDefault();
        if (app == null)
            return;
        string shown = string.Join(", ", app.transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t =>
        {
            string[] texts = t.GetComponentsInChildren<Text>().Select(x => x.text)
                .Concat(t.GetComponentsInChildren<TMPro.TMP_Text>().Select(x => x.text))
                .Where(x => !string.IsNullOrEmpty(x)).Select(x => x.Replace('\n', ' ').Trim()).ToArray();
            return t.name + (texts.Length > 0 ? " (" + string.Join(", ", texts) + ")" : "");
        }));
        if (shown != lastApp)
        {
            lastApp = shown;
            Console.WriteLine("[app: " + shown + "]");
        }
    }

    /// <summary>Prints the screens that are shown when they change.</summary>
    static void ReportScreens()
    {
        PanelManager panels = PanelManager.Instance;
        if (panels == null || panels.panels == null)
            return;
        string screens = string.Join(", ", panels.panels.Where(p => p != null && p.IsEnabled && p.gameObject.activeInHierarchy).Select(p => p.id == PanelID.Popups ? ShownPopup() : p.id.ToString()));
        if (screens != lastScreens)
        {
            lastScreens = screens;
            Console.WriteLine("[screens: " + screens + "]");
        }
    }
}
