using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide frame loop: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test on an empty engine with its own data folder, as a fresh install:
/// no host mapped, not a debug build; the log lines are kept in Logs.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "lesson-tests", Guid.NewGuid().ToString("N"));
    protected readonly List<string> Logs = new List<string>();

    protected EngineTest()
    {
        EngineHost.Reset();
        EngineHost.Speed = 0;
        EngineHost.DataFolder = DataFolder;
        EngineHost.SceneLoader = Scenes.Build;
        EngineHost.HostMap = new Dictionary<string, string>();
        EngineHost.IsDebugBuild = false;
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type) => Logs.Add(condition);

    /// <summary>Loads a scene as the app does and lets its objects start.</summary>
    protected static void LoadScene(string name)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        EngineHost.RunFor(0.1f);
    }

    /// <summary>Runs a web API call's coroutine to its end.</summary>
    protected static void Run(IEnumerator call)
    {
        bool done = false;
        EngineHost.RunCoroutine(Then(call, () => done = true));
        Assert.True(EngineHost.RunUntil(() => done, 20), "the call did not end");
    }

    static IEnumerator Then(IEnumerator call, Action end)
    {
        yield return call;
        end();
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineHost.Reset();
        if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
    }
}
