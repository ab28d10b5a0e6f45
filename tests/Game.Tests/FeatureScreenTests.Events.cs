using UnityEngine;
using Xunit;

/// <summary>The special event, tiers, profile and debug screens, through their own button handlers.</summary>
public partial class FeatureScreenTests
{
    /// <summary>The server's status of a configured event: under way, in its last chance once entries close, or
    /// ended for the screens.</summary>
    static soccer.cup_event_status_data EventStatus(bool playing = false, int stage = 1, int lives = 3, bool lastChance = false, int previousStage = 1, int eventId = 1, bool ended = false)
    {
        return new soccer.cup_event_status_data
        {
            current_chapter_id = eventId,
            is_playing = playing,
            current_stage_id = stage,
            previous_stage_id = previousStage,
            lives = lives,
            secs_to_end = lastChance || ended ? 0 : 3600,
            secs_to_end_session = 7200,
            secs_to_ui_end = ended ? 0 : 7200,
        };
    }

    void ShowMainPage()
    {
        UIRoot.InputsEnabled = true;
        UIRoot.lastInputTime = -1f;
        UIManager.Instance.GoToPage("MainPage");
        EngineLoop.Run(5);
    }

    [Fact]
    public void TheEventsBadgeAndProgressPageFollowTheEventsState()
    {
        ShowMainPage();
        ServerConnection.Instance.OnSpecialEventUpdate(EventStatus());
        var badge = root.MainPage.spEventBadge;
        Assert.True(badge.gameObject.activeInHierarchy);
        Assert.Equal("special_event_ends_in", badge.dueDateLabel.localizationId);
        badge.Signal_OnEventTap();
        Assert.Equal("SpecialEventEnterPopup", UIManager.Instance.FrontPopup.name);

        UIManager.Instance.PopPopup();
        ServerConnection.Instance.OnSpecialEventUpdate(EventStatus(playing: true, stage: 2, lives: 2));
        badge.Signal_OnEventTap(true);
        Assert.Equal("SpecialEventProgressPage", UIManager.Instance.ActivePageName);
        var progress = UIManager.Instance.ActivePage.GetComponent<UISpecialEventProgressPage>();
        Assert.Equal(2, progress.specialEventProgressPanel.ShownStagePosition);
        Assert.Equal(2, progress.specialEventProgressPanel.ShownLives);
        Assert.Equal("special_event_ends_in", progress.endLabel.localizationId);

        ServerConnection.Instance.OnSpecialEventUpdate(EventStatus(playing: true, stage: 2, lives: 2, lastChance: true));
        Assert.Equal("pom_lastchance", progress.endLabel.localizationId);
        Assert.Equal("pom_lastchance", badge.dueDateLabel.localizationId);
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

    /// <summary>The player in the event, just past stage 2.</summary>
    SpecialEventsManager EventPlayedToStage3()
    {
        var events = EventsLoaded();
        ServerConnection.Instance.OnSpecialEventUpdate(EventStatus(playing: true, stage: 3, previousStage: 2));
        return events;
    }

    [Fact]
    public void TheCollectPopupShowsTheStagesCupAndPrizeThenOpensTheCupReward()
    {
        var events = EventPlayedToStage3();
        ServerConnection.Instance.OnSpecialEventReward(new soccer.bag_response());

        UISpecialEventCupCollectPopup.stageDescription = events.GetActiveEvent().thisEvent.GetStageById(2);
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

    [Fact]
    public void TheCompetitionsProgressPageCountsThePlayersPointsUntilItEndsIntoTheResultsWait()
    {
        SessionAtLevel(2);
        var events = EventsLoaded();
        var competition = EventStatus(stage: 12, previousStage: 11, eventId: 2);
        ServerConnection.Instance.OnSpecialEventUpdate(competition);
        var wcl = Manager<WclManager>.Get();
        wcl.userData.winnings = 120;
        UISpecialEventEnterPopup.ShouldShowProgressPage = true;
        competition.is_playing = true;
        ServerConnection.Instance.OnSpecialEventUpdate(competition);

        Assert.Equal("WCProgressPage", UIManager.Instance.ActivePageName);
        var points = UIManager.Instance.ActivePage.transform.Find("pointCount").GetComponent<AnimatedTextUpdater>();
        Assert.Equal(120, points.ShownValue);
        wcl.OnPlayerHasWonRewards(events.GetActiveEvent().GetRewards(2));
        EngineLoop.Run(60);
        Assert.Equal(270, points.ShownValue);

        ServerConnection.Instance.OnSpecialEventUpdate(EventStatus(playing: true, stage: 12, eventId: 2, ended: true));
        Assert.Equal("WCBufferRewardPage", UIManager.Instance.ActivePageName);
        Assert.Equal("270", UIManager.Instance.ActivePage.transform.Find("userPoints").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void AnEventsEndAwardIsPaidIntoTheWalletOnce()
    {
        ShowMainPage();
        ServerConnection.Instance.OnSpecialEventUpdate(EventStatus());
        root.OnSpecialEventEndReward();
        Assert.Equal("WCEndRewardPage", UIManager.Instance.ActivePageName);
        var page = UIManager.Instance.ActivePage.GetComponent<UIWCEndRewardPage>();
        ServerConnection.Instance.SpecialEventAwardResponse(new soccer.seasonal_leaderboard_result
        {
            award = new soccer.leaderboard_award { type = soccer.leaderboard_award.result_type.SOFT_CURRENCY, amount = 300 },
        });

        page.Signal_OnCollectRelease();
        page.Signal_OnCollectRelease();

        Assert.Equal(300UL, PlayerData.Instance.userData.softCurrency.Value);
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
