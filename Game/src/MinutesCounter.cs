/*
 * SetTime arms the countdown, and Update lowers it by unscaled frame time, rewriting the Text on
 * the same GameObject every frame. Reaching zero stops the countdown, shows 00:00 and raises
 * Driiin once. Stop pauses without resetting, and only SetTime starts it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down minutes and seconds in the Text beside it and rings (Driiin) when time is up.
/// </summary>
public class MinutesCounter : MonoBehaviour
{
    public event EventHandler Driiin;

    private Text text;

    private float remaining;

    private bool running;

    public float Remaining
    {
        get { return remaining; }
    }

    public bool IsRunning
    {
        get { return running; }
    }

    public void SetTime(float seconds)
    {
        // Negative times become zero, so SetTime(0) rings on the next Update.
        remaining = Mathf.Max(0f, seconds);
        running = true;
        Refresh();
    }

    public void Stop()
    {
        running = false;
    }

    private void Update()
    {
        if (!running)
        {
            return;
        }
        remaining -= Time.unscaledDeltaTime;
        if (remaining <= 0f)
        {
            remaining = 0f;
            running = false;
            Refresh();
            if (Driiin != null)
            {
                Driiin(this, EventArgs.Empty);
            }
            return;
        }
        Refresh();
    }

    private void Refresh()
    {
        if (text == null)
        {
            text = GetComponent<Text>();
        }
        if (text != null)
        {
            // Seconds are rounded up: 59.2 left shows 01:00 and 0.4 shows 00:01. Minutes are not
            // capped, so 3725 seconds shows 62:05.
            int total = Mathf.CeilToInt(remaining);
            text.text = string.Format("{0:00}:{1:00}", total / 60, total % 60);
        }
    }
}
