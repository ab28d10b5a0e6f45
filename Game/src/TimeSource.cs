using UnityEngine;

/// <summary>
/// Game time: each Advance adds the engine's frame time scaled by TimeMultiplier and capped at
/// maxDeltaTime; nothing while paused.
/// </summary>
public class TimeSource
{
    public float maxDeltaTime = Time.maximumDeltaTime;

    public float TimeMultiplier { get; set; }
    public float DeltaTime { get; private set; }
    public float TotalTime { get; private set; }
    public bool IsPaused { get; private set; }

    public TimeSource()
    {
        TimeMultiplier = 1;
    }

    public void Pause()
    {
        IsPaused = true;
    }

    public void Resume()
    {
        IsPaused = false;
    }

    public void Advance(float engineDeltaTime)
    {
        DeltaTime = IsPaused ? 0 : Mathf.Min(engineDeltaTime * TimeMultiplier, maxDeltaTime);
        TotalTime += DeltaTime;
    }
}
