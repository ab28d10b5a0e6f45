using System.Linq;
using Soccer.Targets;
using UnityEngine;
using Xunit;

public class GameplayTests : EngineTest
{
    /// <summary>
    /// xUnit builds a new instance of the class for every test, so each test gets a freshly built
    /// boot scene and stage.
    /// </summary>
    readonly MatchScene scene;

    public GameplayTests()
    {
        scene = new MatchScene();
    }

    [Fact]
    public void StraightSwipeAtTheGoalScores()
    {
        scene.PrepareShot();
        // Straight up the screen from the ball, 300 pixels spread over six frames.
        scene.Swipe(0f, 300f);
        var ball = scene.Shoot();

        Assert.True(ball.isGoal);
        // After the goal is flagged, frames run until the ball passes z 0, the goal plane at the
        // origin. Only then is the goal counter checked, within 30 frames.
        Assert.True(EngineLoop.RunUntil(() => ball.transform.position.z < 0f, 30));
        Assert.Equal(1, ball.playerStats.goals);
    }

    [Fact]
    public void SwipeWideOfTheGoalMisses()
    {
        scene.PrepareShot();
        // The same 300-pixel swipe but 400 pixels sideways sends the ball wide, so Shoot returns
        // once isOut is set.
        scene.Swipe(400f, 300f);
        var ball = scene.Shoot();

        Assert.Equal(1, ball.playerStats.shots);
        Assert.False(ball.isGoal);
        Assert.True(ball.isOut);
        Assert.Equal(0, ball.playerStats.goals);
    }

    [Fact]
    public void HitTargetAddsItsScore()
    {
        scene.PrepareShot();
        // The expected score below is read from the configuration for the part that lastHit
        // actually records, so the test holds whichever part of the target the ball strikes.
        scene.Data.targetsManager.AddTarget(1, TargetType.Blue, new Vector2(0f, 0.57f), new Vector2(0f, 0.57f), 0f);

        scene.Swipe(0f, 300f);
        var ball = scene.Shoot();

        Assert.True(ball.hasHitTarget);
        Assert.Equal(1, ball.playerStats.targetHits);
        Assert.Equal(ConfigurationManager.Instance.GetTargetPoints(TargetType.Blue, ball.lastHit.targetPart), ball.playerStats.score);
        Assert.True(ball.playerStats.score > 0);
    }

    [Fact]
    public void ShotAtThePostBouncesOffTheGoalFrameBackIntoTheGoal()
    {
        scene.PrepareShot();
        // Sideways by −118 pixels aims at the post. The frames run until the pole collision, then
        // the ball must be right of x 3 and moving back toward the centre (negative x velocity)
        // before Shoot runs on to the goal.
        scene.Swipe(-118f, 300f);
        var ball = scene.Data.ballPhysics;
        Assert.True(EngineLoop.RunUntil(() => ball.lastHit.colliderType == Soccer.Ball.BallPhysics.ColliderType.Pole, 100));

        Assert.True(ball.transform.position.x > 3f && ball.GetVelocity().x < 0f);
        Assert.True(scene.Shoot().isGoal);
    }

    [Fact]
    public void ShotOntoTheNetsRoofSlidesOverItAndFallsBehindTheGoal()
    {
        scene.PrepareShot();
        // At 620 pixels the swipe is nearly twice the usual length and lifts the ball onto the
        // net. After the net hit, the ball must be out without a goal and, within 30 frames, below
        // height 2.3 behind the goal plane (z below −1.3).
        scene.Swipe(0f, 620f);
        var ball = scene.Data.ballPhysics;
        Assert.True(EngineLoop.RunUntil(() => ball.lastHit.colliderType == Soccer.Ball.BallPhysics.ColliderType.Net, 100));

        Assert.True(ball.isOut && !ball.isGoal);
        Assert.True(EngineLoop.RunUntil(() => ball.GetPosition().z < -1.3f && ball.GetPosition().y < 2.3f, 30));
    }

    /// <summary>
    /// Two swipes that must not count: one 300 pixels downward and one only 5 pixels long. In both
    /// cases no shot is recorded, the ball's physics stay off and the inputs stay open for another
    /// try.
    /// </summary>
    [Theory]
    [InlineData(0f, -300f)]
    [InlineData(0f, 5f)]
    public void SwipeDownOrTooShortIsNoShot(float dx, float dy)
    {
        scene.PrepareShot();
        scene.Swipe(dx, dy);
        // Thirty frames give a shot time to start if the swipe had been accepted.
        EngineLoop.Run(30);

        var ball = scene.Data.ballPhysics;
        Assert.Equal(0, ball.playerStats.shots);
        Assert.False(ball.physicsEnabled);
        Assert.True(scene.Data.playerInputs.inputsEnabled);
    }

