/*
 * Boots the game through Boot.NewWorld or Boot.Resume and checks the state it ends in: the enabled
 * panels, the current scene, the world id in LoginDetails, that world's player as seen by
 * PlayFabServerStandIn, and that nothing was logged as an error. The resume test boots twice,
 * quitting and resetting the engine in between.
 */
using PlayFab.Server;
using UnityEngine;
using Xunit;

/// <summary>The boot job: from the title screen to the main menu, through the Base scene.</summary>
public class BootTests : GameTest
{
    [Fact]
    public void NewWorldReachesTheMainMenu()
    {
        Boot.NewWorld();

        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Currency));
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.SplashScreen));
        Assert.Equal(SceneHandlingManager.Scenes.Outdoor, SceneHandlingManager.CurrentScene);
        string worldId = GameMaster.PlayFabManager.LoginDetails.worldId;
        Assert.NotNull(PlayFabServerStandIn.FindPlayer(worldId));
        Assert.True(GameMaster.ThumbnailGenerator.GenerationComplete);
        Assert.Equal(0, Debug.ErrorCount);
    }

    [Fact]
    public void SecondBootResumesTheWorld()
    {
        Boot.NewWorld();
        string worldId = GameMaster.PlayFabManager.LoginDetails.worldId;
        string playFabId = PlayFabServerStandIn.FindPlayer(worldId).PlayFabId;
        EngineHost.Quit();

        // After the reset, Resume must arrive at the same world id and the same PlayFab id that
        // the first boot recorded.
        EngineHost.Reset();
        Boot.Resume();

        Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu));
        Assert.Equal(worldId, GameMaster.PlayFabManager.LoginDetails.worldId);
        Assert.Equal(playFabId, PlayFabServerStandIn.FindPlayer(worldId).PlayFabId);
        Assert.Equal(0, Debug.ErrorCount);
    }
}
