/*
 * Boots the game's scene against a local host that serves the stub content and its asset bundles.
 * The tests check the items worn by the player's and the opponent's characters, the bundle and
 * manifest downloads with their errors, and the zip downloader. Boot keeps the order a launch
 * needs: configuration ready, balls and items set up, saved outfit read, and only then downloads
 * resumed; the character handlers it finds are kept in fields for the asserts. Dispose unloads the
 * bundle, clears the manifests, resets the loop and stops the hosts. One test calls it midway to
 * stand for a restart, while the saved outfit stays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AssetBundles2;
using ConfigHost;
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
    /// <summary>
    /// Item ids: the white shirt and short hair are the striker's defaults, which the asserts
    /// expect back; the red and blue shirts and long hair replace them.
    /// </summary>
    const int WhiteShirt = 120, RedShirt = 121, BlueShirt = 122, LongHair = 111, ShortHair = 110;

    readonly List<ConfigHostServer> hosts = new List<ConfigHostServer>();
    /// <summary>
    /// Set by Boot: the player's striker and goalkeeper handlers, and the handler of the opponent's
    /// first slot.
    /// </summary>
    CharacterCustomizationHandler striker, goalkeeper, opponentStriker;

    public void Dispose()
    {
        string error;
        // Unload(true) also frees the assets loaded from the bundle, so the next boot loads it
        // anew.
        var bundle = AssetBundleManager2.GetLoadedAssetBundle("Linux", "customization_base", out error);
        if (bundle != null) bundle.Unload(true);
        AssetBundleManager2.AbortAssetBundleDownload("Linux", "customization_base");
        foreach (var manifest in Manifests) AssetBundleManager2.SetAssetBundleManifest(manifest, null);
        EngineLoop.Reset();
        AssetBundleDownloadsManager.PauseAssetBundles();
        foreach (var host in hosts) host.Dispose();
        // Cleared so that when a test has already called Dispose, the later call from xUnit does
        // not stop the same hosts again.
        hosts.Clear();
    }

    /// <summary>The configuration host's content: the configuration and, under gfx-1, the asset bundles.</summary>
    static readonly string Content = Path.GetFullPath(Path.Combine(BootScene.ResourcesFolder, "..", "..", "stubs", "ConfigHost", "content"));
    /// <summary>
    /// The platform folder 'Linux' under gfx-1 holds the bundles and the manifest file, which is
    /// also named Linux.
    /// </summary>
    static readonly string Bundles = Path.Combine(Content, "gfx-1", "Linux");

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

    /// <summary>The start's boot scene against the host, with no game server: once the configuration is
    /// ready, the calls an offline login makes set up the balls and the items and read the saved outfit, and the
    /// downloads run.</summary>
    void Boot(string host)
    {
        // Downloads are held until the items and the saved outfit are set up below.
        AssetBundleDownloadsManager.PauseAssetBundles();
        BootScene.Build(host, null);
        Assert.True(RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 3000), "configuration never became ready");
        ConfigurationManager.Instance.InitializeBallmanager();
        ConfigurationManager.Instance.InitializeCharacterCustomizationManager();
        Manager<PlayerCustomizationDataHolder>.Get().ReadPlayerDataFromPrefs(true);
        AssetBundleDownloadsManager.ResumeAssetBundles();
        striker = PlayerCustomizationDataManager.Get().GetCustomizationHandlerForSlot(Striker);
        goalkeeper = PlayerCustomizationDataManager.Get().GetCustomizationHandlerForSlot(PlayerCustomizationData.DataSlot.GOALKEEPER);
        opponentStriker = OpponentCustomizationDataManager.Get().AllCustomizationHandlerSlots[0].customizationHandler;
    }

    /// <summary>Boots against the host's bundles and, as the shop does before an item is put on, loads the
    /// items' bundle.</summary>
    void BootWithBundles()
    {
        Boot(Host(Content));
        // The manifest must be ready and the red shirt's bundle in the cache before its package is
        // loaded into memory.
        Assert.True(RunUntil(() => CustomizationDownloadsManager.Get().BundleCacheReady()
            && CharacterCustomizationManager.Get().GetCustomizationItem(RedShirt).modelInCache, 900), "the items' bundle never downloaded");
        CharacterCustomizationManager.Get().RequestLoadPackages(new List<string> { "customization_base" });
        Assert.True(RunUntil(() => CharacterCustomizationManager.Get().GetCustomizationItem(RedShirt).model != null, 900), "the items' bundle never loaded");
    }

    /// <summary>Runs frames until the condition holds, giving the download and unzip threads time between frames.</summary>
    static bool RunUntil(Func<bool> condition, int maxFrames)
    {
        // The condition is checked before each frame and once more after the last, so a maxFrames
        // of 0 still tests it once.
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
        // Reads the stored outfit again, so the assert sees what was saved and not just what the
        // handler wears.
        holder.ReadPlayerDataFromPrefs(false);
        return holder.GetDataList(slot);
    }

    [Fact]
    public void EquippingAnItemReplacesTheSlotsItemAndRemovingItFallsBackToTheDefault()
    {
        BootWithBundles();
        var player = PlayerCustomizationDataManager.Get();

        Assert.Contains(WhiteShirt, striker.GetEquippedItems());
        // Equipping blue after red leaves only blue in the shirt slot and saves it.
        Assert.True(player.Equip(Striker, RedShirt));
        Assert.True(player.Equip(Striker, BlueShirt));
        Assert.Contains(BlueShirt, striker.GetEquippedItems());
        Assert.DoesNotContain(RedShirt, striker.GetEquippedItems());
        Assert.DoesNotContain(WhiteShirt, striker.GetEquippedItems());
        Assert.Contains(BlueShirt, Saved(Striker));

        // With the slot emptied, the default white shirt comes back and blue leaves the saved
        // list.
        player.Unequip(Striker, BlueShirt);
        Assert.Contains(WhiteShirt, striker.GetEquippedItems());
        Assert.DoesNotContain(BlueShirt, striker.GetEquippedItems());
        Assert.DoesNotContain(BlueShirt, Saved(Striker));
    }

    [Fact]
    public void TheOpponentsCustomizationFromTheServerIsAppliedToTheOpponent()
    {
        Boot(Host(Content));
        Assert.True(RunUntil(() => CustomizationDownloadsManager.Get().BundleCacheReady(), 900), "the manifest never loaded");
        var fromServer = new player_customization();
        // Server items arrive as one comma-joined string per slot, here "121,111".
        fromServer.equipped_items.Add(new customization_info { slot_id = Striker, equipped_items = RedShirt + "," + LongHair });

        Manager<PlayerCustomizationDataHolder>.Get().ReadOpponentDataFromServer(fromServer, null);

        // The items are applied over frames, so the test waits for them. Long hair replaces the
        // default short hair, and the player's own striker stays untouched.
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
        // Ends the first launch; the stored outfit stays for the second boot.
        Dispose();

        BootWithBundles();

        Assert.True(RunUntil(() => striker.GetEquippedItems().Contains(RedShirt), 300), "the saved shirt was not put on");
        Assert.DoesNotContain(WhiteShirt, striker.GetEquippedItems());
        // The red shirt was saved for the striker slot only.
        Assert.DoesNotContain(RedShirt, goalkeeper.GetEquippedItems());
    }

    [Fact]
    public void AManifestThatFailsToDownloadIsReportedToTheListeners()
    {
        var changes = new List<AssetBundleDownloadsManager.DownloadManagerState>();
        // The host serves the data folder instead of the content, and the manifest request there
        // gets a 404.
        Boot(Host(Application.persistentDataPath));
        // Subscribed after Boot has resumed the downloads; the wait below runs until the
        // Background state is reported.
        CustomizationDownloadsManager.Get().OnDownloadStateChanged += (sender, e) => changes.Add(e.newState);

        Assert.True(EngineLoop.RunUntil(() => changes.Contains(AssetBundleDownloadsManager.DownloadManagerState.Background), 1200), "the failure never reached the listeners");
        Assert.True(CustomizationDownloadsManager.Get().HasTimeouted());
        string error;
        Assert.True(AssetBundleManager2.GetManifestError(Utility.GetPlatformName(), out error));
        Assert.Contains("404", error);
        // The default shirt stays on when nothing downloads.
        Assert.Contains(WhiteShirt, striker.GetEquippedItems());
    }

    /// <summary>
    /// Records each package's download error by name; a null entry means the download ended with no
    /// error.
    /// </summary>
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
        // The host folder holds only customization_base, plus a manifest copy with one more bundle
        // line appended, so that bundle is listed but absent.
        string folder = Path.Combine(Application.persistentDataPath, "host"), bundles = Path.Combine(folder, "gfx-1", "Linux");
        Directory.CreateDirectory(bundles);
        File.Copy(Path.Combine(Bundles, "customization_base"), Path.Combine(bundles, "customization_base"));
        File.WriteAllText(Path.Combine(bundles, "Linux"), File.ReadAllText(Path.Combine(Bundles, "Linux"))
            + "bundle customization_extra 0cc175b9c0f1b6a831c399e269772661\n");
        var listener = new Listener();
        Boot(Host(folder));
        CustomizationDownloadsManager.Get().Subscribe(listener);

        // Requests only the extra bundle; the test still waits for customization_base as well,
        // which downloads without being requested here.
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
        string url = Host(Path.GetDirectoryName(Bundles));
        string destination = Path.Combine(Application.persistentDataPath, "unzipped");
        bool done = false;
        string failure = null;

        // The zip is fetched from the gfx-1 folder. The first callback runs on success, and the
        // second receives the error text.
        downloader.DownloadZippedFiles(url + "/Linux.zip", destination, () => done = true, e => { failure = e; done = true; });

        Assert.True(RunUntil(() => done, 3000));
        Assert.Null(failure);
        // The unpacked bundle matches the source file, so the zip holds the Linux folder's files
        // at its root.
        Assert.Equal(File.ReadAllText(Path.Combine(Bundles, "customization_base")),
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
            // This entry's path climbs out of the destination folder.
            zip.AddEntry("../outside.txt", "out");
            zip.Save(Path.Combine(folder, "escaping.zip"));
        }
        string url = Host(folder);
        string destination = Path.Combine(Application.persistentDataPath, "unzipped");
        var failures = new List<string>();
        bool succeeded = false;

        // Both downloads share one destination. The failures are expected in this order, with the
        // missing file's 404 first.
        downloader.DownloadZippedFiles(url + "/missing.zip", destination, () => succeeded = true, failures.Add);
        downloader.DownloadZippedFiles(url + "/escaping.zip", destination, () => succeeded = true, failures.Add);

        Assert.True(RunUntil(() => failures.Count == 2 || succeeded, 3000));
        Assert.False(succeeded);
        Assert.Contains("404", failures[0]);
        Assert.Contains("outside", failures[1]);
        // Not even the entry that stays inside the folder is written, so the whole zip is refused
        // before any file is extracted.
        Assert.False(File.Exists(Path.Combine(destination, "inside.txt")));
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "outside.txt")));
    }
}
