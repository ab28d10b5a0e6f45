using System;
using System.Linq;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>The screens a player goes through on every visit, driven through their own buttons over the boot
/// scene and the game server stand-in: the main page into a match, and the popups and panels over them.</summary>
public class UITests : EngineTest, IDisposable
{
    GameServer server;
    readonly int port;
    readonly UIRoot root;

    public UITests()
    {
        UIRoot.lastInputTime = -1f;
        UIRoot.InputsEnabled = true;
        server = StartServer(0);
        port = server.Port;
        BootScene.Build(null, "127.0.0.1:" + port);
        root = UIRoot.Instance;
        Assert.True(EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300));
    }

    public void Dispose()
    {
        server.Dispose();
    }

    static GameServer StartServer(int port)
    {
        var s = new GameServer(new ServerSettings { Port = port, BotWaitSeconds = 0.2f, MatchStartDelaySeconds = 0.2f });
        s.Start();
        return s;
    }

    T Screen<T>(string name) where T : Component
    {
        return UIRoot.Instance.transform.Find(name).GetComponent<T>();
    }

    public static bool Wait(Func<bool> condition, int frames = 600)
    {
        for (var i = 0; i < frames; i++)
        {
            if (condition()) return true;
            EngineLoop.Frame();
            Thread.Sleep(2);
        }
        return condition();
    }

    /// <summary>Logs in as the start does once the configuration is ready, and waits for the main page (the
    /// downloads the stand-in cannot serve time out first).</summary>
    void LogIn()
    {
        LoginManager.Instance.PreloaderLogin("test");
        WaitForMainPage();
    }

    void WaitForMainPage()
    {
        // The session state must arrive within the game's own timeout while frames run at their usual length;
        // only then do the frames stretch to let the downloads the stand-in cannot serve time out.
        var sessionStateArrived = typeof(ServerConnection).GetField("sessionStateArrived", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Assert.True(Wait(() => (bool)sessionStateArrived.GetValue(ServerConnection.Instance)), "no session state");
        var frameTime = EngineLoop.FrameTime;
        EngineLoop.FrameTime = 0.25f;
        try
        {
            Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage" && ServerConnection.Instance.IsConnected()), "page " + UIManager.Instance.ActivePageName);
        }
        finally
        {
            EngineLoop.FrameTime = frameTime;
        }
    }

    /// <summary>The device's back button, pressed for one frame.</summary>
    public static void PressBack()
    {
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.Frame();
        Input.SetKey(KeyCode.Escape, false);
    }

    /// <summary>Play on the main page, then the first tier's card, as the player would.</summary>
    void PlayAMatch()
    {
        LogIn();
        PlayFromTheMainPage();
    }

    void PlayFromTheMainPage()
    {
        Screen<UIMainPage>("MainPage").startPageMenu.Signal_OnPlayRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "TiersPage"), "page " + UIManager.Instance.ActivePageName);
        Screen<UITiersPage>("TiersPage").GetActualTiers().Signal_OnPressed();
        Assert.Equal("MatchMakingPage", UIManager.Instance.ActivePageName);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 900), "page " + UIManager.Instance.ActivePageName);
    }

    /// <summary>The currency bar shows both wallets after login; the main page's Practice plays shots at the targets.</summary>
    [Fact]
    public void PracticeFromTheMainPagePlaysShotsAfterALoginThatShowsTheWallet()
    {
        LogIn();
        var bar = Manager<CurrencyBarManager>.Get().CurrencyBar;
        Assert.Equal(DALTETEC.Core.StringUtils.FormatGroupSeparator((int)PlayerData.Instance.userData.hardCurrency.Value), bar.tfHardCurrency.text);

        PlayPractice(() => Screen<UIMainPage>("MainPage").startPageMenu.Signal_OnPracticeRelease());
    }

    /// <summary>Practice starts from the press, shooting at the targets with no opponent; a swipe shoots.</summary>
    public static void PlayPractice(Action press)
    {
        press();
        var data = Manager<Soccer.GameplayManager>.Get().GetStateData();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage" && data.playerInputs.inputsEnabled, 900), "page " + UIManager.Instance.ActivePageName);
        Assert.True(GameManager.Instance.IsInPracticeGameplay);
        Assert.Equal(Soccer.GameplayManager.GameType.Targets, data.gameType);

        Vector2 start = data.cameraManager.cam.WorldToScreenPoint(data.ballPhysics.transform.position);
        Input.mousePosition = start;
        Input.SetMouseButton(0, true);
        for (var i = 1; i <= 7; i++)
        {
            EngineLoop.Frame();
            Input.mousePosition = start + new Vector2(0f, 300f) * Mathf.Min(1f, i / 6f);
        }
        Input.SetMouseButton(0, false);
        Assert.True(Wait(() => data.ballPhysics.playerStats.shots == 1, 100));
    }

    /// <summary>The hub (the main page's Customize) opens for a new player who owns a ball but has none equipped.</summary>
    [Fact]
    public void HubOpensForANewPlayer()
    {
        server.Dispose();
        server = new GameServer(new ServerSettings { Port = port, StartingProducts = { { 5000, 1 } } });
        server.Start();
        LogIn();

        Screen<UIMainPage>("MainPage").Signal_OnCustomizeRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "HubPage"), "page " + UIManager.Instance.ActivePageName);
        Assert.True(Screen<UIHubPage>("HubPage").ElementsEnabled);
    }

    /// <summary>The first start shows the login page by itself and logs in on Guest; a second start with the same
    /// data folder logs in by itself and shows the main page.</summary>
    [Fact]
    public void SecondStartLogsInByItself()
    {
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "LoginPage"), "page " + UIManager.Instance.ActivePageName);
        Screen<UILoginPage>("LoginPage").Signal_OnGuestRelease();
        WaitForMainPage();

        StartAgain();
    }

    /// <summary>A new start of the game with the same data folder, which logs in by itself.</summary>
    void StartAgain()
    {
        ServerConnection.Instance.DisconnectFromServer();
        EngineLoop.Reset();
        ServerConnection.initSessionStateArrived = false;
        ServerConnection.initPlayerDataArrived = false;
        foreach (var manifest in Manifests) AssetBundles2.AssetBundleManager2.SetAssetBundleManifest(manifest, null);
        BootScene.Build(null, "127.0.0.1:" + port);
        WaitForMainPage();
    }

    /// <summary>With the server's rate setting on, the main page asks for a rating by the configuration's rules: from
    /// the second start on, after the fifth won match, the last one won; the first start's win and the fourth win ask
    /// nothing.</summary>
    [Fact]
    public void MainPageAsksForARatingAfterTheFifthWinFromTheSecondStart()
    {
        server.Dispose();
        server = new GameServer(new ServerSettings { Port = port, BotWaitSeconds = 0.2f, MatchStartDelaySeconds = 0.2f, RateItEnabled = true });
        server.Start();
        PlayAMatch();
        Assert.False(WinAndGoBackAsksForARating());
        StartAgain();
        for (var win = 2; win <= 5; win++)
        {
            PlayFromTheMainPage();
            Assert.True(win == 5 == WinAndGoBackAsksForARating(), "win " + win);
        }
    }

    bool WinAndGoBackAsksForARating()
    {
        var page = Screen<UIRewardPage>("RewardPage");
        EndMatch(PlayerData.Instance.userData.id);
        Assert.True(Wait(() => page.btBackStandard.gameObject.activeSelf), "no back button");
        page.Signal_OnBackRelease();
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
        return Wait(() => UIManager.Instance.FrontPopup != null && UIManager.Instance.FrontPopup.name == "UserRatePopup", 200);
    }

    [Fact]
    public void MainPagePlayLeadsToAMatch()
    {
        PlayAMatch();

        Assert.Equal(ClientState.Playing, ServerConnection.Instance.CurrentState);
        Assert.True(Manager<Soccer.GameplayManager>.Get().IsGameStarted());
    }

    [Fact]
    public void PauseAndQuitConfirmOpenAndCloseFromTheirButtons()
    {
        PlayAMatch();
        var ingame = Screen<UIIngamePage>("IngamePage");
        var pause = Screen<UIPausePopup>("PausePopup");
        var quit = Screen<UIQuitConfirmPopup>("QuitConfirmPopup");
        Assert.True(Wait(() => !ingame.IsCountdownActive(), 3000), "kick-off countdown");  // pause is ignored until it ends

        ingame.Signal_BtPauseRelease();
        Assert.Same(pause.GetComponent<UIPopup>(), UIManager.Instance.FrontPopup);
        EngineLoop.Frame();
        pause.Signal_BtContinueRelease();
        Assert.True(Wait(() => UIManager.Instance.FrontPopup == null, 30), "pause stays after Continue");

        ingame.Signal_BtPauseRelease();
        EngineLoop.Frame();
        PressBack();
        Assert.True(Wait(() => UIManager.Instance.FrontPopup == null, 30), "pause stays after back");

        ingame.Signal_BtPauseRelease();
        EngineLoop.Frame();
        pause.Signal_BtQuitRelease();
        Assert.True(Wait(() => UIManager.Instance.FrontPopup == quit.GetComponent<UIPopup>(), 30), "no quit confirm");
        quit.Signal_BtKeepPlayingRelease();
        Assert.True(Wait(() => UIManager.Instance.FrontPopup == null, 30), "quit confirm stays");

        Assert.Equal("IngamePage", UIManager.Instance.ActivePageName);
        Assert.Equal(ClientState.Playing, ServerConnection.Instance.CurrentState);

        ingame.Signal_BtPauseRelease();
        EngineLoop.Frame();
        pause.Signal_BtQuitRelease();
        Assert.True(Wait(() => UIManager.Instance.FrontPopup == quit.GetComponent<UIPopup>(), 30), "no quit confirm");
        quit.Signal_BtQuitRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName != "IngamePage", 300), "the match goes on after quit");
        Assert.Null(UIManager.Instance.FrontPopup);
    }

    [Fact]
    public void NetworkErrorShowsOnALostConnectionAndRetryReconnects()
    {
        LogIn();
        server.Dispose();
        Assert.True(Wait(() => root.networkErrorGo.activeSelf), "no network error panel");
        Assert.False(ServerConnection.Instance.IsConnected());

        server = StartServer(port);
        root.networkErrorGo.GetComponent<UINetworkError>().Signal_OnRetryRelease();
        Assert.False(root.networkErrorGo.activeSelf);
        WaitForMainPage();
    }

    [Fact]
    public void YesOrNoPopupCallsBackWithTheAnswerChosen()
    {
        bool? answer = null;
        root.ShowYesOrNo("title", "descr", null, null, yes => answer = yes);
        var popup = Screen<UIYesOrNoPopup>("YesOrNoPopup");
        Assert.Same(popup.GetComponent<UIPopup>(), UIManager.Instance.FrontPopup);

        popup.Signal_BtYesRelease();
        EngineLoop.Run(2);
        Assert.Null(answer);
        Assert.True(Wait(() => answer != null, 30));

        Assert.True(answer);
        Assert.Null(UIManager.Instance.FrontPopup);

        answer = null;
        root.ShowYesOrNo("title", "descr", null, null, yes => answer = yes);
        popup.Signal_BtNoRelease();
        popup.Signal_BtYesRelease();
        Assert.True(Wait(() => answer != null, 30));
        Assert.False(answer);
    }

    /// <summary>The player's data, fetched again on the main page (as after a match) and broadcast to the UI,
    /// reaches the active screens only: the wait-connection panel, hidden since the login, starts nothing.</summary>
    [Fact]
    public void PlayerDataReachesActiveScreensOnly()
    {
        LogIn();
        var errors = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += log;
        PlayerData.Instance.userData.gamesPlayed = -1;
        ServerConnection.Instance.GetUserInfo();
        var received = Wait(() => PlayerData.Instance.userData.gamesPlayed >= 0, 100);
        Application.logMessageReceived -= log;

        Assert.True(received, "no player data");
        Assert.DoesNotContain(errors, e => e.Contains("is inactive"));
    }

    /// <summary>A fault in the answer's handler, which the popup runs from its Update, is logged with its stack and
    /// the frames go on with the popup gone.</summary>
    [Fact]
    public void AFaultyAnswerHandlerIsLoggedAndTheGameGoesOn()
    {
        var faults = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) faults.Add(text + stack); };
        root.ShowYesOrNo("title", "descr", null, null, yes => { throw new InvalidOperationException("faulty handler"); });
        Application.logMessageReceived += log;
        Screen<UIYesOrNoPopup>("YesOrNoPopup").Signal_BtNoRelease();
        var frames = Wait(() => faults.Count > 0, 30);
        EngineLoop.Run(2);
        Application.logMessageReceived -= log;

        Assert.True(frames, "no fault logged");
        Assert.Contains("faulty handler", faults[0]);
        Assert.Contains("UIYesOrNoPopup.Update", faults[0]);
        Assert.Null(UIManager.Instance.FrontPopup);
    }

    /// <summary>The end of the match as the server reports it: the final outcome with its winner, then the game's end.</summary>
    static void EndMatch(string winnerId)
    {
        ServerConnection.Instance.OpponentShotOutcome(new soccer.shot_outcome { type = soccer.shot_outcome.type_enum.GAME_END, winner_id = winnerId }, 0f);
        ServerConnection.Instance.GameEndedReceived(new soccer.game_ended { type = soccer.game_ended.type_enum.ENDED });
    }

    /// <summary>A won match's end shows the reward page, which pays the tier's prize once (a repeated end and a second
    /// press pay nothing more), shows the wallet in the currency bar, and goes back to the main page.</summary>
    [Fact]
    public void RewardPagePaysAWinsRewardOnce()
    {
        PlayAMatch();
        var wallet = PlayerData.Instance.userData.softCurrency.Value + (ulong)GameManager.Instance.CurrentTierData.GetTierPrizeWithTaxes();
        var page = Screen<UIRewardPage>("RewardPage");
        EndMatch(PlayerData.Instance.userData.id);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage"), "page " + UIManager.Instance.ActivePageName);
        EndMatch(PlayerData.Instance.userData.id);
        Assert.True(Wait(() => page.btBackStandard.gameObject.activeSelf), "no back button");

        Assert.Equal(wallet, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal(DALTETEC.Core.StringUtils.FormatGroupSeparator(wallet), Manager<CurrencyBarManager>.Get().CurrencyBar.tfSoftCurrency.text);
        page.Signal_OnBackRelease();
        page.Signal_OnBackRelease();
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
        Assert.Equal(wallet, PlayerData.Instance.userData.softCurrency.Value);
    }

    /// <summary>A won bot match's reward page fills its level bar to the xp out of the level's: 20 of 200.</summary>
    [Fact]
    public void RewardPageLevelBarShowsTheXpOutOfTheLevels()
    {
        PlayAMatch();
        var page = Screen<UIRewardPage>("RewardPage");
        ServerConnection.Instance.OpponentShotOutcome(new soccer.shot_outcome { type = soccer.shot_outcome.type_enum.GAME_END, winner_id = PlayerData.Instance.userData.id }, 0f);
        ServerConnection.Instance.SendBotMatchEnded(1, 3, 1, 3, 1, false);
        Assert.True(Wait(() => page.btBackStandard.gameObject.activeSelf), "no back button");

        Assert.True(Wait(() => PlayerData.Instance.userData.xp == 20 && Mathf.Approximately(page.expBarImage.fillAmount, 0.1f), 300), "fill " + page.expBarImage.fillAmount + " xp " + PlayerData.Instance.userData.xp);
    }

    /// <summary>A lost match's reward page pays nothing (no loss-bonus ball) and still leads back to the main page.</summary>
    [Fact]
    public void RewardPageAfterALossPaysNothing()
    {
        PlayAMatch();
        var wallet = PlayerData.Instance.userData.softCurrency.Value;
        var page = Screen<UIRewardPage>("RewardPage");
        EndMatch(TurnManager.Instance.OpponentId);
        Assert.True(Wait(() => page.btBackStandard.gameObject.activeSelf), "no back button");

        Assert.Equal(wallet, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal(DALTETEC.Core.StringUtils.FormatGroupSeparator(wallet), Manager<CurrencyBarManager>.Get().CurrencyBar.tfSoftCurrency.text);
        page.Signal_OnBackRelease();
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
    }

    /// <summary>A leaderboard row opens that player's profile, filled with their name, level and stats (the winnings the
    /// row shows).</summary>
    [Fact]
    public void ALeaderboardRowOpensThatPlayersProfile()
    {
        var other = new Opponent(port);
        Assert.True(Wait(() => other.Id != null), "no other player");
        other.Send(new soccer.req { type = soccer.req.type_enum.BOT_MATCH_END_REQUEST, bot_match_end_data = new soccer.bot_match_end { tier_id = 1, player_wins = 1, pot = 162 } });
        other.WaitFor(soccer.req.type_enum.bot_match_reward_response);
        LogIn();
        root.MainPage.userPanel.Signal_OnLeaderboardsClick();
        Assert.True(Wait(() => root.leaderboardPopup.ShownEntries == 2), "no leaderboard");
        var row = root.leaderboardPopup.itemsContainer.GetComponentsInChildren<UILeaderboardItem>().Single(r => r.leaderboardEntry.user_id == other.Id);
        row.Signal_OnClickRelease();
        var panel = root.userDataPanel.GetComponent<UIUserDataPanel>();
        Assert.True(Wait(() => panel.userDataHeader.Data != null, 300), "profile stays blank");
        Assert.Equal(row.leaderboardEntry.display_name, panel.userDataHeader.tfName.text);
        Assert.Equal("1", panel.userDataHeader.tfLevel.text);
        Assert.Equal("1", panel.userDataContent.tfGamesPlayed.text);
        Assert.Equal("162", panel.userDataContent.tfTotalWinnings.text);
        other.Close();
    }

    /// <summary>Quit from the pause popup in practice goes back to the main page practice came from.</summary>
    [Fact]
    public void QuitFromPracticeGoesBackToTheMainPage()
    {
        LogIn();
        PlayPractice(() => Screen<UIMainPage>("MainPage").startPageMenu.Signal_OnPracticeRelease());
        Screen<UIIngamePage>("IngamePage").Signal_BtPauseRelease();
        EngineLoop.Frame();
        Screen<UIPausePopup>("PausePopup").Signal_BtQuitRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage", 300), "page " + UIManager.Instance.ActivePageName);
        Assert.Null(UIManager.Instance.FrontPopup);
        Assert.False(Manager<Soccer.GameplayManager>.Get().IsGameStarted());
    }

    /// <summary>The common bag bought in the shop opens on the open-bag page with its cards (three of a ball).</summary>
    [Fact]
    public void ABagBoughtInTheShopOpensOnTheOpenBagPage()
    {
        LogIn();
        FooterManager.Instance.Footer.Signal_OnShopButtonRelease();
        var shop = root.ShopScrollerPage;
        Assert.True(Wait(() => shop.shopScroller.IsBuilt), "no shop");
        shop.shopScroller.GetArea("Bags").GetComponentsInChildren<UIShopPurchaseItem>()[0].Signal_OnBuyRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "OpenBagPage"), "page " + UIManager.Instance.ActivePageName);
        root.OpenBagMenu.OpenBag();
        Assert.True(Wait(() => root.OpenBagMenu.isBagCardsReady()), "no cards");
        Assert.Equal(3, root.OpenBagMenu.Items.Sum(card => card.quantity));
    }

    /// <summary>es chosen in the language panel (from the main page's options) re-labels the main page; after it a match's
    /// reward page shows its footer, with no fault logged.</summary>
    [Fact]
    public void TheLanguageSwitchReLabelsTheMainPageAndTheRewardPageKeepsItsFooter()
    {
        LogIn();
        Screen<UIMainPage>("MainPage").Signal_OnOptionsRelease();
        UIManager.Instance.FrontPopup.GetComponent<UIOptionsPopup>().Signal_OnLanguageRelease();
        var panel = root.languagePanel.GetComponent<UILanguagePanel>();
        panel.languageItems.Single(i => i.langId == "es").Signal_OnClick();
        panel.Signal_OnConfirmRelease();
        Assert.Equal("Conectar", root.MainPage.tfConnectBtnLabel.text);
        Assert.Equal("Tienda", FooterManager.Instance.Footer.BtnShop.transform.Find("tfValue").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Wait(() => !root.languagePanel.activeSelf), "the language panel stays");
        var faults = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) faults.Add(text); };
        Application.logMessageReceived += log;
        PlayFromTheMainPage();
        var page = Screen<UIRewardPage>("RewardPage");
        EndMatch(PlayerData.Instance.userData.id);
        var shown = Wait(() => page.btBackStandard.gameObject.activeSelf);
        Application.logMessageReceived -= log;

        Assert.True(shown, "no back button");
        Assert.Empty(faults);
        Assert.True(FooterManager.Instance.Footer.gameObject.activeInHierarchy);
    }

    /// <summary>Closing the event's entry popup without entering leaves the main page's buttons working.</summary>
    [Fact]
    public void ClosingTheEventPopupLeavesTheMainPageWorking()
    {
        server.Dispose();
        server = new GameServer(new ServerSettings { Port = port, CurrentEvent = 1 });
        server.Start();
        LogIn();
        FeatureScreenTests.EventsLoaded();
        EngineLoop.Run(5);
        UIRoot.lastInputTime = -1f;
        root.MainPage.spEventBadge.Signal_OnEventTap();
        UIManager.Instance.FrontPopup.GetComponent<UISpecialEventEnterPopup>().Signal_OnCloseRelease();
        Assert.Null(UIManager.Instance.FrontPopup);
        UIRoot.lastInputTime = -1f;
        Screen<UIMainPage>("MainPage").Signal_OnOptionsRelease();
        Assert.Equal("OptionsPopup", UIManager.Instance.FrontPopup?.name);
    }
}

/// <summary>With no server: the login page shows by itself; Guest shows the network error with Retry and Practice
/// offline, which opens the main page, whose Play starts practice.</summary>
public class OfflineStartTests : EngineTest
{
    [Fact]
    public void GuestShowsTheNetworkErrorAndPracticeOfflinePlays()
    {
        UIRoot.lastInputTime = -1f;
        UIRoot.InputsEnabled = true;
        BootScene.Build(null, null);
        Assert.True(UITests.Wait(() => UIManager.Instance.ActivePageName == "LoginPage"), "page " + UIManager.Instance.ActivePageName);
        UIRoot.Instance.GetComponentInChildren<UILoginPage>(true).Signal_OnGuestRelease();
        var error = UIRoot.Instance.networkErrorGo.GetComponent<UINetworkError>();
        Assert.True(UITests.Wait(() => error.gameObject.activeSelf && error.btRetry.gameObject.activeSelf && error.btPracticeOffline.gameObject.activeSelf), "no network error");

        error.Signal_OnPracticeOfflineRelease();
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
        UITests.PlayPractice(() => UIRoot.Instance.MainPage.startPageMenu.Signal_OnPlayRelease());
    }
}
