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
/// What the tests' steps share, beside the scene helpers of start/BaseScene.cs (Add, Child, Set,
/// Field, Label, Button): the settings screen, fields read, the popup showing and its buttons, the
/// player's taps, and the player's world on the server.
/// </summary>
public static class Scene
{
    /// <summary>The settings screen (PanelID.Settings) of the Base scene.</summary>
    public static UI_Settings Settings()
    {
        return PanelManager.Instance.panels[(int)PanelID.Settings].GetComponent<UI_Settings>();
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
