using Soccer.Targets;
using UnityEngine;
using Xunit;

public class GameplayTests : EngineTest
{
    readonly MatchScene scene;

    public GameplayTests()
    {
        scene = new MatchScene();
    }

    [Fact]
    public void StraightSwipeAtTheGoalScores()
    {
        scene.PrepareShot();
        scene.Swipe(0f, 300f);
        var ball = scene.Shoot();

        Assert.True(ball.isGoal);
        Assert.True(EngineLoop.RunUntil(() => ball.transform.position.z < 0f, 30));
        Assert.Equal(1, ball.playerStats.goals);
    }

    [Fact]
    public void SwipeWideOfTheGoalMisses()
    {
        scene.PrepareShot();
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
        scene.Data.targetsManager.AddTarget(1, TargetType.Blue, new Vector2(0f, 0.57f), new Vector2(0f, 0.57f), 0f);

        scene.Swipe(0f, 300f);
        var ball = scene.Shoot();

        Assert.True(ball.hasHitTarget);
        Assert.Equal(1, ball.playerStats.targetHits);
        Assert.Equal(ConfigurationManager.Instance.GetTargetPoints(TargetType.Blue, ball.lastHit.targetPart), ball.playerStats.score);
        Assert.True(ball.playerStats.score > 0);
    }

    [Theory]
    [InlineData(0f, -300f)]
    [InlineData(0f, 5f)]
    public void SwipeDownOrTooShortIsNoShot(float dx, float dy)
    {
        scene.PrepareShot();
        scene.Swipe(dx, dy);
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
        tutorial.gameObject.AddComponent<ShootingRaceTutorial>().brokenTargetPrefab =
            BootScene.PrefabWith(typeof(BrokenTarget), "BrokenTarget").transform;
        tutorial.GoToState(typeof(ShootingRaceTutorial));
        Assert.Equal(-1, tutorial.CurrentStep);
        tutorial.Step();
        Assert.True(EngineLoop.RunUntil(() => !ShootingRaceTutorial.loading && scene.Data.playerInputs.inputsEnabled, 100));
        Assert.Equal(0, tutorial.CurrentStep);

        scene.Data.playerShots.ballAccuracy = 10;
        scene.Swipe(38f, 360f);
        var ball = scene.Data.ballPhysics;
        Assert.True(EngineLoop.RunUntil(() => tutorial.CurrentStep != 0, 150));

        Assert.True(ball.hasHitTarget);
        Assert.Equal(2, tutorial.CurrentStep);
        Assert.True(tutorial.IsInState(typeof(ShootingRaceTutorial)));
    }
}