    [Fact]
    public void TutorialShotThatHitsTheTargetMovesOnToTheClosingTip()
    {
        var tutorial = Manager<TutorialManager>.Get();
        // CurrentStep is −1 after entering the state and becomes 0 only once the first Step has
        // loaded and the inputs are open.
        tutorial.GoToState(typeof(ShootingRaceTutorial));
        Assert.Equal(-1, tutorial.CurrentStep);
        tutorial.Step();
        Assert.True(EngineLoop.RunUntil(() => !ShootingRaceTutorial.loading && scene.Data.playerInputs.inputsEnabled, 100));
        Assert.Equal(0, tutorial.CurrentStep);

        // Accuracy is set to 10 as PrepareShot does, then a slightly right swipe of (38, 360) is
        // aimed at the tutorial's target.
        scene.Data.playerShots.ballAccuracy = 10;
        scene.Swipe(38f, 360f);
        var ball = scene.Data.ballPhysics;
        // The wait ends on any step change. The step must then be 2, not 1, with the tutorial
        // still in the same state.
        Assert.True(EngineLoop.RunUntil(() => tutorial.CurrentStep != 0, 150));

        Assert.True(ball.hasHitTarget);
        Assert.Equal(2, tutorial.CurrentStep);
        Assert.True(tutorial.IsInState(typeof(ShootingRaceTutorial)));
    }

    /// <summary>A tutorial shot that misses is set up again, and the retry's swipe shoots once.</summary>
    [Fact]
    public void TutorialShotThatMissesIsTriedAgainWithOneShotASwipe()
    {
        var tutorial = Manager<TutorialManager>.Get();
        tutorial.GoToState(typeof(ShootingRaceTutorial));
        tutorial.Step();
        Assert.True(EngineLoop.RunUntil(() => !ShootingRaceTutorial.loading && scene.Data.playerInputs.inputsEnabled, 100));

        scene.Swipe(400f, 300f);
        // Inputs close as soon as the shot leaves. Their reopening within 300 frames shows the
        // turn was set up again.
        Assert.False(scene.Data.playerInputs.inputsEnabled);
        Assert.True(EngineLoop.RunUntil(() => scene.Data.playerInputs.inputsEnabled, 300), "the missed shot was not set up again");
        // Reads the private touchEvent delegate by reflection. A single entry in its invocation
        // list means the retry added no second handler, so one swipe fires one shot.
        var swipeHandlers = (System.Delegate)typeof(Soccer.Player.PlayerInputs).GetField("touchEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(scene.Data.playerInputs);
        Assert.Single(swipeHandlers.GetInvocationList());
    }
}

/// <summary>The lucky shot from the main page's button on the boot scene's stage, its result answered by the game
/// server stand-in.</summary>
public class LuckyShotTests : EngineTest, System.IDisposable
{
    readonly GameServerStandIn.GameServer server;
    readonly MatchScene scene;

    public LuckyShotTests()
    {
        GameManager.BotEnabled = false;
        server = new GameServerStandIn.GameServer(new GameServerStandIn.ServerSettings { Port = 0 });
        server.Start();
        scene = new MatchScene("127.0.0.1:" + server.Port);
    }

    public void Dispose()
    {
        // The client disconnects before the server is disposed.
        ServerConnection.Instance.DisconnectFromServer();
        server.Dispose();
    }

    /// <summary>
    /// Each frame sleeps 3 ms so the server's threads get time to answer. For example, 3000 frames
    /// wait at least 9 seconds.
    /// </summary>
    static bool Wait(System.Func<bool> condition, int frames)
    {
        return EngineLoop.RunUntil(() => { System.Threading.Thread.Sleep(3); return condition(); }, frames);
    }

