/*
 * Keeps a target value and the value on screen, and moves the shown one toward the target in
 * Update. It first waits out an optional delay, then spends duration seconds on the change;
 * SetIntegerCounter skips the animation entirely.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an integer in the Text beside it and counts it up or down to a new value over time.
/// </summary>
public class AnimatedTextUpdater : MonoBehaviour
{
    public float duration = 0.5f;

    private Text text;

    private int shown;

    private int from;

    private int target;

    private float delay;

    /// <summary>
    /// Animation phase from 0 to 1. Any negative value means no animation is running and Update
    /// does nothing.
    /// </summary>
    private float t = -1f;

    public int Value
    {
        get { return target; }
    }

    public int ShownValue
    {
        get { return shown; }
    }

    public void Initialize()
    {
        text = GetComponent<Text>();
        t = -1f;
    }

    public void SetIntegerCounter(int value)
    {
        t = -1f;
        target = value;
        Show(value);
    }

    public void AnimateIntegerCounter(int value, float startDelay = 0f)
    {
        // Starts from the value on screen, so a new target given mid-animation continues smoothly
        // from there.
        from = shown;
        target = value;
        delay = startDelay;
        t = 0f;
        if (duration <= 0f && startDelay <= 0f)
        {
            t = -1f;
            Show(value);
        }
    }

    private void Update()
    {
        if (t < 0f)
        {
            return;
        }
        // Unscaled time keeps the counter moving while the game's time scale is 0.
        float dt = Time.unscaledDeltaTime;
        if (delay > 0f)
        {
            delay -= dt;
            return;
        }
        t += duration > 0f ? dt / duration : 1f;
        if (t >= 1f)
        {
            t = -1f;
            Show(target);
            return;
        }
        // Example: counting from 100 to 200 over 0.5 s shows 150 after 0.25 s.
        Show(Mathf.RoundToInt(Mathf.Lerp(from, target, t)));
    }

    private void Show(int value)
    {
        shown = value;
        if (text == null)
        {
            text = GetComponent<Text>();
        }
        if (text != null)
        {
            text.text = value.ToString();
        }
    }
}
