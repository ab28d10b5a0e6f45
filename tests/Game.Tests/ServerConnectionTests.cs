using System;
using System.Collections.Generic;
using System.Reflection;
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
        server = new GameServer(new ServerSettings { Port = 0, BotWaitSeconds = 60f });
        server.Start();
        BootScene.Build(null, "127.0.0.1:" + server.Port);
        connection = ServerConnection.Instance;
        MatchSceneAsWired();
        Assert.True(EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300));
    }

    /// <summary>What the boot scene does not hold yet and the match reaches: the stage's empty lists, the
    /// currency bar's rect, the score slots of the in-game page.</summary>
    static void MatchSceneAsWired()
    {
        var stage = Soccer.GameplayManager.Get().transform.root.gameObject;
        foreach (var c in stage.GetComponentsInChildren<MonoBehaviour>(true)) BootScene.Deserialize(c);
        var bar = (GameObject)typeof(CurrencyBarManager).GetField("currencyBarPrefab", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(CurrencyBarManager.Get());
        if (bar.GetComponent<RectTransform>() == null) bar.AddComponent<RectTransform>();
        foreach (var container in new[] { UIRoot.Instance.IngamePage.playerScoreContainer, UIRoot.Instance.IngamePage.opponentScoreContainer })
        {
            for (int i = container.childCount; i < 5; i++)
            {
                var slot = EngineLoop.SceneObject("Slot" + i);
                slot.transform.SetParent(container, false);
                EngineLoop.SceneObject("Mark", typeof(UnityEngine.UI.Image)).transform.SetParent(slot.transform, false);
            }
        }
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

    [Fact]
    public void BotMatchStartsThroughFakeServerAndEndsWithAResult()
    {
        LogIn();
        TierData tier = null;
        foreach (var t in ConfigurationManager.Instance.tiersData.Values)
            if (t.gameplayType == GameManager.GameplayTypes.Penaltykick) { tier = t; break; }
        GameManager.ForceBotEnabled = true;

        GameManager.Instance.StartGameplay(tier, tier.id);

        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 300), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(ClientState.Playing, connection.CurrentState);
        Assert.True(GameManager.BotEnabled);
        Assert.Equal(FakeServer.Instance.botData.name, TurnManager.Instance.OpponentName);
        Assert.True(FakeServer.Instance.MatchRunning);

        GameManager.Instance.OnAbortMatch("quit");

        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage", 300), "page " + UIManager.Instance.ActivePageName);
        Assert.True(connection.IsMatchEnded);
        Assert.False(FakeServer.Instance.MatchRunning);
        Assert.False(connection.CurrentEndGameStatus.GetGameWon());
        Assert.Contains(FakeServer.Instance.ReceivedRequests, r => r.type == soccer.req.type_enum.END_GAME);
    }
}