    [Theory]
    [InlineData(0f, 1)]
    [InlineData(300f, 0)]
    public void ShotThatHitsTheTargetWinsItsRingsPrizeAndAMissNothing(float dx, int prizesWon)
    {
        LoginManager.Instance.PreloaderLogin("start");
        Assert.True(Wait(() => ServerConnection.Instance.CurrentState == ClientState.Offgame && ServerConnection.Instance.IsConnected(), 3000));
        var lucky = Manager<LuckyShotManager>.Get();
        var popup = UIManager.Instance.GetComponentInChildren<UILuckyShotEnterPopup>(true);
        // Soft and hard currency are summed before the shot. Afterwards the sum must have grown by
        // exactly the collected prizes: one collected prize of 50 means a wallet 50 higher.
        var wallet = (ulong)PlayerData.Instance.userData.softCurrency + (ulong)PlayerData.Instance.userData.hardCurrency;

        UIRoot.Instance.MainPage.OnLuckyShot();
        Assert.True(EngineLoop.RunUntil(() => popup.gameObject.activeInHierarchy, 300));
        popup.Signal_OnPlayRelease();
        Assert.True(EngineLoop.RunUntil(() => scene.Data.playerInputs.inputsEnabled, 30));
        Assert.True(UIManager.Instance.GetPage("LuckyShotIngame").transform.Find("WindGroup").gameObject.activeInHierarchy, "no wind shown");
        // The configured wall stands between the kick spot and the goal (at the origin, facing +z).
        var wall = Manager<Soccer.WallManager>.Get().wallTransform;
        Assert.True(wall.gameObject.activeSelf);
        // The wall must stand at least 1 unit in front of the goal plane and at least 1 unit short
        // of the ball.
        Assert.InRange(wall.position.z, 1f, scene.Data.ballPhysics.transform.position.z - 1f);
        scene.Swipe(dx, 300f);
        var feedback = UIRoot.Instance.GetComponentInChildren<UIAcquisitionFeedbackPopup>(true);
        // A win shows the feedback popup, which has to be closed before the entry popup returns. A
        // miss goes straight back to the entry popup.
        Assert.True(Wait(() => popup.gameObject.activeInHierarchy || feedback.gameObject.activeInHierarchy, 3000));
        if (prizesWon > 0) feedback.Signal_OnCloseRelease();
        Assert.True(Wait(() => popup.gameObject.activeInHierarchy, 3000));

        // Looks at the three prize slots 0 to 2 and keeps those marked collected.
        var won = Enumerable.Range(0, 3).Where(i => lucky.GetPrizeData(i).collected).ToList();
        Assert.Equal(prizesWon, won.Count);
        var prize = (ulong)won.Sum(i => lucky.GetPrizeData(i).prizeAmount);
        Assert.Equal(wallet + prize, (ulong)PlayerData.Instance.userData.softCurrency + (ulong)PlayerData.Instance.userData.hardCurrency);
    }
}

/// <summary>A penalty match against the bot, matched and scored by the game server stand-in.</summary>
public class PenaltyBotMatchTests : EngineTest, System.IDisposable
{
    readonly GameServerStandIn.GameServer server;
    readonly MatchScene scene;

    public PenaltyBotMatchTests()
    {
        GameManager.ForceBotEnabled = false;
        GameManager.BotEnabled = false;
        server = new GameServerStandIn.GameServer(new GameServerStandIn.ServerSettings { Port = 0, BotWaitSeconds = 0.2f });
        server.Start();
        scene = new MatchScene("127.0.0.1:" + server.Port);
    }

    public void Dispose()
    {
        ServerConnection.Instance.DisconnectFromServer();
        server.Dispose();
    }

    /// <summary>Logs in offline and starts a penalty bot match, up to the player's first kick.</summary>
    void StartPenaltyBotMatch()
    {
        LoginManager.Instance.PreloaderLogin("start");
        Assert.True(EngineLoop.RunUntil(() => { System.Threading.Thread.Sleep(3); return ServerConnection.Instance.CurrentState == ClientState.Offgame; }, 3000));
        // Uses the first configured tier whose gameplay type is penalty kick, passing it with its
        // own id.
        var tier = ConfigurationManager.Instance.tiersData.Values.First(t => t.gameplayType == GameManager.GameplayTypes.Penaltykick);
        GameManager.Instance.StartGameplay(tier, tier.id);
        Assert.True(EngineLoop.RunUntil(() => { System.Threading.Thread.Sleep(3); return scene.Data.playerInputs.inputsEnabled; }, 3000));
    }

