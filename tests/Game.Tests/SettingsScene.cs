using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the settings tests need beyond the Base scene, built as the main menu's scene holds it:
/// the settings screen, the parental gate, the text popups and loose labels and buttons.
/// </summary>
public static class SettingsScene
{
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

    /// <summary>The birth-year gate (PanelID.ParentalGate) with its four digits, wired to UIMaster.</summary>
    public static UI_ParentalGate ParentalGate()
    {
        GameObject go = Panel(PanelID.ParentalGate);
        UI_ParentalGate gate = go.AddComponent<UI_ParentalGate>();
        Set(gate, "anim", go.AddComponent<Animator>());
        Set(gate, "closeButton", Button("Close", go.transform));
        UILocLabelBase[] digits = new UILocLabelBase[4];
        for (int i = 0; i < digits.Length; i++)
            digits[i] = Label("Digit" + i, go.transform);
        Set(gate, "digitLabels", digits);
        Set(gate, "keypadCanvasGroup", Child("Keypad", go.transform).AddComponent<CanvasGroup>());
        Set(gate, "backspaceButton", Button("Backspace", go.transform));
        Set(UIMaster.instance, "parentalGate", gate);
        return gate;
    }

    /// <summary>The privacy, terms and release notes popups beside the Base scene's popups.</summary>
    public static void TextPopups()
    {
        Transform popups = PanelManager.Instance.popupManager.transform;
        NewPopup<Popup>(Popup.PopupIDs.PrivacyPolicy, popups);
        NewPopup<Popup>(Popup.PopupIDs.TermsOfService, popups);
        NewPopup<Popup_FromTextFile>(Popup.PopupIDs.ReleaseNotes, popups);
    }

    /// <summary>The popup showing now, or null.</summary>
    public static Popup ShownPopup()
    {
        foreach (Popup popup in PanelManager.Instance.popupManager.GetComponentsInChildren<Popup>(true))
            if (popup.gameObject.activeSelf)
                return popup;
        return null;
    }

    /// <summary>Enters a birth year on the gate's keypad, a digit a tap.</summary>
    public static void EnterYear(UI_ParentalGate _gate, int _year)
    {
        foreach (char digit in _year.ToString("0000"))
            _gate.OnDigitButtonPressed(digit - '0');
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

    /// <summary>A label under the canvas (so LocManager refreshes it), showing a row of the string table.</summary>
    public static UILocLabelBase TranslatedLabel(LocIDs _row)
    {
        UILocLabelBase label = Label(_row.ToString(), UIMaster.instance.transform);
        label.csvLineNo = (int)_row;
        label.isTranslated = true;
        return label;
    }

    public static string Text(UILocLabelBase _label)
    {
        return _label.GetComponent<Text>().text;
    }

    public static GameObject Child(string _name, Transform _parent)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent, false);
        return go;
    }

    public static SuperButton Button(string _name, Transform _parent)
    {
        return Child(_name, _parent).AddComponent<SuperButton>();
    }

    /// <summary>Sets a serialized field, private or inherited, as a scene file does.</summary>
    public static void Set(object _target, string _field, object _value)
    {
        Field(_target, _field).SetValue(_target, _value);
    }

    public static T Get<T>(object _target, string _field)
    {
        return (T)Field(_target, _field).GetValue(_target);
    }

    static FieldInfo Field(object _target, string _field)
    {
        for (Type t = _target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
                return f;
        }
        throw new MissingFieldException(_target.GetType().Name, _field);
    }

    /// <summary>An inactive panel under the canvas, known to PanelManager by its id.</summary>
    static GameObject Panel(PanelID _id)
    {
        GameObject go = new GameObject(_id.ToString());
        go.SetActive(false);
        go.transform.SetParent(UIMaster.instance.transform, false);
        Panel panel = go.AddComponent<Panel>();
        panel.id = _id;
        PanelManager panels = PanelManager.Instance;
        if (panels.panels.Length <= (int)_id)
            Array.Resize(ref panels.panels, (int)_id + 1);
        panels.panels[(int)_id] = panel;
        return go;
    }

    static T NewPopup<T>(Popup.PopupIDs _id, Transform _parent) where T : Popup
    {
        GameObject go = Child("Popup" + _id, _parent);
        go.SetActive(false);
        T popup = go.AddComponent<T>();
        popup.popupId = _id;
        Set(popup, "titleText", Label("Title", go.transform));
        Set(popup, "messageText", Label("Message", go.transform));
        return popup;
    }

    static UILocLabelBase Label(string _name, Transform _parent)
    {
        GameObject go = Child(_name, _parent);
        go.AddComponent<Text>();
        return go.AddComponent<UILocLabelText>();
    }
}
