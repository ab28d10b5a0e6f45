/*
 * Slides a RectTransform between its starting anchoredPosition and that position plus outOffset.
 * Update advances t from 0 to 1 using unscaled time and eases it with an elastic curve. Going out
 * fires OnOutAnimationEndListeners and, when outThenIn is set, turns straight back in. A t below
 * zero means idle.
 */
using System;
using UnityEngine;

/// <summary>
/// Moves its RectTransform out of the screen by an offset and back with an elastic overshoot.
/// MovementOut chooses the direction; outThenIn returns right after leaving.
/// </summary>
public class UIElasticInAndOut : MonoBehaviour
{
    public Vector2 outOffset = new Vector2(0f, -600f);

    public float duration = 0.4f;

    public bool MovementOut;

    public bool outThenIn;

    public event Action OnOutAnimationEndListeners;

    private RectTransform rect;

    private Vector2 inPosition;

    private bool initialized;

    /// <summary>
    /// -1 means idle. StartAnimation sets it to 0, and the end of a run sets it back to -1.
    /// </summary>
    private float t = -1f;

    private bool goingOut;

    public bool IsAnimating
    {
        get { return t >= 0f; }
    }

    private void Init()
    {
        // The home position is captured only once, on the first Init, so later moves of the rect
        // are not picked up as the new home.
        if (initialized)
        {
            return;
        }
        rect = GetComponent<RectTransform>();
        if (rect != null)
        {
            inPosition = rect.anchoredPosition;
        }
        initialized = true;
    }

    public void StartAnimation()
    {
        Init();
        goingOut = MovementOut;
        t = 0f;
    }

    public void ResetPosition(bool outside)
    {
        Init();
        t = -1f;
        // Jumps straight to either end and stops any running animation.
        SetPosition(outside ? 1f : 0f);
    }

    private void SetPosition(float outAmount)
    {
        if (rect != null)
        {
            rect.anchoredPosition = inPosition + outOffset * outAmount;
        }
    }

    private static float Elastic(float x)
    {
        if (x <= 0f || x >= 1f)
        {
            return Mathf.Clamp01(x);
        }
        // Ease-out elastic: it is 0 at 0 and 1 at 1, and overshoots in between. At x = 0.5 it
        // gives 2^-5 · sin(4.25 · 2π/3) + 1, which is 0.03125 · 0.5 + 1, or about 1.016.
        return Mathf.Pow(2f, -10f * x) * Mathf.Sin((x * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
    }

    private void Update()
    {
        if (t < 0f)
        {
            return;
        }
        // With a duration of 0.4 at 60 frames per second, t gains about 0.042 per frame, so a run
        // takes about 24 frames. A duration of zero or less finishes in a single frame.
        t += duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
        float k = Elastic(Mathf.Clamp01(t));
        // Going in uses 1 - k, so the overshoot carries the rect slightly past its home position
        // before it settles.
        SetPosition(goingOut ? k : 1f - k);
        if (t < 1f)
        {
            return;
        }
        // The run is marked finished before the listeners fire. Only an outward run raises the
        // event.
        t = -1f;
        if (goingOut)
        {
            if (OnOutAnimationEndListeners != null)
            {
                OnOutAnimationEndListeners();
            }
            if (outThenIn)
            {
                // The return trip starts on the next frame and raises no event when it ends.
                goingOut = false;
                t = 0f;
            }
        }
    }
}
