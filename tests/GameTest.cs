using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: the engine stand-in is one static world, so each test starts it clean, with its own data
/// folder (PlayerPrefs, the database), removed afterwards.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Engine.DataPath = DataDir;
        Engine.Reset();
        // The game's static sign-in state starts as in a new run: the old API, no new-API token.
        Session.IsNewApi = false;
        Api.ApiHelper.token = string.Empty;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(DataDir))
            Directory.Delete(DataDir, true);
    }
}
