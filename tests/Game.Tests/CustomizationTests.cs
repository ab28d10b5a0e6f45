using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AssetBundles2;
using ConfigHost;
using DALTETEC.JSON;
using soccer;
using UnityEngine;
using Xunit;

/// <summary>
/// Customization and downloads: the configuration's items, their bundle fetched from the asset host, the
/// player's and the opponent's outfits on their characters, and the downloads the game runs.
/// </summary>
public class CustomizationTests : EngineTest, IDisposable
{
    const int Striker = PlayerCustomizationData.DataSlot.STRIKER;
    const int WhiteShirt = 120, RedShirt = 121, BlueShirt = 122, LongHair = 111, ShortHair = 110;

    readonly List<ConfigHostServer> hosts = new List<ConfigHostServer>();
    CharacterCustomizationHandler striker, goalkeeper, opponentStriker;
    ConfigurationManager configuration;

    public CustomizationTests()
    {
        if (!Resources.Folders.Contains(ResourcesFolder)) Resources.Folders.Add(ResourcesFolder);
        AssetBundleManager2.SetAssetBundleManifest(Utility.GetPlatformName(), null);
    }

    public void Dispose()
    {
        string manifest = Utility.GetPlatformName();
        string error;
        var bundle = AssetBundleManager2.GetLoadedAssetBundle(manifest, "customization_base", out error);
        if (bundle != null) bundle.Unload(true);
        AssetBundleManager2.AbortAssetBundleDownload(manifest, "customization_base");
        AssetBundleManager2.SetAssetBundleManifest(manifest, null);
        EngineLoop.Reset();
        AssetBundleDownloadsManager.PauseAssetBundles();
        AssetBundleManager2.BaseDownloadingURL = null;
        foreach (var host in hosts) host.Dispose();
        hosts.Clear();
    }

