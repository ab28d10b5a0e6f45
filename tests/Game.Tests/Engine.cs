using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts every test from an empty scene, as the start does, with its own empty data folder.</summary>
public abstract class EngineTest
{
    protected static readonly string[] Manifests = { "Linux", "Linux_stadiums", "Linux_career_snaps", "Linux_se" };

    protected EngineTest()
    {
        EngineLoop.Reset();
        var folder = Path.Combine(Path.GetTempPath(), "game-tests-" + GetType().Name);
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        Application.persistentDataPath = folder;
        PlayerPrefs.DeleteAll();
        // What a new process starts without: the first session state and player data of this run, the UI's input
        // lock, a bot match's, the career's and an event's modes, and the asset bundles it loaded and their manifests.
        ServerConnection.initSessionStateArrived = false;
        ServerConnection.initPlayerDataArrived = false;
        UIRoot.inputsEnabled = true;
        UIRoot.lastInputTime = -1f;
        GameManager.BotEnabled = GameManager.isInSpecialEventMode = GameManager.receivedSpecialEventReward = GameManager.isInCareerMode = false;
        UISpecialEventCupCollectPopup.stageDescription = null;
        AssetBundle.UnloadAllAssetBundles(false);
        foreach (var manifest in Manifests) AssetBundles2.AssetBundleManager2.SetAssetBundleManifest(manifest, null);
    }
}
