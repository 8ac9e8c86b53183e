using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PlayFab.Server;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static BaseScene;

/// <summary>
/// What the tests' scene builders and steps share, beside the Base scene's own helpers (Add, Child,
/// Set, Field, Label, Button, NewPopup of start/BaseScene.cs): screens and popups added to the
/// booted Base scene, the prefab holder, fields read, the popup showing and its buttons, the
/// player's taps, and the player's world on the server.
/// </summary>
public static class Scene
{
    // ---- building ----

    /// <summary>A screen under the canvas, off, known to PanelManager by its id.</summary>
    public static GameObject Panel(PanelID _id)
    {
        GameObject go = BaseScene.Panel(_id, UIMaster.CanvasRectTransform, false);
        PanelManager manager = PanelManager.Instance;
        if (manager.panels.Length <= (int)_id)
            Array.Resize(ref manager.panels, (int)_id + 1);
        manager.panels[(int)_id] = go.GetComponent<Panel>();
        return go;
    }

    /// <summary>A popup beside the Base scene's, off until shown.</summary>
    public static T AddPopup<T>(Popup.PopupIDs _id) where T : Popup
    {
        return NewPopup<T>(_id, UIMaster.PopupManager.transform);
    }

    static Transform prefabs;

    /// <summary>
    /// An inactive holder in the Base scene, so that prefabs made here never run and outlive the
    /// world scenes, as assets.
    /// </summary>
    public static Transform Prefabs
    {
        get
        {
            if (!prefabs)
                prefabs = Child("TestPrefabs", GameMaster.instance != null ? GameMaster.instance.transform : null, false).transform;
            return prefabs;
        }
    }

    /// <summary>A prefab: the component on an object of the prefab holder.</summary>
    public static T Prefab<T>(string _name) where T : Component
    {
        return Add<T>(Child(_name, Prefabs));
    }

    /// <summary>The settings screen (PanelID.Settings), off until the panel is enabled.</summary>
    public static UI_Settings Settings()
    {
        GameObject go = Panel(PanelID.Settings);
        UI_Settings settings = go.AddComponent<UI_Settings>();
        Set(settings, "demoWorldButton", Child("DemoWorld", go.transform));
        Set(settings, "musicMutedHierarchy", Child("MusicMuted", go.transform));
        Set(settings, "sfxMutedHierarchy", Child("SfxMuted", go.transform));
        Set(settings, "hapticsMutedHierarchy", Child("HapticsMuted", go.transform));
        Set(settings, "hapticsButton", Button("Haptics", go.transform));
        return settings;
    }

