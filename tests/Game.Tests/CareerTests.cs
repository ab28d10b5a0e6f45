using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AssetBundles2;
using ConfigHost;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>The career from the main page's button, with the configuration host's bundles and the game server stand-in:
/// its chapters and stages, a stage card opened from the map and played as its mini game until its clock ends, the
/// reward page recording its stars, and the refill panel when no life is left.</summary>
public class CareerTests : EngineTest, IDisposable
{
    static readonly string[][] Bundles = { new[] { "Linux_stadiums", "stadiums_base" }, new[] { "Linux_career_snaps", "career_snaps_base" }, new[] { "Linux_se", "se_base" } };
    readonly GameServer server;
    readonly ConfigHostServer host;
    readonly MatchScene scene;

    public CareerTests()
    {
        GameManager.ForceBotEnabled = false;
        GameManager.BotEnabled = false;
        server = new GameServer(new ServerSettings { Port = 0 });
        server.Start();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = new ConfigHostServer(Path.GetFullPath(Path.Combine(BootScene.ResourcesFolder, "..", "..", "stubs", "ConfigHost", "content")), port);
        host.Start();
        AssetBundleDownloadsManager.PauseAssetBundles();
        scene = new MatchScene("127.0.0.1:" + server.Port, host.Url);
        LoginManager.Instance.PreloaderLogin("start");
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage", 3000));
        AssetBundleDownloadsManager.ResumeAssetBundles();
    }

    public void Dispose()
    {
        GameManager.isInCareerMode = false;
        ServerConnection.Instance.DisconnectFromServer();
        string error;
        foreach (var bundle in Bundles)
        {
            var loaded = AssetBundleManager2.GetLoadedAssetBundle(bundle[0], bundle[1], out error);
            if (loaded != null) loaded.Unload(true);
            AssetBundleManager2.AbortAssetBundleDownload(bundle[0], bundle[1]);
        }
        foreach (var manifest in Manifests) AssetBundleManager2.SetAssetBundleManifest(manifest, null);
        EngineLoop.Reset();
        host.Dispose();
        server.Dispose();
    }

    static bool Wait(Func<bool> condition, int frames)
    {
        return EngineLoop.RunUntil(() => { Thread.Sleep(2); return condition(); }, frames);
    }

    [Theory]
    [InlineData(1, Soccer.GameplayManager.MiniGameType.Crossbar)]
    [InlineData(2, Soccer.GameplayManager.MiniGameType.BoxTakedown)]
    public void StagePressedOnTheMapIsPlayedAsItsMiniGameToItsStars(int stageId, Soccer.GameplayManager.MiniGameType type)
    {
        var root = UIRoot.Instance;
        root.MainPage.PlayCareerClick();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "Career3DPage", 300));
        var career = CareerManager.Instance;
        Assert.Equal(0, root.Career3DPage.VisualizedChapterId);
        Assert.Equal(new[] { 2, 2 }, new[] { 0, 1 }.Select(c => career.GetChapterData(c).stages.Count));

        root.Career3DPage.Signal_OnStageRelease(stageId);
        var stage = career.GetStageData(stageId);
        var panel = root.careerTierPanel.GetComponent<UICareerTierPanel>();
        Assert.Same(stage, panel.Stage);
        Assert.True(Wait(() => CareerSnapsDownloadsManager.Get().GetIsRequestInCache("career_snaps_base"), 600));
        panel.tierItem.Signal_OnPressed();
        Assert.Equal("IngamePage", UIManager.Instance.ActivePageName);
        Assert.Equal(type, scene.Data.miniGameType);
        Assert.True(type == Soccer.GameplayManager.MiniGameType.Crossbar ? CrossbarChallengeManager.Get().ChallengeOngoing() : BoxTakedownChallengeManager.Get().ChallengeOngoing());

        // No shot is taken: the stage's clock runs out, and finishing it is worth its first star.
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage", 12000), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(1, stage.starsWon);
        Assert.Equal(1, stage.stars);
        Assert.Equal(1, career.GetChapterData(0).stars);

        career.Health = 0;
        root.RewardPage.Signal_OnPlayAgainRelease();
        Assert.True(root.careerRefillPanel.activeSelf);
    }
}
