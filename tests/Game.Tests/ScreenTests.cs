/*
 * Checks the two screen rules the rest of the game's UI depends on, popup queueing and back
 * navigation. The first test requests two popups at once and confirms them in turn, using the
 * counter to show which callback ran. The second switches from the main menu to another screen and
 * navigates back.
 */
using UnityEngine;
using Xunit;
using static Scene;

/// <summary>
/// The rules the screens of every job rest on: a popup asked for while another shows waits behind
/// it, and a switched screen goes back to where it came from.
/// </summary>
public class ScreenTests : GameTest
{
    [Fact]
    public void APopupAskedForWhileAnotherShowsWaitsBehindIt()
    {
        Boot.Launch();
        int confirmed = 0;
        // The first callback adds 1 and the second adds 10, so the total shows which popup was
        // confirmed: 1 after the first, 11 after both.
        UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo(_ => confirmed++) { popupId = Popup.PopupIDs.Default });
        UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo(_ => confirmed += 10) { popupId = Popup.PopupIDs.YesNo });

        Assert.NotNull(ShownPopup(Popup.PopupIDs.Default));
        // The YesNo popup may already exist in the hierarchy, so the check is that it is not
        // active rather than absent.
        Assert.DoesNotContain(UIMaster.PopupManager.GetComponentsInChildren<Popup>(true), p => p.popupId == Popup.PopupIDs.YesNo && p.gameObject.activeSelf);
        TapPopup();
        Assert.Equal(1, confirmed);
        // A step is needed before the queued popup appears after the first closes.
        EngineHost.Step();
        Assert.NotNull(ShownPopup(Popup.PopupIDs.YesNo));
        TapPopup();
        Assert.Equal(11, confirmed);
        EngineHost.Step();

        Assert.Null(ShownPopup());
        // Once the queue is empty the whole popups panel is disabled, not just the last popup.
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Popups));
    }

    [Fact]
    public void ASwitchedScreenGoesBackToWhereItCameFrom()
    {
        Boot.NewWorld();

        // SwitchToScreen records MainMenu as the screen to return to, which NavigateBack then
        // uses.
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.DailyRewards);
        EngineHost.Run(0.5f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.DailyRewards));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));

        PanelManager.Instance.NavigateBack();
        EngineHost.Run(0.5f);
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.DailyRewards));
    }
}