    /// <summary>
    /// Fills the serialized object references of a game script that are still empty with child
    /// objects, as its prefab would hold them: objects, transforms, labels, texts, buttons,
    /// renderers and the other components (not cameras), and those of its serialized plain classes;
    /// the game's scripts made are filled in turn, _depth levels down.
    /// </summary>
    public static void Wire(object _target, int _depth = 0, Transform _parent = null, string _prefix = "")
    {
        _parent ??= ((Component)_target).transform;
        for (Type t = _target.GetType(); t.Namespace == null; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    continue;
                object value = f.GetValue(_target);
                string name = _prefix + f.Name;
                Type type = f.FieldType;
                if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
                {
                    if (value != null && type.IsClass && type.IsSerializable && type.Assembly == typeof(GameMaster).Assembly)
                        Wire(value, _depth, _parent, name + ".");
                    continue;
                }
                if (value is UnityEngine.Object o && o)
                    continue;
                type = type == typeof(UILocLabelBase) ? typeof(UILocLabelText) : type == typeof(TMP_Text) ? typeof(TextMeshProUGUI)
                    : type == typeof(Renderer) ? typeof(MeshRenderer) : type;
                if (type == typeof(GameObject))
                    f.SetValue(_target, Child(name, _parent));
                else if (type == typeof(Transform))
                    f.SetValue(_target, Child(name, _parent).transform);
                else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Camera))
                {
                    GameObject go = Child(name, _parent);
                    if (type == typeof(UILocLabelText))
                        Add<Text>(go);
                    Component c = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
                    if (c is Renderer r)
                        r.sharedMaterial = Resources.Load<Material>("World/Default");
                    f.SetValue(_target, c);
                    if (_depth > 0 && c is MonoBehaviour mb && mb.GetType().Namespace == null)
                        Wire(mb, _depth - 1);
                }
            }
        }
    }

    /// <summary>A paged list of buttons made from the prefab, with its page turner and dots.</summary>
    public static UI_ScrollPages Pages(GameObject _buttonPrefab, Transform _parent)
    {
        GameObject go = Child("Pages", _parent, false);
        UI_ScrollPages pages = Add<UI_ScrollPages>(go);
        GameObject container = Child("Buttons", go.transform);
        UI_InvButtonCntr turner = Add<UI_InvButtonCntr>(container);
        Set(turner, "anim", Add<Animator>(container));
        Set(pages, "buttonContainerController", turner);
        Set(pages, "buttonPrefab", _buttonPrefab);
        Set(pages, "buttonParent", container.transform);
        Set(pages, "prevPageButton", Add<Button>(Child("Prev", go.transform)));
        Set(pages, "nextPageButton", Add<Button>(Child("Next", go.transform)));
        Set(pages, "paginatorContainer", Child("Dots", go.transform).transform);
        GameObject dot = Child("Dot", Prefabs);
        UI_PageButton dotScript = Add<UI_PageButton>(dot);
        Set(dotScript, "currentRoot", Child("Current", dot.transform));
        Set(dotScript, "notCurrentRoot", Child("NotCurrent", dot.transform));
        Set(pages, "paginatorDotPrefab", dotScript);
        go.SetActive(true);
        return pages;
    }

    // ---- reading ----

    /// <summary>Reads a field the screen shows or the game keeps, private or inherited.</summary>
    public static T Get<T>(object _target, string _field)
    {
        return (T)Field(_target, _field).GetValue(_target);
    }

    public static string Text(UILocLabelBase _label)
    {
        return _label.GetComponent<Text>().text;
    }

    /// <summary>The object at a path of child names under _root ("Story/Story0/Label").</summary>
    public static GameObject Find(Component _root, string _path)
    {
        Transform t = _root.transform;
        foreach (string name in _path.Split('/'))
            t = t.Cast<Transform>().First(c => c.name == name);
        return t.gameObject;
    }

    /// <summary>What the stand-ins logged (Debug.Log: what a person would see or feel) while _action ran.</summary>
    public static string Logged(Action _action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { _action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    // ---- popups ----

    /// <summary>The popup showing now (if _id is given, only that one), or null.</summary>
    public static Popup ShownPopup(Popup.PopupIDs? _id = null)
    {
        Popup popup = UIMaster.PopupManager.GetComponentsInChildren<Popup>(true).FirstOrDefault(p => p.gameObject.activeSelf);
        return popup != null && (_id == null || popup.popupId == _id) ? popup : null;
    }

    /// <summary>Taps a button (confirmButton, gemsButton, cancelButton) of the popup showing now (with this id, if given).</summary>
    public static void TapPopup(Popup.PopupIDs? _id = null, string _button = "confirmButton")
    {
        Popup popup = ShownPopup(_id);
        Assert.True(popup != null, "popup " + _id + " is not showing");
        Get<Popup.PopupButtonData>(popup, _button).button.onClick.Invoke();
    }

    /// <summary>The message row of the popup showing now, or None.</summary>
    public static LocIDs PopupMessage()
    {
        Popup popup = ShownPopup();
        return popup == null ? LocIDs.None : (LocIDs)Get<UILocLabelBase>(popup, "messageText").csvLineNo;
    }

    // ---- the player's taps ----

    /// <summary>Types a birth year on the parental gate's keypad, a digit a tap.</summary>
    public static void EnterYear(int _year)
    {
        foreach (char digit in _year.ToString("0000"))
            UIMaster.ParentalGate.OnDigitButtonPressed(digit - '0');
    }

    /// <summary>A tap on the screen (press, a frame, release, a frame).</summary>
    public static void TapScreen()
    {
        Input.SetMouse(new Vector3(10, 10, 0), true);
        EngineHost.Step();
        Input.SetMouse(new Vector3(10, 10, 0), false);
        EngineHost.Step();
    }

    // ---- the player's world on the server ----

    public static string WorldId => GameMaster.PlayFabManager.LoginDetails.worldId;

    /// <summary>The server's record of this world's player, fetched again.</summary>
    public static ServerPlayer Server => PlayFabServerStandIn.FindPlayer(WorldId);

    /// <summary>The events waiting in PlayFabManager's queue.</summary>
    public static List<PlayFabEvent> QueuedEvents => Get<List<PlayFabEvent>>(GameMaster.PlayFabManager, "events");

    /// <summary>The queued events sent now, as a save sends them, and the server's answer taken in.</summary>
    public static void Sync()
    {
        bool pushed = false;
        GameMaster.PlayFabManager.PushAllEvents(r => pushed = true);
        Assert.True(EngineHost.RunUntil(() => pushed, 5f));
    }

    /// <summary>The items granted on the server (as paid purchases), then the inventory refreshed from it.</summary>
    public static void Give(params string[] _itemIds)
    {
        foreach (string id in _itemIds)
            PlayFabServerStandIn.GrantPaidPurchase(WorldId, id);
        GameMaster.InventoryManager.RefreshInventory(false);
        EngineHost.Run(0.2f);
    }
}
