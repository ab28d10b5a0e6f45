/*
 * Checks how the anti time cheat service rescales game time from its measured interval between
 * readings. Each test plants the readings directly into the service's private fields by
 * reflection, then runs one engine frame so the service acts on them. The asserted numbers fit an
 * 800 ms reference: the multiplier is 800 divided by the measured value.
 */
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class AntiTimeCheatTests : EngineTest
{
    readonly TimeManager timeManager;
    readonly AntiTimeCheatService service;
    readonly float initialMaxDelta;

    /// <summary>
    /// xUnit builds a new instance for each test, so the static flags are set back to true here
    /// after a test has turned them off.
    /// </summary>
    public AntiTimeCheatTests()
    {
        initialMaxDelta = Time.maximumDeltaTime;
        timeManager = EngineLoop.SceneObject<TimeManager>("TimeManager", null);
        service = EngineLoop.SceneObject<AntiTimeCheatService>("AntiTimeCheatService", null);
        AntiTimeCheatService.isActive = true;
        AntiTimeCheatService.canChangeTimeScale = true;
        // The listener thread's place is taken by one that never runs, so the readings are the test's.
        Set("listenerThread", new Thread(() => { }));
    }

    void Set(string field, object value)
    {
        typeof(AntiTimeCheatService).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, value);
    }

    /// <summary>
    /// Fills the whole six-reading history with one value, so trimming the extremes cannot change
    /// it.
    /// </summary>
    void Measure(double millis)
    {
        Set("millisDiff", millis);
        Set("lastDiffs", new[] { millis, millis, millis, millis, millis, millis });
        EngineLoop.Frame();
    }

    [Fact]
    public void GameTimeIsRescaledWhileTheMeasuredIntervalDisagreesAndRestoredAfter()
    {
        Measure(400);
        Assert.Equal(2f, timeManager.MasterSource.TimeMultiplier);
        Assert.Equal(initialMaxDelta * 0.5f, Time.maximumDeltaTime, 4);
        EngineLoop.Frame();
        // The game's step is the engine step times 2, capped by the maximum that was just halved.
        Assert.Equal(Mathf.Min(Time.deltaTime * 2f, Time.maximumDeltaTime), TimeManager.deltaTime, 4);

        Measure(800);
        Assert.Equal(1f, timeManager.MasterSource.TimeMultiplier);
        Assert.Equal(initialMaxDelta, Time.maximumDeltaTime);
    }

    [Fact]
    public void ASlowClockIsJudgedOnTheTrimmedMeanOfTheReadings()
    {
        Set("millisDiff", 1200d);
        // The current reading is 1200, yet the multiplier stays 1. Sorted, the single 1200 among
        // five 800s is the outlier the trimmed mean drops, so the mean stays 800.
        Set("lastDiffs", new double[] { 800, 800, 800, 800, 800, 1200 });
        EngineLoop.Frame();
        Assert.Equal(1f, timeManager.MasterSource.TimeMultiplier);

        Measure(1200);
        Assert.Equal(800f / 1200f, timeManager.MasterSource.TimeMultiplier, 4);
    }

    [Fact]
    public void NothingChangesWhileTheServiceMayNotChangeTheTimeScale()
    {
        AntiTimeCheatService.canChangeTimeScale = false;
        Measure(400);
        Assert.Equal(1f, timeManager.MasterSource.TimeMultiplier);
        Assert.Equal(initialMaxDelta, Time.maximumDeltaTime);
    }
}
