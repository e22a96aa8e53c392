using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene; Run plays frames and fails on any exception the game's code threw in them.
public abstract class SceneTest
{
    protected SceneTest()
    {
        EngineHost.Reset();
        // A fixed seed makes every UnityEngine.Random draw in the game repeat identically from run
        // to run.
        UnityEngine.Random.InitState(1);
    }

    protected static void Run(float seconds)
    {
        EngineHost.Run(seconds);
        Assert.True(Debug.exceptions.Count == 0, string.Join("\n", Debug.exceptions.Select(e => e.ToString())));
    }
}
