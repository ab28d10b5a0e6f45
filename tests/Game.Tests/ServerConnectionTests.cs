using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The connection to the game server stand-in: login and requests through ServerConnection's own envelope code,
/// a bot match that FakeServer plays, and a lost connection told to the connection listeners.
/// </summary>
public class ServerConnectionTests : EngineTest, IDisposable
{
    readonly GameServer server;
    readonly ServerConnection connection;

    public ServerConnectionTests()
    {
        GameManager.ForceBotEnabled = false;
        GameManager.BotEnabled = false;
        server = new GameServer(new ServerSettings { Port = 0, BotWaitSeconds = 0.2f });
        server.Start();
        BootScene.Build(null, "127.0.0.1:" + server.Port);
        connection = ServerConnection.Instance;
        Assert.True(EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300));
    }

    public void Dispose()
    {
        GameManager.ForceBotEnabled = false;
        if (ServerConnection.Instance != null) ServerConnection.Instance.DisconnectFromServer();
        server.Dispose();
    }

    /// <summary>Runs frames while the network thread works in real time.</summary>
    static bool Wait(Func<bool> condition, int frames = 300)
    {
        return EngineLoop.RunUntil(() => { Thread.Sleep(3); return condition(); }, frames);
    }

    void LogIn()
    {
        LoginManager.Instance.PreloaderLogin("start");
        Assert.True(Wait(() => connection.CurrentState == ClientState.Offgame && connection.IsConnected()), "state " + connection.CurrentState);
    }

    class Listener : IConnectionStateListener
    {
        public readonly List<bool> Lost = new List<bool>();
        public void OnConnectionLost(bool relogin) { Lost.Add(relogin); }
    }

    [Fact]
    public void RequestsAndAnswersTravelInEnvelopesThroughTheStandIn()
    {
        LogIn();
        Assert.StartsWith("Guest_", PlayerData.Instance.userData.diplay_name);
        ServerConnection.initPlayerDataArrived = false;

        connection.GetUserInfo();

        Assert.True(Wait(() => ServerConnection.initPlayerDataArrived, 200));
        Assert.True(connection.IsConnected());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LostOrFailedConnectionIsToldToTheListeners(bool loggedIn)
    {
        var listener = new Listener();
        connection.Subscribe(listener);
        if (loggedIn)
        {
            LogIn();
            Assert.Empty(listener.Lost);
        }

        server.Dispose();
        if (!loggedIn)
        {
            LoginManager.Instance.PreloaderLogin("start");
        }

        Assert.True(Wait(() => listener.Lost.Count > 0, 200));
        Assert.Equal(ClientState.Offline, connection.CurrentState);
        Assert.False(connection.IsConnected());
    }

    [Theory]
    [InlineData(3, 3, 0, 3, true)]   // 3-0 after three kicks each: two left cannot catch up
    [InlineData(3, 3, 1, 3, false)]  // 3-1: still reachable
    [InlineData(2, 3, 0, 2, false)]  // the side behind has a kick more to take
    [InlineData(4, 5, 4, 5, false)]  // level after five each: sudden death
    [InlineData(5, 6, 4, 6, true)]   // sudden death decided once both kicked
    [InlineData(5, 6, 4, 5, false)]  // sudden death waits for the other kick
    public void ShootOutEndsWhenNoSideCanCatchUp(int player, int playerKicks, int opponent, int opponentKicks, bool ended)
    {
        Assert.Equal(ended, FakeServer.Instance.CheckPenaltyEnd(player, playerKicks, opponent, opponentKicks, 5));
    }

    /// <summary>Queued for a free-kick tier, the player gets the stand-in's bot after its wait; the player swipes on
    /// each shooting turn, the bot kicks on the others, until the shoot-out is decided.</summary>
    [Fact]
    public void BotMatchIsPlayedKickByKickToItsResult()
    {
        LogIn();
        // As a player, from the main page the login leads to once the outfits' downloads are in.
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage", 3000), "page " + UIManager.Instance.ActivePageName);
        var tier = FirstTier(GameManager.GameplayTypes.Penaltykick);
        tier.pointsToWin = 2;  // a short shoot-out: two kicks each, then sudden death
        GameManager.Instance.StartGameplay(tier, tier.id);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 600), "page " + UIManager.Instance.ActivePageName);
        Assert.True(GameManager.BotEnabled);
        var outfits = Manager<soccer.PlayerCustomizationDataHolder>.Get();
        Assert.NotEqual(outfits.GetDataList(soccer.PlayerCustomizationData.DataSlot.STRIKER), outfits.GetOpponentDataList(soccer.PlayerCustomizationData.DataSlot.STRIKER));

        var data = Soccer.GameplayManager.Get().GetStateData();
        int[] kicks = new int[2], goals = new int[2];
        bool[] flying = new bool[2];
        var balls = new[] { data.ballPhysics, data.otherBallPhysics };
        for (var frame = 0; frame < 5000 && !connection.IsMatchEnded; frame++)
        {
            for (var side = 0; side < 2; side++)
            {
                if (flying[side] && !balls[side].physicsEnabled)
                {
                    kicks[side]++;
                    if (balls[side].isGoal) goals[side]++;
                    Assert.InRange(kicks[0] - kicks[1], 0, 1);
                }
                flying[side] = balls[side].physicsEnabled;
            }
            if (data.playerInputs.inputsEnabled) Swipe(data, 40f * (frame % 3 - 1));
            else Step();
        }

        Assert.True(connection.IsMatchEnded, "kicks " + kicks[0] + "-" + kicks[1] + ", page " + UIManager.Instance.ActivePageName + ", " + connection.CurrentState);
        Assert.True(kicks[0] >= 2);
        Assert.NotEqual(goals[0], goals[1]);
        Assert.Equal(goals[0], (int)connection.CurrentEndGameStatus.playerPoints);
        Assert.Equal(goals[1], (int)connection.CurrentEndGameStatus.opponentPoints);
        Assert.Equal(goals[0] > goals[1], connection.CurrentEndGameStatus.GetGameWon());
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage", 300), "page " + UIManager.Instance.ActivePageName);
        // The session's xp moves by the tier's xp of a win or a loss.
        var rule = server.Lobby.Settings.Rule(tier.id);
        Assert.True(Wait(() => PlayerData.Instance.userData.xp == (goals[0] > goals[1] ? rule.XpWin : rule.XpLose)), "xp " + PlayerData.Instance.userData.xp);

        // The next login resends nothing and charges no second fee.
        var coins = PlayerData.Instance.userData.softCurrency.Value;
        var xp = PlayerData.Instance.userData.xp;
        LoginManager.Instance.PreloaderLogin("again");
        Wait(() => false, 300);
        Assert.Equal(coins, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal(xp, PlayerData.Instance.userData.xp);
    }

    /// <summary>The weather the server names for a bot match ("rain") reaches the game's weather types through the
    /// configuration's weather fallbacks.</summary>
    [Fact]
    public void BotMatchOnARainyServerIsPlayedInTheRain()
    {
        server.Lobby.Settings.Weathers = new[] { "rain" };
        LogIn();
        var tier = FirstTier(GameManager.GameplayTypes.Penaltykick);
        GameManager.Instance.StartGameplay(tier, tier.id);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 600), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(WeatherManager.WeatherType.Rainy, WeatherManager.Instance.CurrentWeather);
    }

    /// <summary>A shooting race against the bot runs on its clock; its result is each side's points as the ingame
    /// page counts them: the hit targets' points for their colour and ring, with the ball's bonuses.</summary>
    [Fact]
    public void BotRaceEndsOnItsClockWithThePointsOfTheTargetsEachSideHit()
    {
        LogIn();
        var tier = FirstTier(GameManager.GameplayTypes.TargetRace);
        tier.matchDuration = 25;
        GameManager.Instance.StartGameplay(tier, tier.id);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 600), "page " + UIManager.Instance.ActivePageName);

        var data = Soccer.GameplayManager.Get().GetStateData();
        int[] points = new int[2];
        bool[] flying = new bool[2];
        var balls = new[] { data.ballPhysics, data.otherBallPhysics };
        var before = new int[2];
        for (var frame = 0; frame < 5000 && FakeServer.Instance.MatchRunning && !FakeServer.Instance.MatchOver; frame++)
        {
            before = new[] { UIRoot.Instance.IngamePage.PlayerHits, UIRoot.Instance.IngamePage.OpponentHits };
            for (var side = 0; side < 2; side++)
            {
                if (flying[side] && !balls[side].physicsEnabled && balls[side].hasHitTarget)
                    points[side] += ConfigurationManager.Instance.GetTargetPoints(balls[side].lastHit.targetType, balls[side].lastHit.targetPart);
                flying[side] = balls[side].physicsEnabled;
            }
            if (data.playerInputs.inputsEnabled) Swipe(data, 60f * (frame % 5 - 2));
            else Step();
        }
        var page = new[] { UIRoot.Instance.IngamePage.PlayerHits, UIRoot.Instance.IngamePage.OpponentHits };

        Assert.True(Wait(() => connection.IsMatchEnded), "points " + points[0] + "-" + points[1]);
        Assert.True(points[0] + points[1] > 0, "no target hit");
        // A target hit in the frames the clock ends in may be on the page after it, not in the result.
        Assert.InRange((int)connection.CurrentEndGameStatus.playerPoints, before[0], page[0]);
        Assert.InRange((int)connection.CurrentEndGameStatus.opponentPoints, before[1], page[1]);
        // A shot still in flight when the clock ends has its points on the page but not yet in points.
        Assert.True(page[0] >= points[0] && page[1] >= points[1], "page " + page[0] + "-" + page[1]);
    }

    /// <summary>A free-kick 1v1 of two kicks each against a second player: the game sees its opponent's ball,
    /// both sides get the same result, the winner's prize moves the leaderboard, and the reward page's chat goes
    /// both ways.</summary>
    [Fact]
    public void OnlineMatchEndsWithOneResultForBothAndTheirChat()
    {
        LogIn();
        var tier = FirstTier(GameManager.GameplayTypes.Penaltykick);
        var settings = server.Lobby.Settings;
        settings.BotWaitSeconds = 60f;
        settings.TurnTimeoutMs = 6000;
        settings.TierRules[tier.id] = new ServerSettings.TierRule { Kicks = 2, Prize = 162 };
        var opponent = new Opponent(server.Port);
        Assert.True(Wait(() => opponent.Id != null));
        opponent.Queue(tier.id, "5006");
        Thread.Sleep(200);
        GameManager.Instance.StartGameplay(tier, tier.id);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 600), "page " + UIManager.Instance.ActivePageName);
        Assert.False(GameManager.BotEnabled);
        Assert.Equal(new List<int> { 5006 }, Manager<soccer.PlayerCustomizationDataHolder>.Get().GetOpponentDataList(1));

        var data = Soccer.GameplayManager.Get().GetStateData();
        for (var frame = 0; frame < 6000 && !connection.IsMatchEnded; frame++)
        {
            if (data.playerInputs.inputsEnabled && data.ballPhysics.gameObject.activeInHierarchy) Swipe(data, 0f);
            else Step();
        }

        Assert.True(connection.IsMatchEnded);
        Assert.True(Wait(() => opponent.Result != null));
        Assert.Equal(new[] { 1, 0 }, new[] { (int)connection.CurrentEndGameStatus.playerPoints, (int)connection.CurrentEndGameStatus.opponentPoints });
        Assert.True(connection.CurrentEndGameStatus.GetGameWon());
        Assert.Equal(new[] { 0, 1 }, new[] { opponent.Result.final_player_points, opponent.Result.final_opponent_points });
        Assert.Equal(PlayerData.Instance.userData.id, opponent.Result.winner_id);
        opponent.Send(new soccer.req { type = soccer.req.type_enum.LEADERBOARD_REQUEST });
        Assert.True(Wait(() => opponent.Board != null));
        Assert.Equal(new ulong[] { 162, 0 }, opponent.Board.world_leaderboard.Select(e => e.winnings).ToArray());
        Assert.Equal(PlayerData.Instance.userData.id, opponent.Board.world_leaderboard[0].user_id);

        var chat = UIRoot.Instance.RewardPage.chatMenu;
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage" && chat.btShowChat.activeSelf, 600), "page " + UIManager.Instance.ActivePageName);
        chat.Signal_OnShowChatRelease();
        chat.Signal_OnChatRelease((int)ChatManager.ChatIDs.chat_fk_1);
        Assert.True(Wait(() => chat.opponentBalloon.gameObject.activeSelf));
        Assert.True(opponent.Chatted);
        Assert.Equal(ChatManager.ChatIDs.chat_fk_2, chat.LastShownChat);
    }

    /// <summary>After a 1v1 the reward page's Rematch reaches the opponent as its rematch request. The opponent's own
    /// request starts a second match on the tier, its fee taken from both; its decline (its leaving the page) shows
    /// the refusal, and the page's back still leads to the main page.</summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RematchAfterAnOnlineMatchStartsTheNextOrShowsTheRefusal(bool accepted)
    {
        LogIn();
        var tier = FirstTier(GameManager.GameplayTypes.Penaltykick);
        var settings = server.Lobby.Settings;
        settings.BotWaitSeconds = 60f;
        settings.TurnTimeoutMs = 6000;
        settings.TierRules[tier.id] = new ServerSettings.TierRule { Kicks = 1 };
        var opponent = new Opponent(server.Port);
        Assert.True(Wait(() => opponent.Id != null));
        opponent.Queue(tier.id, "5006");
        Thread.Sleep(200);
        GameManager.Instance.StartGameplay(tier, tier.id);
        var data = Soccer.GameplayManager.Get().GetStateData();
        for (var frame = 0; frame < 6000 && !connection.IsMatchEnded; frame++)
        {
            if (data.playerInputs.inputsEnabled && data.ballPhysics.gameObject.activeInHierarchy) Swipe(data, 0f);
            else Step();
        }
        var page = UIRoot.Instance.RewardPage;
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage" && page.rematchGo.activeSelf && page.rematchGo.transform.Find("btRematch").gameObject.activeSelf, 900), "page " + UIManager.Instance.ActivePageName);
        var refused = page.transform.Find("content/Balloons/balloonOpponentRefuse").gameObject;
        var coins = PlayerData.Instance.userData.softCurrency.Value;
        string me = PlayerData.Instance.userData.id;

        page.Signal_OnRematchRelease();
        var asked = opponent.WaitFor(soccer.req.type_enum.match_request).match_request_data;
        Assert.Equal((me, true), (asked.opponent_id, asked.is_rematch));
        Assert.False(refused.activeSelf);
        if (accepted)
        {
            opponent.Send(new soccer.req { type = soccer.req.type_enum.match_request, match_request_data = new soccer.match_request { opponent_id = me, is_rematch = true } });
            Assert.Equal(tier.id, opponent.WaitFor(soccer.req.type_enum.game_starting).game_starting_data.game_metadata.tier_id);
            Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 900), "page " + UIManager.Instance.ActivePageName);
            Assert.Equal(coins - (ulong)tier.entryFee, PlayerData.Instance.userData.softCurrency.Value);
            var again = new Opponent(server.Port, opponent.State.authentication_token);
            Assert.True(Wait(() => again.State != null));
            Assert.Equal(opponent.State.user_coins - 2UL * (ulong)settings.TierFees[tier.id], again.State.user_coins);
        }
        else
        {
            opponent.Send(new soccer.req { type = soccer.req.type_enum.match_request_declined, match_request_declined_data = new soccer.match_request_declined { opponent_id = me, is_rematch = true } });
            Assert.True(Wait(() => refused.activeSelf));
            page.Signal_OnBackRelease();
            Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage"), "page " + UIManager.Instance.ActivePageName);
        }
    }

    /// <summary>A free-kick 1v1 whose clock ends (a draw, no kick taken) while the next turn's start waits, or while
    /// the player's kick flies wide: the reward page shows, only once the kick has come to rest (with the phrase the
    /// opponent said meanwhile), with no script fault.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AnOnlineMatchEndedByItsClockShowsTheRewardPageOnceTheKickRestsWithoutAFault(bool kick)
    {
        LogIn();
        var tier = FirstTier(GameManager.GameplayTypes.Penaltykick);
        var settings = server.Lobby.Settings;
        settings.BotWaitSeconds = 60f;
        settings.TurnTimeoutMs = 5000;
        settings.TierRules[tier.id] = new ServerSettings.TierRule { Kicks = 5, Duration = kick ? 8 : 4 };
        var opponent = new Opponent(server.Port);
        Assert.True(Wait(() => opponent.Id != null));
        opponent.Queue(tier.id, "5006");
        Thread.Sleep(200);
        var faults = new List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) faults.Add(text); };
        Application.logMessageReceived += log;
        GameManager.Instance.StartGameplay(tier, tier.id);
        var data = Soccer.GameplayManager.Get().GetStateData();
        bool kicked = false, endedInFlight = false;
        // Frames paced to the clock, as the start runs them; the kick (its run-up about a second) goes 2.5 s before the clock ends.
        for (var frame = 0; frame < 900 && UIManager.Instance.ActivePageName != "RewardPage"; frame++)
        {
            if (kick && !kicked && opponent.Started > DateTime.MinValue && DateTime.UtcNow >= opponent.Started.AddSeconds(3 + 8 - 2.5) && data.playerInputs.inputsEnabled && data.ballPhysics.gameObject.activeInHierarchy)
            {
                Swipe(data, 250f);
                kicked = true;
            }
            EngineLoop.Frame();
            if (!endedInFlight && connection.IsMatchEnded && data.ballPhysics.physicsEnabled)
            {
                endedInFlight = true;
                opponent.Send(new soccer.req { type = soccer.req.type_enum.SEND_CHAT_MESSAGE_REQUEST, chat_message_data = new soccer.chat_message { message_type = (int)ChatManager.ChatIDs.chat_fk_3 } });
            }
            Thread.Sleep((int)(EngineLoop.FrameTime * 1000f));
        }
        var shown = UIManager.Instance.ActivePageName == "RewardPage";
        var flying = data.ballPhysics.physicsEnabled && data.ballPhysics.gameObject.activeInHierarchy;
        var said = UIRoot.Instance.RewardPage.chatMenu.LastShownChat;
        Wait(() => false, 300);
        Application.logMessageReceived -= log;
        Assert.True(shown, "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(kick, endedInFlight);
        Assert.False(flying, "the reward page showed while the kick flew");
        if (!kick) Assert.Equal("draw", opponent.Result.winner_id);
        // The phrase the opponent said from its own reward page meanwhile shows on the page.
        else Assert.Equal(ChatManager.ChatIDs.chat_fk_3, said);
        Assert.Empty(faults);
    }

    /// <summary>A new player starts in the tutorial's shooting practice: a shot that breaks the target and the
    /// continue button lead to its race against the bot; once played, a new login goes on past the practice.</summary>
    [Fact]
    public void NewPlayerGetsTheTutorialAndItIsRemembered()
    {
        server.Lobby.Settings.NewAccountTutorialState = 0;
        ConfigurationManager.Instance.tiersData[1].matchDuration = 20;
        LogIn();
        var tutorial = Manager<TutorialManager>.Get();
        Assert.True(tutorial.IsInState(typeof(ShootingRaceTutorial)));
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "TutorialInGamePage" && !ShootingRaceTutorial.loading, 4000), "page " + UIManager.Instance.ActivePageName);
        var data = Soccer.GameplayManager.Get().GetStateData();
        // The player tries swipes from the ball towards the target, as the tutorial's hand shows it, until one breaks it.
        for (var frame = 0; frame < 6000 && tutorial.CurrentStep < 2; frame++)
        {
            if (data.playerInputs.inputsEnabled) Swipe(data, 20f + 5f * (frame % 9));
            else Step();
        }
        Assert.True(UIRoot.Instance.TutorialPage.button.gameObject.activeSelf, "step " + tutorial.CurrentStep);

        UIRoot.Instance.TutorialPage.Signal_OnButtonRelease();
        Assert.True(tutorial.GetStateDone(typeof(ShootingRaceTutorial)));
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 600), "page " + UIManager.Instance.ActivePageName);
        Assert.True(tutorial.IsInState(typeof(MatchWithBotShootingRace)));
        for (var frame = 0; frame < 5000 && !connection.IsMatchEnded; frame++)
        {
            if (data.playerInputs.inputsEnabled) Swipe(data, 0f);
            else Step();
        }
        Assert.True(Wait(() => tutorial.IsInState(typeof(FreeKicksUnlocked)), 600));

        // The next login of the account gets the states done back, and the manager goes on past them.
        var next = new Opponent(server.Port, PlayerData.Instance.loginData.authentication_token);
        Assert.True(Wait(() => next.State != null));
        Assert.Equal(PlayerData.Instance.userData.id, next.State.user_id);
        tutorial.SessionStart(next.State.tutorial_data.index, next.State.tutorial_data.completed_states);
        Assert.True(tutorial.GetStateDone(typeof(MatchWithBotShootingRace)));
        Assert.True(tutorial.IsInState(typeof(BeforeTimedBagsTutorial)));
        Assert.False(tutorial.IsInHardTutorial());
    }

    /// <summary>A new account comes with the first of its balls equipped; the ball the player equips is kept for
    /// the account's next login.</summary>
    [Fact]
    public void TheEquippedBallIsKeptPerAccount()
    {
        server.Lobby.Settings.StartingProducts = new Dictionary<int, int> { { 5006, 1 }, { 5000, 1 } };
        LogIn();
        Assert.Equal(new List<int> { 5000 }, Manager<soccer.PlayerCustomizationDataHolder>.Get().GetDataList(1));

        Manager<BallsManager>.Get().onEquipBall(5006);
        Thread.Sleep(300);
        var next = new Opponent(server.Port, PlayerData.Instance.loginData.authentication_token);
        Assert.True(Wait(() => next.State != null));
        Assert.Equal("5006", next.State.player_customization.equipped_items.Single(i => i.slot_id == 1).equipped_items);
    }

    static TierData FirstTier(GameManager.GameplayTypes type)
    {
        foreach (var t in ConfigurationManager.Instance.tiersData.Values)
            if (t.gameplayType == type) return t;
        return null;
    }

    /// <summary>A swipe as a finger gives it: from the ball's screen point up the screen over six frames.</summary>
    internal static void Swipe(Soccer.GameplayManager.StateData data, float dx)
    {
        Vector2 start = data.cameraManager.cam.WorldToScreenPoint(data.ballPhysics.transform.position);
        Input.mousePosition = start;
        Input.SetMouseButton(0, true);
        for (var i = 1; i <= 7; i++)
        {
            Step();
            Input.mousePosition = start + new Vector2(dx, 330f) * Mathf.Min(1f, i / 6f);
        }
        Input.SetMouseButton(0, false);
        Step();
    }

    internal static void Step()
    {
        EngineLoop.Frame();
        Thread.Sleep(2);
    }
}
