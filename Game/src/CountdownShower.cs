/*
 * SetRemainigTime starts the count and, when given a template, switches to template mode. Update
 * subtracts unscaled frame time, so a zero timeScale does not pause it, stops at zero, and calls
 * Refresh each running frame. Refresh fetches the Text once and writes FormatTime's result, inside
 * the template when one is set. Reset stops the count and drops the template.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts a remaining time down each frame and writes it into the Text beside it, optionally
/// inside a template whose targetToReplace marker stands for the time.
/// </summary>
public class CountdownShower : MonoBehaviour
{
    public bool useActiveText;

    public string activeTextId = string.Empty;

    public string targetToReplace = "$";

    private Text text;

    private float remaining;

    private bool running;

    public float Remaining
    {
        get { return remaining; }
    }

    public void SetRemainigTime(float seconds)
    {
        // Passes the current template only when template mode is on; null leaves the mode as it
        // is.
        SetRemainigTime(seconds, useActiveText ? activeTextId : null);
    }

    public void SetRemainigTime(float seconds, string template)
    {
        if (template != null)
        {
            activeTextId = template;
            useActiveText = true;
        }
        remaining = Mathf.Max(0f, seconds);
        running = true;
        Refresh();
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        remaining = 0f;
        running = false;
        useActiveText = false;
        activeTextId = string.Empty;
        Refresh();
    }

    private void Update()
    {
        if (!running)
        {
            return;
        }
        remaining = Mathf.Max(0f, remaining - Time.unscaledDeltaTime);
        if (remaining <= 0f)
        {
            running = false;
        }
        Refresh();
    }

    public static string FormatTime(float seconds)
    {
        // Seconds are rounded up: 59.2 shows "01:00", 3661 shows "01:01:01", 90000 shows "1d 01h".
        TimeSpan span = TimeSpan.FromSeconds(Mathf.Ceil(Mathf.Max(0f, seconds)));
        if (span.Days > 0)
        {
            return string.Format("{0}d {1:00}h", span.Days, span.Hours);
        }
        if (span.Hours > 0)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
        }
        return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
    }

    private void Refresh()
    {
        if (text == null)
        {
            text = GetComponent<Text>();
        }
        if (text == null)
        {
            return;
        }
        string time = FormatTime(remaining);
        // With template "Ends in $" and 125 seconds left the text reads "Ends in 02:05".
        if (useActiveText && !string.IsNullOrEmpty(activeTextId) && !string.IsNullOrEmpty(targetToReplace))
        {
            text.text = activeTextId.Replace(targetToReplace, time);
        }
        else
        {
            text.text = time;
        }
    }
}
