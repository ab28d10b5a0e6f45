using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts every test from an empty scene, as the start does, with its own data folder.</summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + GetType().Name);
        PlayerPrefs.DeleteAll();
    }
}
