using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with a clean engine, nothing held up before the camera, and its own data folder
/// (PlayerPrefs, save files and the server stand-in's file).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath;

    protected GameTest()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        EngineHost.Reset();
        WebCamTexture.HoldUp(null);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
