using System;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>The special event, tiers, profile and debug screens, through their own button handlers.</summary>
public partial class FeatureScreenTests
{
    void ShowMainPage()
    {
        UIRoot.InputsEnabled = true;
        UIRoot.lastInputTime = -1f;
        UIManager.Instance.GoToPage("MainPage");
        EngineLoop.Run(5);
    }

    /// <summary>The events' look and cup as the downloads hand them over from the package the asset host serves.</summary>
    internal static SpecialEventsManager EventsLoaded()
    {
        var events = Manager<SpecialEventsManager>.Get();
        UIRoot.InputsEnabled = true;
        UIManager.Instance.GoToPage("MainPage");
        events.OnEventRamDataLoaded("se_base", Package<SpecialEventDataSO>("se_base").Single());
        events.OnCupRamDataLoaded("se_cups", Package<SpecialEventCupSO>("se_cups"));
        return events;
    }

    static System.Collections.Generic.List<T> Package<T>(string name)
    {
        var bundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(BootScene.ResourcesFolder, "..", "..", "stubs", "ConfigHost", "content", "gfx-1", "Linux_se", name));
        var assets = bundle.LoadAllAssetsAsync().allAssets.OfType<T>().ToList();
        bundle.Unload(false);
        return assets;
    }

    /// <summary>Logged in while the server runs a cup event (2: the weekly competition), entered from its badge's
    /// popup for its fee, on the event's progress page; its free-kick matches are of two kicks each.</summary>
    SpecialEventsManager EnteredEvent(int eventId, ServerSettings settings = null)
    {
        settings = settings ?? new ServerSettings();
        settings.CurrentEvent = eventId;
        settings.BotWaitSeconds = settings.MatchStartDelaySeconds = 0.2f;
        LogIn(settings);
        ConfigurationManager.Instance.tiersData[4].pointsToWin = 2;
        var events = EventsLoaded();
        UIRoot.lastInputTime = -1f;
        var badge = root.MainPage.spEventBadge;
        Assert.True(badge.gameObject.activeInHierarchy);
        Assert.Equal("special_event_ends_in", badge.dueDateLabel.localizationId);
        Assert.True(badge.anim.GetCurrentAnimatorStateInfo(0).IsName("showing"), "the badge shows once its event's data have loaded");
        badge.Signal_OnEventTap();
        Assert.Equal("SpecialEventEnterPopup", UIManager.Instance.FrontPopup.name);
        UIRoot.lastInputTime = -1f;
        UIManager.Instance.FrontPopup.GetComponent<UISpecialEventEnterPopup>().Signal_OnEnterRelease();
        var page = eventId == 2 ? "WCProgressPage" : "SpecialEventProgressPage";
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == page), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(900UL, PlayerData.Instance.userData.softCurrency.Value);
        return events;
    }

    /// <summary>The run's next match from the progress page's Play, played with the game's input to its reward page:
    /// to win, each kick to a corner the bot's keeper doesn't read and in goal a tap where the bot's shot crosses the keeper's line;
    /// to lose, each kick wide (or, without kick, none) and no tap. Then (with back) the reward page's back, once its event panel shows.</summary>
    void PlayEventMatch(bool win, bool back = true, bool kick = true)
    {
        UIRoot.lastInputTime = -1f;
        UIManager.Instance.ActivePage.GetComponent<UISpecialEventProgressPage>().Signal_OnPlayRelease(false);
        var data = Soccer.GameplayManager.Get().GetStateData();
        var shot = data.otherBallPhysics;
        data.otherGoalkeeperAI.readChance = new[] { 0f };
        for (var frame = 0; frame < 5000 && !ServerConnection.Instance.IsMatchEnded; frame++)
        {
            if (kick && data.playerInputs.inputsEnabled && data.ballPhysics.gameObject.activeInHierarchy) ServerConnectionTests.Swipe(data, win ? 40f * (frame % 2 * 2 - 1) : 400f);
            else if (win && shot.physicsEnabled && data.goalkeeperInputs.inputsEnabled && shot.transform.position.z < 8f)
            {
                var t = (shot.transform.position.z - data.goalkeeper.lineOffset) / -shot.GetVelocity().z;
                Input.mousePosition = data.cameraManager.cam.WorldToScreenPoint(shot.transform.position + shot.GetVelocity() * t + Physics.gravity * (0.5f * t * t));
                Input.SetMouseButton(0, true);
                ServerConnectionTests.Step();
                Input.SetMouseButton(0, false);
                Wait(() => !shot.physicsEnabled);
            }
            else ServerConnectionTests.Step();
        }
        var end = ServerConnection.Instance.CurrentEndGameStatus;
        Assert.True(win == end.GetGameWon(), end.playerPoints + "-" + end.opponentPoints);
        var panel = root.RewardPage.specialEventProgress.transform.parent.GetComponent<Animator>();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage" && !panel.GetCurrentAnimatorStateInfo(0).IsName("disabled")));
        if (back) root.RewardPage.Signal_OnBackRelease();
    }

    [Fact]
    public void AnEventIsEnteredFromItsBadgeAndEachLostMatchCostsALifeUntilTheRunEnds()
    {
        var events = EnteredEvent(1);
        var progress = UIManager.Instance.ActivePage.GetComponent<UISpecialEventProgressPage>();
        Assert.Equal(1, progress.specialEventProgressPanel.ShownStagePosition);
        Assert.Equal(3, progress.specialEventProgressPanel.ShownLives);
        Assert.Equal("special_event_ends_in", progress.endLabel.localizationId);

        PlayEventMatch(false);
        Assert.Equal("SpecialEventProgressPage", UIManager.Instance.ActivePageName);
        Assert.Equal(1, events.GetActiveEvent().currentProgress.currentStageId);
        Assert.Equal(2, progress.specialEventProgressPanel.ShownLives);

        PlayEventMatch(false);
        PlayEventMatch(false);
        Assert.False(events.GetActiveEvent().IsPlaying());
    }

    /// <summary>An event match against another player, queued at the same stage, counts as a bot's does: a draw on the
    /// clock (no kick taken) costs a life, and no tier fee leaves the wallet.</summary>
    [Fact]
    public void AnEventMatchNotWonAgainstAnotherPlayerCostsALifeAndNoFee()
    {
        var events = EnteredEvent(1);
        var settings = server.Lobby.Settings;
        settings.BotWaitSeconds = 60f;
        settings.TierRules[4] = new ServerSettings.TierRule { Kicks = 5, Duration = 4 };
        var opponent = new Opponent(server.Port);
        Assert.True(Wait(() => opponent.Id != null));
        opponent.Queue(4, "5006", events.GetActiveEvent().currentProgress.currentStageId);
        System.Threading.Thread.Sleep(200);
        PlayEventMatch(false, kick: false);
        Assert.False(GameManager.BotEnabled);
        Assert.Equal("draw", opponent.Result.winner_id);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "SpecialEventProgressPage"));
        Assert.Equal(2, UIManager.Instance.ActivePage.GetComponent<UISpecialEventProgressPage>().specialEventProgressPanel.ShownLives);
        Assert.Equal(900UL, PlayerData.Instance.userData.softCurrency.Value);
    }

    /// <summary>The cup info popup from the progress page's info button: the stages with a prize from the current one on.</summary>
    void InfoShowsPrizes(params int[] coins)
    {
        UIRoot.lastInputTime = -1f;
        UIManager.Instance.ActivePage.GetComponent<UISpecialEventProgressPage>().Signal_OnInfoRelease();
        var popup = UIManager.Instance.FrontPopup.GetComponent<UISpecialEventCupInfoPopup>();
        Assert.Equal(coins, popup.prizesPool.Where(p => p.gameObject.activeSelf).Select(p => p.Coins));
        popup.Signal_OnCloseRelease();
        Assert.True(Wait(() => UIManager.Instance.FrontPopup == null));
    }

    /// <summary>Passing a prize stage opens the collect popup with the stage's cup and coins; Collect leads to the cup
    /// reward page, whose back (once its cards are turned) returns to the progress page.</summary>
    void CollectCup(int coins)
    {
        Assert.True(Wait(() => UIManager.Instance.FrontPopup != null), "page " + UIManager.Instance.ActivePageName);
        var popup = UIManager.Instance.FrontPopup.GetComponent<UISpecialEventCupCollectPopup>();
        Assert.True(popup.rootWithCupGO.activeSelf);
        Assert.Equal(coins, popup.prize.Coins);
        Assert.True(popup.prize.ShowsCup);
        popup.Signal_OnCollectRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "SpecialEventCupRewardPage" && UIManager.Instance.FrontPopup == null));
        var page = root.SpecialEventCupReward;
        Assert.Equal(coins, page.Coins);
        Assert.True(page.ReceivesCup);
        while (!page.ShownAllCards()) page.TapCards();
        page.Signal_OnBackRelease();
    }

    [Fact]
    public void PassingAPrizeStagePaysItsCupAndCoinsThroughTheCollectPopupAndTheCupRewardPage()
    {
        var events = EnteredEvent(1);
        InfoShowsPrizes(150, 500);
        PlayEventMatch(true);
        Assert.Equal("SpecialEventProgressPage", UIManager.Instance.ActivePageName);
        PlayEventMatch(true);
        CollectCup(150);
        Assert.Equal(1050UL, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal("SpecialEventProgressPage", UIManager.Instance.ActivePageName);
        InfoShowsPrizes(500);
        PlayEventMatch(true);
        CollectCup(500);
        Assert.Equal(1550UL, PlayerData.Instance.userData.softCurrency.Value);
        Assert.True(events.GetActiveEvent().IsCompleted());
    }

    /// <summary>The weekly competition: a passed prize stage goes through its own collect popup, and its progress page
    /// counts the points; at its end its buffer page waits for the results (a later login brings the points with the
    /// status), then its end page shows the award the server paid, once.</summary>
    [Fact]
    public void TheCompetitionCountsThePlayersPointsAndPaysThemAsItsAwardOnce()
    {
        EnteredEvent(2);
        var points = UIManager.Instance.ActivePage.transform.Find("pointCount").GetComponent<AnimatedTextUpdater>();
        UIManager.Instance.ActivePage.GetComponent<UIWCProgressPage>().Signal_OnInfoRelease();
        Assert.Equal("wcInfoPopup", UIManager.Instance.FrontPopup.name);
        UIManager.Instance.FrontPopup.GetComponent<UIWCInfoPopup>().Signal_OnCloseRelease();
        Assert.True(Wait(() => UIManager.Instance.FrontPopup == null));
        PlayEventMatch(true);
        PlayEventMatch(true);
        CollectCup(150);
        Assert.Equal("WCProgressPage", UIManager.Instance.ActivePageName);
        Assert.True(Wait(() => points.ShownValue == 150, 60));

        var settings = server.Lobby.Settings;
        settings.EventSeconds = 0;
        settings.EventResultsSeconds = (int)(DateTime.UtcNow - settings.EventStart).TotalSeconds + 30;
        ServerConnection.Instance.SpecialEventStatusRequest();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "WCBufferRewardPage"), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal("150", UIManager.Instance.ActivePage.transform.Find("userPoints").GetComponent<UnityEngine.UI.Text>().text);

        // A later start (its own count of the player's points empty) logs in during the results: they come with the status.
        Manager<WclManager>.Get().userData = new WclManager.UserScore();
        ShowMainPage();
        LoginManager.Instance.PreloaderLogin("again");
        Assert.True(Wait(() => Manager<WclManager>.Get().userData.winnings == 150));
        UIManager.Instance.GoToPage("MainPage");
        EngineLoop.Run(5);
        root.MainPage.spEventBadge.Signal_OnEventTap();
        Assert.Equal("WCBufferRewardPage", UIManager.Instance.ActivePageName);
        Assert.Equal("150", UIManager.Instance.ActivePage.transform.Find("userPoints").GetComponent<UnityEngine.UI.Text>().text);

        // The results page follows on its own once the results' wait (half a minute or more) has run out.
        var page = root.GetComponentInChildren<UIWCEndRewardPage>(true);
        var frameTime = EngineLoop.FrameTime;
        EngineLoop.FrameTime = 0.25f;
        try
        {
            Assert.True(Wait(() => page.ShowCollect, 3000), "page " + UIManager.Instance.ActivePageName);
        }
        finally
        {
            EngineLoop.FrameTime = frameTime;
        }
        Assert.Equal("WCEndRewardPage", UIManager.Instance.ActivePageName);
        page.Signal_OnCollectRelease();
        page.Signal_OnCollectRelease();
        Assert.Equal(1200UL, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
    }

    /// <summary>A player who won points and logs in again once the competition's results are over: the login's result
    /// shows the end page by itself, whose Collect puts the award in the wallet, once, as the next login's wallet holds it.</summary>
    [Fact]
    public void ALoginAfterTheCompetitionsResultsShowsItsEndPageAndTheAwardOnce()
    {
        EnteredEvent(2);
        PlayEventMatch(true);
        PlayEventMatch(true);
        CollectCup(150);
        var settings = server.Lobby.Settings;
        settings.EventSeconds = settings.EventResultsSeconds = 0;
        ShowMainPage();
        LoginManager.Instance.PreloaderLogin("again");
        var page = root.GetComponentInChildren<UIWCEndRewardPage>(true);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "WCEndRewardPage" && page.ShowCollect), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(150, page.Award.amount);
        Assert.Equal(1050UL, PlayerData.Instance.userData.softCurrency.Value);
        page.Signal_OnCollectRelease();
        Assert.Equal(1200UL, PlayerData.Instance.userData.softCurrency.Value);

        LoginManager.Instance.PreloaderLogin("again");
        Wait(() => false, 300);
        Assert.Equal(1200UL, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
    }

    [Fact]
    public void AStartOnceTheCompetitionsResultsAreOverShowsNoCompetition()
    {
        LogIn(new ServerSettings { CurrentEvent = 2, EventSeconds = 0, EventResultsSeconds = 0 });
        var events = EventsLoaded();
        EngineLoop.Run(5);
        Assert.False(events.HasActiveEvent() || events.HasVisibleEvent());
        Assert.False(root.MainPage.spEventBadge != null && root.MainPage.spEventBadge.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TheTierCardChosenOnTheTiersPageSetsTheStadiumTheMatchLoads()
    {
        var page = root.transform.Find("TiersPage").GetComponent<UITiersPage>();
        GameManager.Instance.GameplayTypeForOffgame = GameManager.GameplayTypes.TargetRace;
        PlayerData.Instance.AddSoftCurrency(500);
        UIRoot.InputsEnabled = true;
        UIManager.Instance.GoToPage("TiersPage");

        page.tiersScroller.SetActualIdx(1);
        page.GetActualTiers().Signal_OnPressed();

        Assert.Equal(2, GameManager.Instance.CurrentTierId);
        Assert.Equal("stage_2", UIMatchMakingPage.StageToLoad);
        Assert.Equal("MatchMakingPage", UIManager.Instance.ActivePageName);
        UIManager.Instance.GoToPage("TiersPage");
        Assert.Equal(2, page.GetActualTiers().GetTierData().id);
        // Other tests open the page on its first card.
        page.tiersScroller.SetActualIdx(0);
        page.tiersScroller.SaveLastScrollerIdx();
    }

    /// <summary>The player's session as the server starts it, at a level.</summary>
    static void SessionAtLevel(int level)
    {
        PlayerData.Instance.Initialize(new soccer.session_state
        {
            user_id = "u-7",
            user_display_name = "Striker",
            user_level = level,
            authentication_token = "",
        });
    }

    [Fact]
    public void TheUserPanelAndItsProfileShowThePlayersData()
    {
        SessionAtLevel(4);
        ShowMainPage();
        var info = new soccer.user_info_result { user_data = new soccer.user_data { user_id = "u-7", games_played = 8, games_won = 6, goals_scored = 31 } };
        typeof(ServerConnection).GetMethod("UserInfoReceived", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(ServerConnection.Instance, new object[] { info, "u-7" });
        var panel = root.MainPage.userPanel;
        Assert.Equal("Striker", panel.tfUserName.text);
        Assert.Equal("4", panel.tfStarsValue.text);

        panel.Signal_OnUserProfileClick();

        var profile = root.UserProfilePanel;
        Assert.True(profile.gameObject.activeSelf);
        Assert.Equal("Striker", profile.tfName.text);
        Assert.Equal("4", profile.tfLevel.text);
        Assert.Equal("8", profile.tfGamesPlayed.text);
        Assert.Equal("75%", profile.tfWinRate.text);
        Assert.Equal("31", profile.tfGoalsScored.text);
    }

    [Fact]
    public void TheDebugPagesLevelCheatRaisesThePlayersLevelOnTheMainPage()
    {
        SessionAtLevel(2);
        ShowMainPage();
        UIDebugPage.ENABLE_DEBUG = true;
        try
        {
            var debug = root.DebugPage;
            debug.gameObject.SetActive(true);
            EngineLoop.Run(2);
            for (var i = 0; i < 5; i++) debug.OnCheatLevelClick();

            Assert.Equal(5, PlayerData.Instance.userData.level);
            Assert.Equal("5", root.MainPage.userPanel.tfStarsValue.text);
        }
        finally
        {
            UIDebugPage.ENABLE_DEBUG = false;
            UIDebugPage.DebugCheatLevel = 0;
        }
    }
}
