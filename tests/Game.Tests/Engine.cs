using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts every test from an empty scene, as the start does, with its own empty data folder.</summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        EngineLoop.Reset();
        var folder = Path.Combine(Path.GetTempPath(), "game-tests-" + GetType().Name);
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        Application.persistentDataPath = folder;
        PlayerPrefs.DeleteAll();
    }
}
