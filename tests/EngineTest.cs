using System;
using System.IO;
using UnityEngine;

// The engine stand-in is one process-wide frame loop: the tests take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test on an empty engine with its own data folder, as a fresh install.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "lesson-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineHost.Reset();
        EngineHost.Speed = 0;
        EngineHost.DataFolder = DataFolder;
        EngineHost.SceneLoader = Scenes.Build;
    }

    /// <summary>Loads a scene as the app does and lets its objects start.</summary>
    protected static void LoadScene(string name)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        EngineHost.RunFor(0.1f);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
    }
}