    [Fact]
    public void ShotStraightAtTheDivingKeeperIsSavedAndSentBackOut()
    {
        StartPenaltyBotMatch();
        scene.Data.otherGoalkeeperAI.readChance = new[] { 1f };  // the bot keeper dives where the shot goes
        // Seeds Unity's random generator so the keeper's random choices repeat on every run.
        Random.InitState(1);

        scene.Swipe(0f, 300f);
        var ball = scene.Data.ballPhysics;
        // Waits for whichever comes first, the keeper's touch or a goal. Then it requires the
        // save, with the ball moving toward +z, out away from the goal, at more than 5.
        Assert.True(EngineLoop.RunUntil(() => ball.gkCollided || ball.isGoal, 100));

        Assert.True(ball.gkCollided);
        Assert.True(ball.GetVelocity().z > 5f);
        Assert.True(EngineLoop.RunUntil(() => !ball.physicsEnabled, 300));
        Assert.False(ball.isGoal);
    }

    /// <summary>On the player's keeping turn a tap where the bot's shot will cross the keeper's plane sends the
    /// keeper's hands there in time: the shot is saved and no goal.</summary>
    [Fact]
    public void TapWhereTheBotsShotCrossesSavesIt()
    {
        StartPenaltyBotMatch();
        scene.Data.otherPlayerAI.hitChance = new[] { 1f };  // the bot shoots on target, where a keeper can reach
        // The player's own kick comes first. The bot's shot follows on the player's keeping turn.
        scene.Swipe(0f, 300f);
        Random.InitState(1);
        var ball = scene.Data.otherBallPhysics;
        // Waits until the bot's ball is within z 8 of the goal and the keeper's inputs are open.
        Assert.True(EngineLoop.RunUntil(() => { System.Threading.Thread.Sleep(3); return ball.transform.position.z < 8f && scene.Data.goalkeeperInputs.inputsEnabled; }, 3000));

        var velocity = ball.GetVelocity();
        // t is the flight time to the keeper's plane at z = lineOffset, and the crossing point is
        // p + v·t + ½·g·t². For example, z 8, lineOffset 1 and velocity z −14 give t 0.5, so
        // gravity lowers the point by 0.125·g in y.
        var t = (ball.transform.position.z - scene.Data.goalkeeper.lineOffset) / -velocity.z;
        var crossing = ball.transform.position + velocity * t + Physics.gravity * (0.5f * t * t);
        // Projects the predicted crossing onto the screen and taps there for one frame.
        Input.mousePosition = scene.Data.cameraManager.cam.WorldToScreenPoint(crossing);
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        Assert.True(EngineLoop.RunUntil(() => !ball.physicsEnabled, 200));

        // The keeper's hands must end within 0.1 of the predicted crossing point.
        Assert.True((scene.Data.goalkeeper.HandsPosition - crossing).magnitude < 0.1f, "hands " + scene.Data.goalkeeper.HandsPosition + " tap " + crossing);
        Assert.True(ball.gkCollided);
        Assert.False(ball.isGoal, "goal after the save at " + ball.transform.position);
    }

    /// <summary>Pause, Quit and its confirm while the bot's shot is in the air: the reward page shows, the match no
    /// longer runs and no fault is logged.</summary>
    [Fact]
    public void QuitDuringTheBotsShotStopsTheMatch()
    {
        StartPenaltyBotMatch();
        scene.Swipe(0f, 300f);
        var root = UIRoot.Instance;
        Assert.True(UITests.Wait(() => scene.Data.otherBallPhysics.physicsEnabled, 3000), "no shot from the bot");
        var faults = new System.Collections.Generic.List<string>();
        // Collects only Exception-type log messages raised while quitting.
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) faults.Add(text + stack); };
        Application.logMessageReceived += log;
        root.IngamePage.Signal_BtPauseRelease();
        EngineLoop.Frame();
        root.GetComponentInChildren<UIPausePopup>(true).Signal_BtQuitRelease();
        var quit = root.GetComponentInChildren<UIQuitConfirmPopup>(true);
        Assert.True(UITests.Wait(() => UIManager.Instance.FrontPopup == quit.GetComponent<UIPopup>(), 30), "no quit confirm");
        quit.Signal_BtQuitRelease();
        // The result is stored rather than asserted at once, so the handler is removed from the
        // static event before any assert can fail.
        var shown = UITests.Wait(() => UIManager.Instance.ActivePageName == "RewardPage", 600);
        EngineLoop.Run(60);
        Application.logMessageReceived -= log;

        Assert.True(shown, "page " + UIManager.Instance.ActivePageName);
        // After the quit, the gameplay manager must report the match as no longer started.
        Assert.False(scene.Gameplay.IsGameStarted());
        Assert.Empty(faults);
    }
}
