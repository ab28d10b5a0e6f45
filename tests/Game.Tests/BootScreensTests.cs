using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ConfigHost;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>The boot scene's popups and pages that the game opens by name or from a button: the network error,
/// the options, the newsfeed's input blocker, the tier cards' texts, the configuration's waiting panel and the
/// customize page, over the stand-in servers and the screens' own buttons.</summary>
public class BootScreensTests : EngineTest, IDisposable
{
    GameServer server;
    ConfigHostServer host;
    UIRoot root;
    readonly System.Collections.Generic.List<string> faults = new System.Collections.Generic.List<string>();

    public void Dispose()
    {
        Application.logMessageReceived -= Fault;
        server?.Dispose();
        host?.Dispose();
    }

    void Fault(string text, string stack, LogType type)
    {
        if (type == LogType.Exception) faults.Add(text + stack);
    }

    /// <summary>The configuration host's content (a newer configuration and the items' bundles) on a free port.</summary>
    string Host()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        host = new ConfigHostServer(Path.Combine(BootScene.ResourcesFolder, "..", "..", "stubs", "ConfigHost", "content"), port);
        host.Start();
        return host.Url;
    }

    /// <summary>The boot scene against the game server (stopped at once when not running) and the configuration
    /// host, if any.</summary>
    void Boot(ServerSettings settings, bool serverRunning = true, string configHost = null)
    {
        UIRoot.lastInputTime = -1f;
        UIRoot.InputsEnabled = true;
        settings.Port = 0;
        server = new GameServer(settings);
        server.Start();
        var port = server.Port;
        if (!serverRunning) server.Dispose();
        BootScene.Build(configHost, "127.0.0.1:" + port);
        root = UIRoot.Instance;
        Assert.True(Wait(() => root.waitingPanelGo.activeSelf || ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady));
        Assert.Equal(configHost != null, root.waitingPanelGo.activeSelf);
        Assert.True(Wait(() => ConfigurationManager.Instance.dataReady), "configuration never ready");
    }

    static bool Wait(Func<bool> condition, int frames = 1500)
    {
        for (var i = 0; i < frames && !condition(); i++)
        {
            EngineLoop.Frame();
            Thread.Sleep(2);
        }
        return condition();
    }

    /// <summary>Logs in as the start does and waits for the main page (the downloads the stand-in cannot serve time
    /// out first).</summary>
    void LogIn(ServerSettings settings = null, string configHost = null)
    {
        Boot(settings ?? new ServerSettings(), true, configHost);
        LoginManager.Instance.PreloaderLogin("test");
        Assert.True(Wait(() => PlayerData.Instance.dataPlayerReady), "no player data");
        EngineLoop.FrameTime = 0.25f;
        try
        {
            Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage"), "page " + UIManager.Instance.ActivePageName);
        }
        finally
        {
            EngineLoop.FrameTime = 1f / 30f;
        }
    }

    /// <summary>With the server stopped the network error shows over the wait connection panel, with Retry and
    /// Practice offline.</summary>
    [Fact]
    public void WithTheServerStoppedTheNetworkErrorOffersRetryAndPracticeOffline()
    {
        Boot(new ServerSettings(), false);
        LoginManager.Instance.PreloaderLogin("test");
        var error = root.networkErrorGo.GetComponent<UINetworkError>();
        Assert.True(Wait(() => error.tfRetryLabel.text != ""), "no network error");
        EngineLoop.Run(5);

        Assert.True(root.networkErrorGo.activeSelf);
        Assert.Same(root.networkErrorGo.GetComponent<UIPanel>(), root.GetFrontPanel(true));

        Assert.True(error.btRetry.gameObject.activeInHierarchy);
        Assert.True(error.btPracticeOffline.gameObject.activeInHierarchy);
        error.Signal_OnPracticeOfflineRelease();
        Assert.False(root.networkErrorGo.activeSelf);
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
    }

    /// <summary>Practice offline with the items' bundles loaded: quit from its pause popup shows the main page with
    /// no script fault (the offline login reads the customization items as the network error's path does).</summary>
    [Fact]
    public void PracticeOfflineQuitsToTheMainPageWithoutAFault()
    {
        Boot(new ServerSettings(), false, Host());
        AssetBundleDownloadsManager.ResumeAssetBundles();
        Assert.True(Wait(() => CustomizationDownloadsManager.Get().BundleCacheReady()), "the manifest never loaded");
        LoginManager.Instance.PreloaderLogin("test");
        var error = root.networkErrorGo.GetComponent<UINetworkError>();
        Assert.True(Wait(() => error.btPracticeOffline.gameObject.activeInHierarchy), "no network error");
        error.Signal_OnPracticeOfflineRelease();
        UITests.PlayPractice(() => root.MainPage.startPageMenu.Signal_OnPracticeRelease());
        var faults = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) faults.Add(text); };
        Application.logMessageReceived += log;
        root.GetComponentInChildren<UIIngamePage>(true).Signal_BtPauseRelease();
        EngineLoop.Frame();
        root.GetComponentInChildren<UIPausePopup>(true).Signal_BtQuitRelease();
        var shown = Wait(() => UIManager.Instance.ActivePageName == "MainPage", 300);
        Application.logMessageReceived -= log;
        Assert.True(shown, "page " + UIManager.Instance.ActivePageName);
        Assert.Empty(faults);
    }

    /// <summary>The options popup opens from the main page's button: sound switches off, the credits show their
    /// text over it and back closes them, and close leaves the main page.</summary>
    [Fact]
    public void TheOptionsPopupOpensFromTheMainPageAndSwitchesTheSound()
    {
        LogIn();
        root.MainPage.Signal_OnOptionsRelease();
        var options = UIManager.Instance.FrontPopup.GetComponent<UIOptionsPopup>();
        Assert.NotNull(options);
        Assert.True(options.soundToggle.IsOn);

        options.Signal_OnSoundRelease();
        Assert.False(GameAudioManager.Instance.SoundsEnabled);
        Assert.False(options.soundToggle.IsOn);
        options.Signal_OnCreditsRelease();
        Assert.True(root.creditsPanel.activeSelf);
        Assert.Equal("Made by the game team. Thanks for playing!", root.creditsPanel.GetComponent<UICredits>().tfCredits.text);
        UITests.PressBack();
        Assert.False(root.creditsPanel.activeSelf);
        Assert.Same(options.GetComponent<UIPopup>(), UIManager.Instance.FrontPopup);
        options.Signal_OnCloseRelease();
        Assert.Null(UIManager.Instance.FrontPopup);
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
    }

    /// <summary>The newsfeed's board blocks the main page's input with its popup while it shows.</summary>
    [Fact]
    public void TheNewsfeedBoardBlocksInputWhileItShows()
    {
        LogIn();
        SoccerNewsfeed.Instance.Game_OnBoardDidAppear();
        Assert.NotNull(UIManager.Instance.FrontPopup.GetComponent<UIInputBlockingPopup>());
        SoccerNewsfeed.Instance.Game_OnBoardDidDisappear();
        Assert.Null(UIManager.Instance.FrontPopup);
    }

    /// <summary>The tiers page's cards show the prize's amount and, for a tier above the player's level, the level
    /// it unlocks at.</summary>
    [Fact]
    public void TheTierCardsShowThePrizeAndTheLevelTheyUnlockAt()
    {
        LogIn();
        root.MainPage.startPageMenu.Signal_OnPlayRelease();
        Assert.True(Wait(() => root.TiersPage.tiersScroller.Items.Count > 1), "no tier cards");
        var card = root.TiersPage.tiersScroller.Items.First(c => c.GetTierData().id == 2);

        Assert.Equal("Prize: 900", card.tfPrizeValue.text);
        Assert.Equal("Unlocks at level 3", card.tfLocked.text);
        Assert.True(card.LevelLockObject.activeSelf);
    }

    /// <summary>A first launch downloads the host's newer configuration behind its waiting panel, which is gone once
    /// the game restarts on the new files, and the main page shows after the login.</summary>
    [Fact]
    public void TheConfigurationsWaitingPanelLeavesAfterTheNewDownload()
    {
        LogIn(null, Host());

        Assert.Equal(33, ConfigurationManager.Instance.GetUsedConfigurationVersion());
        Assert.False(root.waitingPanelGo.activeSelf);
    }

    /// <summary>The customize page, from the main page and the hub's striker, lists the striker's owned items (the
    /// configuration's defaults and one more the account holds) as owned, the worn ones selected; the picked one is
    /// put on, saved and sent to the server, which gives it back at the next session.</summary>
    [Fact]
    public void TheCustomizePageListsTheOwnedItemsAndPutsThePickedOneOn()
    {
        const int striker = soccer.PlayerCustomizationData.DataSlot.STRIKER;
        LogIn(new ServerSettings { StartingProducts = { { 121, 1 } } }, Host());
        root.MainPage.Signal_OnCustomizeRelease();
        EngineLoop.Frame();
        Assert.Equal("HubPage", UIManager.Instance.ActivePageName);
        UIBackgroundController.Instance.OnHubPageStrikerRelease();
        Assert.Equal("CustomizePage", UIManager.Instance.ActivePageName);

        var cells = root.CustomizePage.itemsContainer.GetComponentsInChildren<UIItemPickerItem>();
        Assert.Equal(new[] { 100, 110, 120, 121, 130, 140, 150 }, cells.Select(c => c.ItemId).OrderBy(id => id));
        Assert.All(cells, c => Assert.Equal("OWNED", c.GetComponentInChildren<LocalizedText>().text));
        Assert.True(cells.Single(c => c.ItemId == 120).IsSelected);
        Assert.True(Wait(() => CharacterCustomizationManager.Get().GetCustomizationItem(121).model != null), "the shirt's bundle never loaded");
        cells.Single(c => c.ItemId == 121).Signal_OnItemClicked();

        Assert.True(cells.Single(c => c.ItemId == 121).IsSelected);
        Assert.False(cells.Single(c => c.ItemId == 120).IsSelected);
        Assert.True(soccer.PlayerCustomizationDataManager.Get().IsEquipped(striker, 121, true));
        var holder = Manager<soccer.PlayerCustomizationDataHolder>.Get();
        holder.ReadPlayerDataFromPrefs(false);
        Assert.Contains(121, holder.GetDataList(striker));
        holder.SetDataList(striker, new System.Collections.Generic.List<int>(), null);
        EngineLoop.Run(10);
        ServerConnection.Instance.RestartGame();
        LoginManager.Instance.PreloaderLogin("again");
        Assert.True(Wait(() => holder.GetDataList(striker).Contains(121)), "the server did not keep the outfit");
    }

    /// <summary>The asset bundle manifests may load before the login: the outfit the server keeps is put on once both
    /// are there, with no script fault.</summary>
    [Fact]
    public void TheSavedOutfitIsPutOnWhenTheManifestsLoadBeforeTheLogin()
    {
        var faults = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) faults.Add(text); };
        Application.logMessageReceived += log;
        try
        {
            Boot(new ServerSettings { StartingProducts = { { 121, 1 } }, StartingEquipment = { { soccer.PlayerCustomizationData.DataSlot.STRIKER, "121" } } }, true, Host());
            AssetBundleDownloadsManager.ResumeAssetBundles();
            Assert.True(Wait(() => CustomizationDownloadsManager.Get().BundleCacheReady()), "the manifest never loaded");
            LoginManager.Instance.PreloaderLogin("test");
            var striker = soccer.PlayerCustomizationDataManager.Get().GetCustomizationHandlerForSlot(soccer.PlayerCustomizationData.DataSlot.STRIKER);
            Assert.True(Wait(() => striker.GetEquippedItems() != null && striker.GetEquippedItems().Contains(121)), "the saved shirt was not put on");
            Assert.Empty(faults);
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
    }
    /// <summary>A bag won, then a reconnect (the game starts its session again): pause, Quit and its confirm in the
    /// next match lead to the reward page, which shows no bag, with no script fault; the quit's xp, the tier's loss
    /// xp of a changed configuration that game and server share, is what the page shows.</summary>
    [Fact]
    public void QuittingAMatchAfterAReconnectShowsTheRewardPage()
    {
        var content = ServerSettings.HostContent();
        var version = File.ReadAllText(Path.Combine(content, "latest.txt")).Trim();
        var changed = Path.Combine(Path.GetTempPath(), "xp-configuration");
        Directory.CreateDirectory(Path.Combine(changed, version, "config"));
        File.WriteAllText(Path.Combine(changed, "latest.txt"), version);
        File.WriteAllText(Path.Combine(changed, version, "config", "GameConfiguration.json"), System.Text.RegularExpressions.Regex.Replace(
            File.ReadAllText(Path.Combine(content, version, "config", "GameConfiguration.json")), "(\"xpRewardLose\": {\\s*\"_value\": )5", "${1}9"));
        var settings = new ServerSettings { BotWaitSeconds = 0.2f, MatchStartDelaySeconds = 0.2f };
        settings.ReadConfiguration(changed);
        LogIn(settings);
        var bags = Manager<TimedBagManager>.Get();
        ServerConnection.Instance.SendBotMatchEnded(1, 3, 1, 3, 1, false, 1);
        Assert.True(Wait(() => bags.HaveWonTimedBag));
        ServerConnection.Instance.RestartGame();
        LoginManager.Instance.PreloaderLogin("again");
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage"), "page " + UIManager.Instance.ActivePageName);
        root.MainPage.startPageMenu.Signal_OnFreeKicksRelease();
        Assert.True(Wait(() => root.TiersPage.tiersScroller.Items.Count > 0), "no tier cards");
        root.TiersPage.GetActualTiers().Signal_OnPressed();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage" && !root.IngamePage.IsCountdownActive()), "page " + UIManager.Instance.ActivePageName);
        Application.logMessageReceived += Fault;

        GameManager.Instance.CurrentTierData.rewardXpLoss = 9;
        var xp = PlayerData.Instance.userData.xp;

        root.IngamePage.Signal_BtPauseRelease();
        EngineLoop.Frame();
        root.GetComponentInChildren<UIPausePopup>(true).Signal_BtQuitRelease();
        var quit = root.GetComponentInChildren<UIQuitConfirmPopup>(true);
        Assert.True(Wait(() => UIManager.Instance.FrontPopup == quit.GetComponent<UIPopup>(), 30), "no quit confirm");
        quit.Signal_BtQuitRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage"), "page " + UIManager.Instance.ActivePageName);
        Assert.True(Wait(() => root.RewardPage.btBackStandard.gameObject.activeSelf), "no back button");
        Assert.False(bags.HaveWonTimedBag);
        Assert.Empty(faults);
        Assert.True(Wait(() => root.RewardPage.flyerExp.activeSelf, 300), "no xp shown");
        Assert.StartsWith("+9 ", root.RewardPage.flyerExp.transform.Find("tfValue").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Wait(() => PlayerData.Instance.userData.xp == xp + 9, 300), "xp " + xp + " -> " + PlayerData.Instance.userData.xp);
    }
}
