/*
 * The static time and deltaTime read the master TimeSource, which Update advances each frame by
 * Unity's Time.deltaTime; MasterSource is created in Awake.
 */
using UnityEngine;

public class TimeManager : Manager<TimeManager>
{
    public static float time
    {
        get { return Instance.MasterSource.TotalTime; }
    }

    public static float deltaTime
    {
        get { return Instance.MasterSource.DeltaTime; }
    }

    public TimeSource MasterSource { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        MasterSource = new TimeSource();
    }

    private void Update()
    {
        MasterSource.Advance(Time.deltaTime);
    }
}
