using System;
using System.Collections.Generic;
using System.IO;
using StateManagement;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It builds the objects the boot scene holds, runs the frame loop
/// for the number of frames given on the command line and prints the game's log.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var frames = args.Length > 0 ? int.Parse(args[0]) : 150;
        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "game-data");

        Boot();
        EngineLoop.Run(frames);

        Debug.Log("App state after " + frames + " frames: " + Manager<AppStateManager>.Get().StringDump());
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>The boot scene's objects, a GameObject per manager with its component and the values
    /// its inspector holds.</summary>
    public static void Boot()
    {
        var managers = EngineLoop.SceneObject("Managers");
        UnityEngine.Object.DontDestroyOnLoad(managers);
        var objects = new Component[]
        {
            EngineLoop.SceneObject<TimeManager>("TimeManager", null),
            EngineLoop.SceneObject<AppStateManager>("AppStateManager", null),
            EngineLoop.SceneObject<AntiTimeCheatService>("AntiTimeCheatService", null),
            EngineLoop.SceneObject<Loggy>("Loggy", loggy => loggy.availableOwners = new List<Loggy.LogOwner>
            {
                new Loggy.LogOwner { owner = Loggy.Owners.Jaldetec, prefix = "Jaldetec:", prefixColor = Color.cyan },
            }),
        };
        foreach (var c in objects) c.transform.SetParent(managers.transform, false);
    }
}
