/*
 * Runs whole configuration boots against a local host that serves a fresh copy of the stub
 * content. The tests check which version the game ends up using and the values parsed from it.
 * Each launch resets the engine loop, rebuilds the scene objects and waits for the data, but files
 * saved by one launch are what the next launch in the same test finds, so the order of launches
 * matters. The host's advertised version is chosen by rewriting its latest.txt before each server
 * starts. The last two tests check texts, both as shown on screens and as named in the source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ConfigHost;
using UnityEngine;
using Xunit;

/// <summary>
/// Configuration at boot: ConfigurationManager checks the host's version file, then uses the bundled files,
/// the saved ones or a downloaded set, and parses them into the values the game reads.
/// </summary>
public class ConfigurationTests : EngineTest, IDisposable
{
    /// <summary>
    /// The version of the bundled files, and bag 201's price in the bundled set and in the hosted
    /// version 33 set.
    /// </summary>
    const int Bundled = 32;
    const int BundledBagPrice = 250;
    const int HostedBagPrice = 300;

    readonly string hostFolder;
    readonly List<ConfigHostServer> hosts = new List<ConfigHostServer>();

    /// <summary>
    /// Each test starts from an untouched copy, since tests move the version folder, break files or
    /// change prices in it.
    /// </summary>
    public ConfigurationTests()
    {
        hostFolder = Path.Combine(Path.GetTempPath(), "game-tests-confighost");
        if (Directory.Exists(hostFolder)) Directory.Delete(hostFolder, true);
        Copy(Path.Combine(RepoRoot, "stubs", "ConfigHost", "content"), hostFolder);
    }

    public void Dispose()
    {
        foreach (var host in hosts) host.Dispose();
    }

    static string RepoRoot
    {
        get
        {
            // Walks up from the test binary's folder until one holds Game.csproj, and throws once
            // the file system root has been passed.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) return dir.FullName;
            }
            throw new DirectoryNotFoundException("Game.csproj not found");
        }
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (var dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    static int FreePort()
    {
        // Port 0 makes the system assign a free loopback port. It is read back before the listener
        // stops, so the server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Serves the host folder with the given version in its "latest" file.</summary>
    string Host(int latest)
    {
        // Written before the server starts; each call starts another server, and Dispose stops
        // them all.
        File.WriteAllText(Path.Combine(hostFolder, "latest.txt"), latest.ToString());
        var host = new ConfigHostServer(hostFolder, FreePort());
        host.Start();
        hosts.Add(host);
        return host.Url;
    }

    static string NoHost()
    {
        // Points at a just-freed port where no server is started, so the version check cannot
        // connect.
        return "http://127.0.0.1:" + FreePort();
    }

    /// <summary>The hosted version's game configuration file, which a test may change.</summary>
    string HostedFile(string name)
    {
        // Files under the '33' folder are what a download of version 33 brings.
        return Path.Combine(hostFolder, "33", "config", name);
    }

    static void Set(object o, string field, object value)
    {
        // Reaches fields by name, public or not; if a field is renamed, GetField returns null and
        // the call throws.
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }

    static TextAsset DataFile(string name)
    {
        // The asset's name drops the extension, e.g. 'GameConfiguration' for
        // GameConfiguration.json.
        return new TextAsset(File.ReadAllBytes(Path.Combine(RepoRoot, "Game", "Resources", name))) { name = Path.GetFileNameWithoutExtension(name) };
    }

    /// <summary>A launch: the scene objects configuration needs, pointed at the host, run until the data is ready.
    /// The data folder and the saved settings carry over from an earlier launch.</summary>
    ConfigurationManager Launch(string configHost)
    {
        // Clears the previous launch's scene so every object below is new.
        EngineLoop.Reset();
        EngineLoop.SceneObject<TaskExecutorScript>("TaskExecutor", null);
        EngineLoop.SceneObject<TimeManager>("TimeManager", null);
        var unzip = EngineLoop.SceneObject<CompressedFileDownloader>("CompressedFileDownloader", null);
        EngineLoop.SceneObject<ConfigurationDownloader>("ConfigurationDownloader", d =>
        {
            Set(d, "compressedFileDownloader", unzip);
            // Caps the download attempts at two; the whole boot must finish within the 600 frames
            // waited for below.
            Set(d, "maxAttemptCount", 2);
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
        EngineLoop.SceneObject<PlayerData>("PlayerData", null);
        EngineLoop.SceneObject<GiftingManager>("GiftingManager", null);
        EngineLoop.SceneObject<CustomizationDownloadsManager>("CustomizationDownloadsManager", null);
        EngineLoop.SceneObject<OfficialKitsDownloadsManager>("OfficialKitsDownloadsManager", null);
        EngineLoop.SceneObject<TiersAndStadiumsDownloadsManager>("TiersAndStadiumsDownloadsManager", null);
        EngineLoop.SceneObject<CareerSnapsDownloadsManager>("CareerSnapsDownloadsManager", null);
        EngineLoop.SceneObject<SpecialEventsDownloadsManager>("SpecialEventsDownloadsManager", null);
        EngineLoop.SceneObject<ServerConnection>("ServerConnection", s => s.serverDataList = Servers());
        // The host URL is set before the configuration manager is created.
        BuildConfigurationHandling.ConfigurationData.SetCustomData(configHost);
        var configuration = EngineLoop.SceneObject<ConfigurationManager>("ConfigurationManager", c =>
        {
            c.testConfigurationFile = DataFile("GameConfiguration.json");
            c.testValueMapFile = DataFile("ValueMap.json");
            c.testLocalizationFile = DataFile("translations.xml");
            c.testTreatABTestConfigFile = DataFile("TreatABTestConfiguration.xml");
            Set(c, "PromoSystems", new ConfigurationManager.PromoSystemData[0]);
        });
        Assert.True(EngineLoop.RunUntil(() => configuration.dataReady, 600), "configuration never became ready");
        return configuration;
    }

    static List<ServerData> Servers()
    {
        var list = new List<ServerData>();
        foreach (ServerData.ServerCategory category in new[]
        {
            ServerData.ServerCategory.Local, ServerData.ServerCategory.Development, ServerData.ServerCategory.Staging,
            ServerData.ServerCategory.Live, ServerData.ServerCategory.Test, ServerData.ServerCategory.Jaldetec,
            ServerData.ServerCategory.NVirginia, ServerData.ServerCategory.Gentile, ServerData.ServerCategory.Dalmenex,
            ServerData.ServerCategory.Lorledor, ServerData.ServerCategory.Renvedex, ServerData.ServerCategory.Dev_db_nv,
        })
        {
            // Nothing can connect to port 0, so no game server is reached. Only the Local entry
            // gets defaults for the three predefined sets.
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

    static int BagPrice(ConfigurationManager configuration)
    {
        // Looks up bag 201, then the product under its tag, and returns that product's price.
        return configuration.GetProductInfo(configuration.GetBagInfo(201).tag).price;
    }

    static void JoinAbTest(string test, string group)
    {
        SoccerABTests.Instance.TreatABTestData(new[] { new soccer.ab_test_info { name = test, group = group } });
    }

    [Fact]
    public void TheShippedFilesParseIntoTheValuesTheGameReads()
    {
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // German culture writes decimals with a comma, so parsing that followed the thread culture
        // would misread values such as the 0.5 volume. The culture is restored in finally even if
        // the launch assertion fails.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        ConfigurationManager configuration;
        try
        {
            configuration = Launch(Host(Bundled));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        Assert.Equal(Bundled, configuration.GetUsedConfigurationVersion());
        var bag = configuration.GetBagInfo(201);
        Assert.Equal(BagData.BagCategory.common, bag.category);
        Assert.Equal(3, bag.ItemNumber);
        Assert.Equal(BundledBagPrice, BagPrice(configuration));

        var tier = configuration.tiersData[1];
        Assert.Equal(100, tier.entryFee);
        Assert.Equal(180, tier.prize);
        Assert.Equal(0.5f, tier.ambienceSoundVolume);

        // The base value is 10. Group B of bonus_test gives 20, while group C gets back the
        // fallback passed in, 5.
        Assert.Equal(10, configuration.GetAbTestedSocialParameter("abTestedBonus", 0));
        JoinAbTest("bonus_test", "B");
        Assert.Equal(20, configuration.GetAbTestedSocialParameter("abTestedBonus", 0));
        JoinAbTest("bonus_test", "C");
        Assert.Equal(5, configuration.GetAbTestedSocialParameter("abTestedBonus", 5));

        Assert.Equal("Updating configuration...", LocalizationManager.Instance.GetLocaleString("update_config_file"));
    }

    [Fact]
    public void ANewerRemoteVersionIsDownloadedAndSavedWhileAnOlderOrEqualOneKeepsTheSavedFiles()
    {
        var configuration = Launch(Host(33));
        Assert.Equal(33, configuration.GetUsedConfigurationVersion());
        Assert.Equal(HostedBagPrice, BagPrice(configuration));
        // The downloaded set is saved to the data folder, which the later launches reuse.
        Assert.Contains("configVersionName", File.ReadAllText(Path.Combine(Application.persistentDataPath, "GameConfiguration.json")));

        // A set downloaded again would carry this price.
        File.WriteAllText(HostedFile("GameConfiguration.json"), File.ReadAllText(HostedFile("GameConfiguration.json")).Replace("\"_value\": 300", "\"_value\": 999"));

        // Same version, so the saved files are used and the 999 price on the host never arrives.
        configuration = Launch(Host(33));
        Assert.Equal(33, configuration.GetUsedConfigurationVersion());
        Assert.Equal(HostedBagPrice, BagPrice(configuration));

        // An older advertised version also keeps the saved version 33.
        configuration = Launch(Host(31));
        Assert.Equal(33, configuration.GetUsedConfigurationVersion());
        Assert.Equal(HostedBagPrice, BagPrice(configuration));
    }

    [Fact]
    public void AFailedVersionCheckFallsBackToTheBundledFilesOnAFirstLaunchAndKeepsTheSavedOnesAfter()
    {
        var configuration = Launch(NoHost());
        Assert.Equal(Bundled, configuration.GetUsedConfigurationVersion());
        Assert.Equal(BundledBagPrice, BagPrice(configuration));

        var host = Host(33);
        // Overwrites the version Host just wrote with a page that is not a number; the launch is
        // expected to fall back to the bundled files.
        File.WriteAllText(Path.Combine(hostFolder, "latest.txt"), "<html>Service Unavailable</html>");
        configuration = Launch(host);
        Assert.Equal(Bundled, configuration.GetUsedConfigurationVersion());

        // Saves version 33, so the next launch without a host uses the saved files rather than the
        // bundled ones.
        Launch(Host(33));
        configuration = Launch(NoHost());
        Assert.Equal(33, configuration.GetUsedConfigurationVersion());
        Assert.Equal(HostedBagPrice, BagPrice(configuration));
    }

    [Fact]
    public void AFailedDownloadOrABrokenDownloadedFileGivesTheBundledFiles()
    {
        // With the version folder renamed, the download of version 33 fails.
        Directory.Move(Path.Combine(hostFolder, "33"), Path.Combine(hostFolder, "gone"));
        var configuration = Launch(Host(33));
        Assert.Equal(Bundled, configuration.GetUsedConfigurationVersion());
        Assert.Equal(BundledBagPrice, BagPrice(configuration));

        Directory.Move(Path.Combine(hostFolder, "gone"), Path.Combine(hostFolder, "33"));
        // Cut-off JSON makes the downloaded set fail to parse.
        File.WriteAllText(HostedFile("GameConfiguration.json"), "{ \"gameConfig\": [ ");
        configuration = Launch(Host(33));
        Assert.Equal(Bundled, configuration.GetUsedConfigurationVersion());
        Assert.Equal(BundledBagPrice, BagPrice(configuration));
    }

    [Fact]
    public void AMissingSavedFileIsDownloadedAgainEvenWhenTheVersionIsCurrent()
    {
        Launch(Host(33));
        // Only ValueMap.json is removed. The host's copy now prices tier 1 at 120, a value that
        // can only come from this rewritten file, so it proves a new download.
        File.Delete(Path.Combine(Application.persistentDataPath, "ValueMap.json"));
        File.WriteAllText(HostedFile("ValueMap.json"), "{ \"valueMap\": { \"tier1_price\": 120, \"tier1_prize\": 180 } }");

        var configuration = Launch(Host(33));
        Assert.Equal(120, configuration.tiersData[1].entryFee);
    }

    /// <summary>The boot scene's screens show texts with their numbers, not keys, in each language: the reward page's
    /// chat balloon, the slot of a bag the server has opening on the main page, and the countdown the deal's timer reads.</summary>
    [Fact]
    public void TheScreensShowTextsWithTheirNumbersInEachLanguage()
    {
        BootScene.Build(null, null);
        Assert.True(EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300));
        var root = UIRoot.Instance;
        // 3725 seconds is 1 h 2 min 5 s; both expected strings leave out the seconds and end with
        // a space.
        Manager<TimedBagManager>.Get().Initialize(new List<soccer.user_timed_bag> { new soccer.user_timed_bag { id = 1, slot_id = 0, remaining_time = 3725 } });
        foreach (var (language, phrase, opening, time) in new[] { ("en", "Well played!", "Opening", "1h 02m "), ("es", "¡Bien jugado!", "Abriendo", "1 h 02 min ") })
        {
            LocalizationManager.Instance.ChangeLanguage(language);
            root.RewardPage.chatMenu.ShowChat(GameManager.PlayerRole.Opponent, ChatManager.ChatIDs.chat_fk_5);
            Assert.Equal(phrase, root.RewardPage.chatMenu.opponentBalloon.text);
            UIManager.Instance.GoToPage("MainPage");
            // Five frames let the main page draw its bag slots in the new language.
            EngineLoop.Run(5);
            Assert.Equal(opening, root.MainPage.timedBagsBar.items[0].tfState.text);
            Assert.Equal(time, UIRoot.SecondsToTimeString(3725));
        }
    }

    /// <summary>Every text key the game's code names outright is in each language of the texts file.</summary>
    [Fact]
    public void EveryKeyTheCodeNamesIsInEachLanguage()
    {
        // Collects every string literal passed as the first argument to GetLocaleString or
        // SetLocalizationId and followed by ',' or ')'; keys built at run time are not matched.
        // For example, GetLocaleString("update_config_file") gives the key update_config_file.
        var keys = Directory.GetFiles(Path.Combine(RepoRoot, "Game", "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"(?:GetLocaleString|SetLocalizationId)\(\s*""([^""]+)""\s*[,)]").Cast<Match>())
            .Select(m => m.Groups[1].Value).Distinct().ToList();
        // Without this, a pattern that matched nothing would let the test pass with no keys
        // checked.
        Assert.NotEmpty(keys);
        foreach (var language in XDocument.Load(Path.Combine(RepoRoot, "Game", "Resources", "translations.xml")).Root.Elements("language"))
        {
            var ids = language.Elements("text").Select(t => (string)t.Attribute("id")).ToList();
            // Except leaves the keys that are missing from this language's text ids.
            Assert.Empty(keys.Except(ids));
        }
    }
}
