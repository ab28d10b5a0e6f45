using System;
using UnityEngine;

/// <summary>
/// A special event the player can see but has not entered (coming soon, or open to enter), with
/// the server's timers read against the time elapsed since the report.
/// </summary>
public class VisibleEventState
{
    public int thisEventId;

    public SpecialEventDescription thisEvent;

    public event EventHandler OnVisibleEventStateUpdated;

    private float reportTime;

    private float reportedSecsToStart;

    private float reportedSecsToEnd;

    public VisibleEventState(int eventId, SpecialEventDescription description)
    {
        thisEventId = eventId;
        thisEvent = description;
    }

    public float secsToStart
    {
        get { return Remaining(reportedSecsToStart); }
    }

    public float secsToEnd
    {
        get { return Remaining(reportedSecsToEnd); }
    }

    public void UpdateState(long secsToStart, long secsToEnd)
    {
        reportTime = Time.realtimeSinceStartup;
        reportedSecsToStart = secsToStart;
        reportedSecsToEnd = secsToEnd;
        EventHandler handler = OnVisibleEventStateUpdated;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    private float Remaining(float reported)
    {
        return Mathf.Max(0f, reported - (Time.realtimeSinceStartup - reportTime));
    }
}
