using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's screen switcher. panels[i] is the Panel whose PanelID value is i (filled from the
/// Panels under this object when left empty). SwitchToScreen remembers where it came from, so
/// NavigateBack can return there; EnableScreen and DisableScreen just show and hide.
/// </summary>
public class PanelManager : MonoBehaviour
{
    public static PanelManager Instance { get; private set; }

    public Panel[] panels;

    /// <summary>The same object as UIMaster.PopupManager (found under this object when unset).</summary>
    public PopupManager popupManager;

    /// <summary>
    /// One entry per SwitchToScreen still open: the screen left and the screen shown.
    /// </summary>
    private readonly List<KeyValuePair<PanelID, PanelID>> backStack = new List<KeyValuePair<PanelID, PanelID>>();

    /// <summary>
    /// The screens shown, in the order they were last shown; hidden ones are removed.
    /// </summary>
    private readonly List<PanelID> shownOrder = new List<PanelID>();

    private void Awake()
    {
        Instance = this;

        if (popupManager == null)
        {
            PopupManager[] found = GetComponentsInChildren<PopupManager>(true);
            popupManager = found.Length > 0 ? found[0] : null;
        }

        if (panels == null || panels.Length == 0)
        {
            Panel[] found = GetComponentsInChildren<Panel>(true);
            int count = 0;
            for (int i = 0; i < found.Length; i++)
            {
                count = Mathf.Max(count, (int)found[i].id + 1);
            }
            panels = new Panel[count];
            for (int i = 0; i < found.Length; i++)
            {
                if (found[i].id != PanelID.None)
                {
                    panels[(int)found[i].id] = found[i];
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public bool IsScreenEnabled(PanelID _id)
    {
        Panel panel = GetPanel(_id, false);
        return panel != null && panel.IsEnabled;
    }

    public void EnableScreen(PanelID _id)
    {
        Panel panel = GetPanel(_id, true);
        if (panel == null)
        {
            return;
        }
        panel.EnablePanel();
        shownOrder.Remove(_id);
        shownOrder.Add(_id);
    }

    /// <summary>
    /// Showing has no transition, so this is EnableScreen.
    /// </summary>
    public void EnableScreenInstant(PanelID _id)
    {
        EnableScreen(_id);
    }

    /// <summary>
    /// Hides the screen with its transition. A screen hidden this way is no longer one that
    /// NavigateBack returns from.
    /// </summary>
    public void DisableScreen(PanelID _id)
    {
        ForgetSwitchesTo(_id);
        Hide(_id, false);
    }

    public void DisableScreenInstant(PanelID _id)
    {
        ForgetSwitchesTo(_id);
        Hide(_id, true);
    }

    /// <summary>
    /// Turns the screen off now, also cutting short a transition off that is still playing.
    /// </summary>
    public void TurnOffScreenImmediately(PanelID _id)
    {
        DisableScreenInstant(_id);
    }

    /// <summary>
    /// Hides _from and shows _to, remembering to come back to _from. Switching to a screen that an
    /// open switch came from goes back to it instead, dropping the switches made since.
    /// </summary>
    public void SwitchToScreen(PanelID _from, PanelID _to)
    {
        int back = backStack.FindIndex(entry => entry.Key == _to);
        if (back >= 0)
        {
            backStack.RemoveRange(back, backStack.Count - back);
        }
        else
        {
            backStack.Add(new KeyValuePair<PanelID, PanelID>(_from, _to));
        }
        Hide(_from, false);
        EnableScreen(_to);
    }

    /// <summary>
    /// Undoes the latest open SwitchToScreen: hides the screen it showed and shows the one it left.
    /// </summary>
    public void NavigateBack()
    {
        if (backStack.Count == 0)
        {
            Debug.LogWarning("PanelManager.NavigateBack: there is no screen to go back to.");
            return;
        }
        KeyValuePair<PanelID, PanelID> last = backStack[backStack.Count - 1];
        backStack.RemoveAt(backStack.Count - 1);
        Hide(last.Value, false);
        EnableScreen(last.Key);
    }

    /// <summary>
    /// Goes back to _id as it was: every screen switched to since _id was left is hidden, and _id
    /// is shown.
    /// </summary>
    public void ReturnToScreen(PanelID _id)
    {
        int back = backStack.FindIndex(entry => entry.Key == _id);
        if (back >= 0)
        {
            for (int i = backStack.Count - 1; i >= back; i--)
            {
                Hide(backStack[i].Value, false);
            }
            backStack.RemoveRange(back, backStack.Count - back);
        }
        EnableScreen(_id);
    }

    /// <summary>
    /// The screen shown most recently that is still showing, or PanelID.None.
    /// </summary>
    public PanelID PeekLastScreen()
    {
        return shownOrder.Count > 0 ? shownOrder[shownOrder.Count - 1] : PanelID.None;
    }

    private void Hide(PanelID _id, bool _instant)
    {
        shownOrder.Remove(_id);
        Panel panel = GetPanel(_id, false);
        if (panel == null)
        {
            return;
        }
        if (_instant)
        {
            panel.DisablePanelInstant();
        }
        else
        {
            panel.DisablePanel();
        }
    }

    private void ForgetSwitchesTo(PanelID _id)
    {
        backStack.RemoveAll(entry => entry.Value == _id);
    }

    private Panel GetPanel(PanelID _id, bool _warnIfMissing)
    {
        int index = (int)_id;
        Panel panel = panels != null && index >= 0 && index < panels.Length ? panels[index] : null;
        if (panel == null && _warnIfMissing)
        {
            Debug.LogWarning("PanelManager: no panel for " + _id);
        }
        return panel;
    }
}