    static string RepoRoot
    {
        get
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) return dir.FullName;
            }
            throw new DirectoryNotFoundException("Game.csproj not found");
        }
    }

    static string ResourcesFolder { get { return Path.Combine(RepoRoot, "001_Automation", "Resources"); } }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    string Host(string folder)
    {
        var host = new ConfigHostServer(folder, FreePort());
        host.Start();
        hosts.Add(host);
        return host.Url;
    }

    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }

    static TextAsset DataFile(string name)
    {
        return new TextAsset(File.ReadAllBytes(Path.Combine(ResourcesFolder, name))) { name = Path.GetFileNameWithoutExtension(name) };
    }

    /// <summary>The shipped game configuration with the shipped customization items in it.</summary>
    static TextAsset ConfigurationWithCustomization()
    {
        var game = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(ResourcesFolder, "GameConfiguration.json")));
        var custom = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(ResourcesFolder, "CustomizationConfiguration.json")));
        var config = (Dictionary<string, object>)game["gameConfig"];
        foreach (var entry in (Dictionary<string, object>)custom["gameConfig"]) config[entry.Key] = entry.Value;
        return new TextAsset(System.Text.Encoding.UTF8.GetBytes(Json.Serialize(game))) { name = "GameConfiguration" };
    }

    static List<ServerData> Servers()
    {
        var list = new List<ServerData>();
        foreach (ServerData.ServerCategory category in Enum.GetValues(typeof(ServerData.ServerCategory)))
        {
            var data = new ServerData { category = category, url = "127.0.0.1:0" };
            if (category == ServerData.ServerCategory.Local)
            {
                data.defaultForSet1 = BuildConfigurationPredefinedSet.LIVE;
                data.defaultForSet2 = BuildConfigurationPredefinedSet.DEVELOPMENT;
                data.defaultForSet3 = BuildConfigurationPredefinedSet.EDITOR;
            }
            list.Add(data);
        }
        return list;
    }

    static CharacterCustomizationHandler Handler(string name, CharacterFilterFlag character)
    {
        return EngineLoop.SceneObject<CharacterCustomizationHandler>(name, h => h.ThisCharacter = character);
    }

    /// <summary>The scene's customization objects, then the configuration, whose parse asks for the items'
    /// bundles from the asset host; the session's start then sets up the balls and the items.</summary>
    void Boot(string assetHost)
    {
        AssetBundleManager2.BaseDownloadingURL = assetHost;
        AssetBundleDownloadsManager.PauseAssetBundles();
        EngineLoop.SceneObject<TaskExecutorScript>("TaskExecutor", null);
        EngineLoop.SceneObject<PlayerData>("PlayerData", null);
        EngineLoop.SceneObject<WeatherManager>("WeatherManager", null);
        EngineLoop.SceneObject<BallsManager>("BallsManager", null);
        EngineLoop.SceneObject<DynamicImageCacher>("DynamicImageCacher", c =>
        {
            c.allSprites = new List<DynamicImageCacher.SpriteIdentifier>();
            c.allTextures = new List<DynamicImageCacher.TextureIdentifier>();
        });
        EngineLoop.SceneObject<PlayerCustomizationDataHolder>("PlayerCustomizationDataHolder", null);
        EngineLoop.SceneObject<CharacterCustomizationManager>("CharacterCustomizationManager", m =>
        {
            foreach (var tag in new[] { "skin_light", "hair_short", "shirt_white", "trousers_white", "shoes_black", "socks_white", "gloves_green" })
                m.AllCharacterCustomizationModels.Add(Resources.Load<CharacterCustomizationModelSO>("Customization/Models/" + tag));
            m.AllBallCustomizationModels.Add(Resources.Load<BallCustomizationModelSO>("Customization/Balls/classic"));
        });
        EngineLoop.SceneObject<CustomizationDownloadsManager>("CustomizationDownloadsManager", null);
        EngineLoop.SceneObject<OfficialKitsDownloadsManager>("OfficialKitsDownloadsManager", null);
        EngineLoop.SceneObject<TiersAndStadiumsDownloadsManager>("TiersAndStadiumsDownloadsManager", null);
        EngineLoop.SceneObject<CareerSnapsDownloadsManager>("CareerSnapsDownloadsManager", null);
        EngineLoop.SceneObject<SpecialEventsDownloadsManager>("SpecialEventsDownloadsManager", null);
        EngineLoop.SceneObject<BallsCustomizationDataManager>("BallsCustomizationDataManager", null);
        EngineLoop.SceneObject<ResourcesUnloaderManager>("ResourcesUnloaderManager", null);
        EngineLoop.SceneObject<RenderTextureGenerator>("RenderTextureGenerator", null);
        striker = Handler("Striker", CharacterFilterFlag.Striker);
        goalkeeper = Handler("Goalkeeper", CharacterFilterFlag.Goalkeeper);
        opponentStriker = Handler("OpponentStriker", CharacterFilterFlag.Striker);
        var opponentGoalkeeper = Handler("OpponentGoalkeeper", CharacterFilterFlag.Goalkeeper);
        EngineLoop.SceneObject<PlayerCustomizationDataManager>("PlayerCustomizationDataManager", m => m.AllCustomizationHandlerSlots = new List<CustomizationHandlerSlot>
        {
            new CustomizationHandlerSlot { slotId = PlayerCustomizationData.DataSlot.STRIKER, customizationHandler = striker },
            new CustomizationHandlerSlot { slotId = PlayerCustomizationData.DataSlot.GOALKEEPER, customizationHandler = goalkeeper },
        });
        EngineLoop.SceneObject<OpponentCustomizationDataManager>("OpponentCustomizationDataManager", m => m.AllCustomizationHandlerSlots = new List<CustomizationHandlerSlot>
        {
            new CustomizationHandlerSlot { slotId = PlayerCustomizationData.DataSlot.STRIKER, customizationHandler = opponentStriker },
            new CustomizationHandlerSlot { slotId = PlayerCustomizationData.DataSlot.GOALKEEPER, customizationHandler = opponentGoalkeeper },
        });

        var unzip = EngineLoop.SceneObject<CompressedFileDownloader>("CompressedFileDownloader", null);
        EngineLoop.SceneObject<ConfigurationDownloader>("ConfigurationDownloader", d =>
        {
            Set(d, "compressedFileDownloader", unzip);
            Set(d, "maxAttemptCount", 1);
            Set(d, "zipFileName", "config.zip");
            Set(d, "tempUnzipFolderName", "config_tmp");
            Set(d, "blackListRules", new string[0]);
        });
        EngineLoop.SceneObject<LocalizationManager>("LocalizationManager", null);
        EngineLoop.SceneObject<SoccerABTests>("SoccerABTests", null);
        EngineLoop.SceneObject<OfficialKitsManager>("OfficialKitsManager", null);
        EngineLoop.SceneObject<SoccerPom>("SoccerPom", null);
        EngineLoop.SceneObject<ClientTriggersManager>("ClientTriggersManager", null);
        EngineLoop.SceneObject<AchievementsManager>("AchievementsManager", null);
        EngineLoop.SceneObject<GiftingManager>("GiftingManager", null);
        EngineLoop.SceneObject<ServerConnection>("ServerConnection", c => c.serverDataList = Servers());
        BuildConfigurationHandling.ConfigurationData.SetCustomData("http://127.0.0.1:" + FreePort());
        configuration = EngineLoop.SceneObject<ConfigurationManager>("ConfigurationManager", c =>
        {
            c.testConfigurationFile = ConfigurationWithCustomization();
            c.testValueMapFile = DataFile("ValueMap.json");
            c.testLocalizationFile = DataFile("translations.xml");
            c.testTreatABTestConfigFile = DataFile("TreatABTestConfiguration.xml");
            Set(c, "PromoSystems", new ConfigurationManager.PromoSystemData[0]);
        });
        Assert.True(RunUntil(() => configuration.dataReady, 3000), "configuration never became ready");
        configuration.InitializeBallmanager();
        configuration.InitializeCharacterCustomizationManager();
        AssetBundleDownloadsManager.ResumeAssetBundles();
    }

    /// <summary>Boots against the shipped bundles and, as the shop does before an item is put on, loads the
    /// items' bundle.</summary>
    void BootWithBundles()
    {
        Boot(Host(Path.Combine(ResourcesFolder, "AssetBundles")));
        Assert.True(RunUntil(() => CustomizationDownloadsManager.Get().BundleCacheReady()
            && CharacterCustomizationManager.Get().GetCustomizationItem(RedShirt).modelInCache, 900), "the items' bundle never downloaded");
        CharacterCustomizationManager.Get().RequestLoadPackages(new List<string> { "customization_base" });
        Assert.True(RunUntil(() => CharacterCustomizationManager.Get().GetCustomizationItem(RedShirt).model != null, 900), "the items' bundle never loaded");
    }

    /// <summary>Runs frames until the condition holds, giving the download and unzip threads time between frames.</summary>
    static bool RunUntil(Func<bool> condition, int maxFrames)
    {
        for (var i = 0; i < maxFrames; i++)
        {
            if (condition()) return true;
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(1);
        }
        return condition();
    }

    static List<int> Saved(int slot)
    {
        var holder = Manager<PlayerCustomizationDataHolder>.Get();
        holder.ReadPlayerDataFromPrefs(false);
        return holder.GetDataList(slot);
    }

    [Fact]
    public void EquippingAnItemReplacesTheSlotsItemAndRemovingItFallsBackToTheDefault()
    {
        BootWithBundles();
        var player = PlayerCustomizationDataManager.Get();

        Assert.Contains(WhiteShirt, striker.GetEquippedItems());
        Assert.True(player.Equip(Striker, RedShirt));
        Assert.True(player.Equip(Striker, BlueShirt));
        Assert.Contains(BlueShirt, striker.GetEquippedItems());
        Assert.DoesNotContain(RedShirt, striker.GetEquippedItems());
        Assert.DoesNotContain(WhiteShirt, striker.GetEquippedItems());
        Assert.Contains(BlueShirt, Saved(Striker));

        player.Unequip(Striker, BlueShirt);
        Assert.Contains(WhiteShirt, striker.GetEquippedItems());
        Assert.DoesNotContain(BlueShirt, striker.GetEquippedItems());
        Assert.DoesNotContain(BlueShirt, Saved(Striker));
    }

    [Fact]
    public void TheOpponentsCustomizationFromTheServerIsAppliedToTheOpponent()
    {
        Boot(Host(Path.Combine(ResourcesFolder, "AssetBundles")));
        Assert.True(RunUntil(() => CustomizationDownloadsManager.Get().BundleCacheReady(), 900), "the manifest never loaded");
        var fromServer = new player_customization();
        fromServer.equipped_items.Add(new customization_info { slot_id = Striker, equipped_items = RedShirt + "," + LongHair });

        Manager<PlayerCustomizationDataHolder>.Get().ReadOpponentDataFromServer(fromServer, null);

        Assert.True(RunUntil(() => opponentStriker.GetEquippedItems().Contains(RedShirt), 900), "the opponent never wore the shirt");
        Assert.Contains(LongHair, opponentStriker.GetEquippedItems());
        Assert.DoesNotContain(ShortHair, opponentStriker.GetEquippedItems());
        Assert.DoesNotContain(WhiteShirt, opponentStriker.GetEquippedItems());
        Assert.DoesNotContain(RedShirt, striker.GetEquippedItems());
    }

    [Fact]
    public void TheSavedOutfitIsWornAgainAtTheNextLaunch()
    {
        BootWithBundles();
        Assert.True(PlayerCustomizationDataManager.Get().Equip(Striker, RedShirt));
        Dispose();

        BootWithBundles();

        Assert.True(RunUntil(() => striker.GetEquippedItems().Contains(RedShirt), 300), "the saved shirt was not put on");
        Assert.DoesNotContain(WhiteShirt, striker.GetEquippedItems());
        Assert.DoesNotContain(RedShirt, goalkeeper.GetEquippedItems());
    }

    [Fact]
    public void AManifestThatFailsToDownloadIsReportedToTheListeners()
    {
        var changes = new List<AssetBundleDownloadsManager.DownloadManagerState>();
        Boot(Host(Path.Combine(Application.persistentDataPath)));
        CustomizationDownloadsManager.Get().OnDownloadStateChanged += (sender, e) => changes.Add(e.newState);

        Assert.True(EngineLoop.RunUntil(() => changes.Contains(AssetBundleDownloadsManager.DownloadManagerState.Background), 1200), "the failure never reached the listeners");
        Assert.True(CustomizationDownloadsManager.Get().HasTimeouted());
        string error;
        Assert.True(AssetBundleManager2.GetManifestError(Utility.GetPlatformName(), out error));
        Assert.Contains("404", error);
        Assert.Contains(WhiteShirt, striker.GetEquippedItems());
    }

    class Listener : AssetBundleDownloadsManager.IListener
    {
        public readonly Dictionary<string, string> downloadsEnded = new Dictionary<string, string>();
        public int GetPriority() { return 0; }
        public void OnRequestReceived() { }
        public void OnPackageDownloadStarted(string packageName) { }
        public void OnPackageDownloadEnded(string packageName, string error) { downloadsEnded[packageName] = error; }
        public void OnPackageLoadFromCacheStarted(string packageName) { }
        public void OnPackageLoadFromCacheEnded(string packageName) { }
        public void OnPackageLoadInRAMStarted(string packageName) { }
        public void OnPackageLoadInRAMEnded(string packageName) { }
        public void OnPackageUnloadFromRAM(string packageName) { }
        public void OnCurrentRequestsCompleted(bool newContentDownloaded) { }
        public void OnUpdateContentAllowed() { }
    }

    [Fact]
    public void ABundleOfTheManifestMissingOnTheHostReportsItsErrorWhileTheOthersDownload()
    {
        string folder = Path.Combine(Application.persistentDataPath, "host");
        Directory.CreateDirectory(Path.Combine(folder, "Linux"));
        File.Copy(Path.Combine(ResourcesFolder, "AssetBundles", "Linux", "customization_base"), Path.Combine(folder, "Linux", "customization_base"));
        File.WriteAllText(Path.Combine(folder, "Linux", "Linux"), File.ReadAllText(Path.Combine(ResourcesFolder, "AssetBundles", "Linux", "Linux"))
            + "bundle customization_extra 0cc175b9c0f1b6a831c399e269772661\n");
        var listener = new Listener();
        Boot(Host(folder));
        CustomizationDownloadsManager.Get().Subscribe(listener);

        CustomizationDownloadsManager.Get().LoadRequest(new List<string> { "customization_extra" });

        Assert.True(RunUntil(() => listener.downloadsEnded.ContainsKey("customization_extra") && listener.downloadsEnded.ContainsKey("customization_base"), 900));
        Assert.Contains("404", listener.downloadsEnded["customization_extra"]);
        Assert.Null(listener.downloadsEnded["customization_base"]);
        Assert.True(CharacterCustomizationManager.Get().GetCustomizationItem(RedShirt).modelInCache);
    }

    [Fact]
    public void ADownloadedZipIsUnpackedIntoItsFolder()
    {
        EngineLoop.SceneObject<TaskExecutorScript>("TaskExecutor", null);
        var downloader = EngineLoop.SceneObject<CompressedFileDownloader>("CompressedFileDownloader", null);
        string url = Host(Path.Combine(ResourcesFolder, "AssetBundles"));
        string destination = Path.Combine(Application.persistentDataPath, "unzipped");
        bool done = false;
        string failure = null;

        downloader.DownloadZippedFiles(url + "/Linux.zip", destination, () => done = true, e => { failure = e; done = true; });

        Assert.True(RunUntil(() => done, 3000));
        Assert.Null(failure);
        Assert.Equal(File.ReadAllText(Path.Combine(ResourcesFolder, "AssetBundles", "Linux", "customization_base")),
            File.ReadAllText(Path.Combine(destination, "customization_base")));
    }

    [Fact]
    public void AZipThatCannotBeFetchedOrLeavesItsFolderFailsAndWritesNothing()
    {
        EngineLoop.SceneObject<TaskExecutorScript>("TaskExecutor", null);
        var downloader = EngineLoop.SceneObject<CompressedFileDownloader>("CompressedFileDownloader", null);
        string folder = Path.Combine(Application.persistentDataPath, "host");
        Directory.CreateDirectory(folder);
        using (var zip = new Ionic.Zip.ZipFile())
        {
            zip.AddEntry("inside.txt", "in");
            zip.AddEntry("../outside.txt", "out");
            zip.Save(Path.Combine(folder, "escaping.zip"));
        }
        string url = Host(folder);
        string destination = Path.Combine(Application.persistentDataPath, "unzipped");
        var failures = new List<string>();
        bool succeeded = false;

        downloader.DownloadZippedFiles(url + "/missing.zip", destination, () => succeeded = true, failures.Add);
        downloader.DownloadZippedFiles(url + "/escaping.zip", destination, () => succeeded = true, failures.Add);

        Assert.True(RunUntil(() => failures.Count == 2 || succeeded, 3000));
        Assert.False(succeeded);
        Assert.Contains("404", failures[0]);
        Assert.Contains("outside", failures[1]);
        Assert.False(File.Exists(Path.Combine(destination, "inside.txt")));
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "outside.txt")));
    }
}
