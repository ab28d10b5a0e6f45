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

    /// <summary>The events' look and cup loaded from their packages, on the main page.</summary>
    static SpecialEventsManager EventsLoaded()
    {
        var events = Manager<SpecialEventsManager>.Get();
        var look = ScriptableObject.CreateInstance<SpecialEventDataSO>();
        look.badgeBgs = new Sprite[3];
        events.OnEventRamDataLoaded("se_base", look);
        events.OnCupRamDataLoaded("se_base", new System.Collections.Generic.List<SpecialEventCupSO> { ScriptableObject.CreateInstance<SpecialEventCupSO>() });
        UIRoot.InputsEnabled = true;
        UIManager.Instance.GoToPage("MainPage");
        return events;
    }

    /// <summary>Logged in while the server runs a cup event (2: the weekly competition), entered from its badge's
    /// popup for its fee, on the event's progress page.</summary>
    SpecialEventsManager EnteredEvent(int eventId)
    {
        LogIn(new ServerSettings { CurrentEvent = eventId });
        var events = EventsLoaded();
        UIRoot.lastInputTime = -1f;
        var badge = root.MainPage.spEventBadge;
        Assert.True(badge.gameObject.activeInHierarchy);
        Assert.Equal("special_event_ends_in", badge.dueDateLabel.localizationId);
        badge.Signal_OnEventTap();
        Assert.Equal("SpecialEventEnterPopup", UIManager.Instance.FrontPopup.name);
        UIRoot.lastInputTime = -1f;
        UIManager.Instance.FrontPopup.GetComponent<UISpecialEventEnterPopup>().Signal_OnEnterRelease();
        var page = eventId == 2 ? "WCProgressPage" : "SpecialEventProgressPage";
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == page), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(900UL, PlayerData.Instance.userData.softCurrency.Value);
        return events;
    }

    /// <summary>The run's next match from the progress page (where the reward page leads back), ended with its result.</summary>
    SpecialEventsManager PlayEventMatch(SpecialEventsManager events, bool won)
    {
        var stage = events.GetActiveEvent().currentProgress.currentStageId;
        var lives = events.GetActiveEvent().currentProgress.lifesRemaining;
        UIManager.Instance.GoToPage(Manager<CustomViewManager>.Get().GetSpecialEventProgressPageName(events.GetActiveEvent().thisEvent.customEventTag));
        UIRoot.InputsEnabled = true;
        UIRoot.lastInputTime = -1f;
        UIManager.Instance.ActivePage.GetComponent<UISpecialEventProgressPage>().Signal_OnPlayRelease(false);
        Assert.Equal("MatchMakingPage", UIManager.Instance.ActivePageName);
        ServerConnection.Instance.SendBotMatchEnded(won ? 1 : 0, won ? 3 : 1, won ? 1 : 3, 0, 0, false);
        Assert.True(Wait(() => events.GetActiveEvent().currentProgress.currentStageId != stage || events.GetActiveEvent().currentProgress.lifesRemaining != lives));
        return events;
    }

    [Fact]
    public void AnEventIsEnteredFromItsBadgeAndEachLostMatchCostsALifeUntilTheRunEnds()
    {
        var events = EnteredEvent(1);
        var progress = UIManager.Instance.ActivePage.GetComponent<UISpecialEventProgressPage>();
        Assert.Equal(1, progress.specialEventProgressPanel.ShownStagePosition);
        Assert.Equal(3, progress.specialEventProgressPanel.ShownLives);
        Assert.Equal("special_event_ends_in", progress.endLabel.localizationId);

        PlayEventMatch(events, false);
        Assert.Equal(1, events.GetActiveEvent().currentProgress.currentStageId);
        Assert.True(events.GetActiveEvent().IsPlaying());
        UIManager.Instance.GoToPage("SpecialEventProgressPage");
        Assert.Equal(2, progress.specialEventProgressPanel.ShownLives);

        PlayEventMatch(PlayEventMatch(events, false), false);
        Assert.False(events.GetActiveEvent().IsPlaying());
    }

    /// <summary>The player in the event, just past stage 2 with its prize paid.</summary>
    SpecialEventsManager EventPlayedToStage3()
    {
        return PlayEventMatch(PlayEventMatch(EnteredEvent(1), true), true);
    }

    [Fact]
    public void TheCollectPopupShowsTheStagesCupAndPrizeThenOpensTheCupReward()
    {
        var events = EventPlayedToStage3();
        Assert.True(Wait(() => events.GetActiveEvent().GetLastCupReward() != null));
        Assert.Equal(1050UL, PlayerData.Instance.userData.softCurrency.Value);

        UISpecialEventCupCollectPopup.stageDescription = events.GetActiveEvent().thisEvent.GetStageById(events.GetActiveEvent().previousProgress.currentStageId);
        UIManager.Instance.PushPopup("SpecialEventCupCollectPopup");
        var popup = UIManager.Instance.FrontPopup.GetComponent<UISpecialEventCupCollectPopup>();
        Assert.True(popup.rootWithCupGO.activeSelf);
        Assert.Equal(150, popup.prize.Coins);
        Assert.True(popup.prize.ShowsCup);

        popup.Signal_OnCollectRelease();
        EngineLoop.Run(60);
        Assert.Equal("SpecialEventCupRewardPage", UIManager.Instance.ActivePageName);
        Assert.Null(UIManager.Instance.FrontPopup);
    }

    [Fact]
    public void TheInfoPopupListsThePrizesFromTheCurrentStageOn()
    {
        EventPlayedToStage3();
        UIManager.Instance.GoToPage("MainPage");
        var popup = root.transform.Find("SpecialEventCupInfoPopup").GetComponent<UISpecialEventCupInfoPopup>();
        popup.prizesPool.Add(Prefab<SpecialEventCupPrizeInfo>("Prize1"));
        popup.prizesPool.Add(Prefab<SpecialEventCupPrizeInfo>("Prize2"));
        UIManager.Instance.PushPopup("SpecialEventCupInfoPopup");

        Assert.True(popup.prizesPool[0].gameObject.activeSelf);
        Assert.Equal(3, popup.prizesPool[0].StagePosition);
        Assert.Equal(500, popup.prizesPool[0].Coins);
        Assert.False(popup.prizesPool[1].gameObject.activeSelf);

        popup.Signal_OnCloseRelease();
        EngineLoop.Run(2);
        Assert.Null(UIManager.Instance.FrontPopup);
    }

    /// <summary>The weekly competition: its progress page counts the points of the passed stages; at its end the
    /// results wait, then the award of the player's points is paid once.</summary>
    [Fact]
    public void TheCompetitionCountsThePlayersPointsAndPaysThemAsItsAwardOnce()
    {
        var events = EnteredEvent(2);
        var points = UIManager.Instance.ActivePage.transform.Find("pointCount").GetComponent<AnimatedTextUpdater>();
        PlayEventMatch(PlayEventMatch(events, true), true);
        UIManager.Instance.GoToPage("WCProgressPage");
        Manager<WclManager>.Get().OnPlayerHasWonRewards(events.GetActiveEvent().GetRewards(2));
        EngineLoop.Run(60);
        Assert.Equal(150, points.ShownValue);

        server.Lobby.Settings.EventSeconds = 0;
        ServerConnection.Instance.SpecialEventStatusRequest();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "WCBufferRewardPage"), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal("150", UIManager.Instance.ActivePage.transform.Find("userPoints").GetComponent<UnityEngine.UI.Text>().text);

        UIWCEndRewardPage.SendServerRequest = true;
        UIManager.Instance.GoToPage("WCEndRewardPage");
        var page = UIManager.Instance.ActivePage.GetComponent<UIWCEndRewardPage>();
        Assert.True(Wait(() => page.ShowCollect));
        page.Signal_OnCollectRelease();
        page.Signal_OnCollectRelease();
        Assert.Equal(1350UL, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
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
            var debug = Prefab<UIDebugPage>("DebugPage");
            debug.transform.SetParent(root.transform, false);
            debug.gameObject.SetActive(true);
            root.DebugPage = debug;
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
