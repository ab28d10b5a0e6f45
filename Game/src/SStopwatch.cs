/*
 * Measures elapsed milliseconds against one of three clocks chosen at construction: engine
 * TimeManager time, the system clock, or the player's server timestamp. Start begins timing, or
 * resumes it after Stop. Stop records when the pause began on all three clocks, and
 * ComputeStoppedAmount measures the pause so it can be subtracted from the elapsed value. The
 * public Start overloads turn a given moment into a millisecond displacement that StartDisplaced
 * applies to the start point. Reset makes ElapsedMilliseconds read 0 until the next Start.
 */
using UnityEngine;
using System;

public class SStopwatch
{
    public enum SType {EngineTime, SystemTime, ServerTime}

    private SType type;
    private bool started;
    private bool stopped;
    private bool reset;

    private float stopTime;
    private double serverStopTimestamp;
    private DateTime stopDate;

    private float startTime;
    private double serverStartTimestamp;
    private DateTime startDate;

    /// <summary>
    /// stoppedAmount is the length of the latest pause; Stop folds it into cumulativeStoppedAmount
    /// before the next pause overwrites it.
    /// </summary>
    private double stoppedAmount;
    private double cumulativeStoppedAmount;

    private double startValue;

    private double TotalStoppedAmount {get {return cumulativeStoppedAmount + stoppedAmount;}}

    public bool IsRunning { get { return started && !stopped; } }
    public bool IsPaused { get { return stopped; } }
    public double ElapsedMilliseconds
    {
        get
        {
            if(reset) return 0;
            // While paused, the pause length grows along with the clock, so the result stays
            // frozen. For example, start at 0 s, stop at 2 s and resume at 5 s: at 6 s the result
            // is 6000 - 3000 = 3000.
            if(stopped) ComputeStoppedAmount();

            switch(type)
            {
                case SType.EngineTime:
                    return (TimeManager.time - startTime) * 1000f - TotalStoppedAmount + startValue;
                case SType.SystemTime:
                    return (DateTime.Now - startDate).TotalMilliseconds - TotalStoppedAmount + startValue;
                case SType.ServerTime:
                    // Every clock takes out pauses from earlier stops as well as the current one.
                    return PlayerData.Instance.currentServerUnixTimestamp - serverStartTimestamp - TotalStoppedAmount + startValue;
                default:
                    return 0;
            }
        }
    }

    public SStopwatch(SType type = SType.EngineTime)
    {
        this.type = type;
    }

    public void Reset()
    {
        reset = true;
        stopped = false;
        serverStopTimestamp = 0;
        started = false;
        stoppedAmount = 0;
        cumulativeStoppedAmount = 0;
        startValue = 0;
    }

    public void Start()
    {
        // The literal 0 binds to the private ulong overload, so this starts now with no offset, or
        // resumes.
        Start(0);
    }

    /// <summary>
    /// A start time earlier than now yields a negative offset that moves the start into the past.
    /// </summary>
    public void Start(double fromServerUnixTime)
    {
        StartDisplaced(fromServerUnixTime - PlayerData.Instance.currentServerUnixTimestamp);
    }

    private void StartDisplaced(double timeDisplacement)
    {
        bool resuming = stopped && started;
        // A positive displacement puts the start in the future, so elapsed reads negative until
        // then. A negative one is applied afterwards, because the ulong overload only takes values
        // of 0 or more.
        Start((ulong)Math.Max(0d, timeDisplacement));
        // When resuming, the displacement is dropped and only the pause is accounted for.
        if(resuming || timeDisplacement >= 0) return;
        switch(type)
        {
            case SType.EngineTime:
                // Engine time is in seconds, so -2000 ms moves startTime back 2 s and elapsed
                // reads 2000 at once.
                startTime += (float)(timeDisplacement * 0.001);
                break;
            case SType.SystemTime:
                startDate = startDate.AddMilliseconds(timeDisplacement);
                break;
            case SType.ServerTime:
                serverStartTimestamp += timeDisplacement;
                break;
        }
    }

    public void Start(DateTime fromDate)
    {
        StartDisplaced((fromDate - 
            GameUtils.GetDateTimeFromUnixMillisecondsTimestamp((ulong)PlayerData.Instance.currentServerUnixTimestamp)).TotalMilliseconds);
    }

    public void Start(float fromGameTime)
    {
        StartDisplaced((fromGameTime - TimeManager.time) * 1000f);
    }

    private void Start(ulong timeDisplacement)
    {
        // A started and paused watch resumes; otherwise, including after Reset, timing starts
        // fresh.
        if(stopped && started)
        {
            ComputeStoppedAmount();
            stopped = false;
        }
        else
        {
            stopped = false;
            started = true;
            switch(type)
            {
                case SType.EngineTime:
                    startTime = TimeManager.time + (float) timeDisplacement * 0.001f;
                    break;
                case SType.SystemTime:
                    startDate = DateTime.Now.AddMilliseconds(timeDisplacement);
                    break;
                case SType.ServerTime:
                    serverStartTimestamp = PlayerData.Instance.currentServerUnixTimestamp + timeDisplacement;
                    break;
            }
        }

        reset = false;
    }

    public void Stop()
    {
        // Stopping a watch that is unstarted or already paused does nothing.
        if(started && !stopped)
        {
            stopped = true;
            stopTime = TimeManager.time;
            stopDate = DateTime.Now;
            serverStopTimestamp = PlayerData.Instance.currentServerUnixTimestamp;
            cumulativeStoppedAmount += stoppedAmount;
        }
    }

    private void ComputeStoppedAmount()
    {
        switch(type)
        {
            case SType.EngineTime:
                stoppedAmount = (TimeManager.time - stopTime) * 1000f;
                break;
            case SType.SystemTime:
                stoppedAmount = (DateTime.Now - stopDate).TotalMilliseconds;
                break;
            case SType.ServerTime:
                stoppedAmount = PlayerData.Instance.currentServerUnixTimestamp - serverStopTimestamp;
                break;
        }
    }
}
