/*
 * A single full-screen Image whose alpha moves each frame, using unscaled time, from its current
 * value to a target once a delay has passed. A negative elapsed means idle. FadeInAndOut chains
 * two fades: to black, then the callback, then back to clear over fadeOutDuration. With
 * blockInputs, UIRoot.InputsEnabled stays off until a fade that ends at 0 finishes. Starting any
 * fade replaces the one in progress and drops its callback uncalled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen black overlay that fades in and out over the UI time source.
/// </summary>
public class UIFader : MonoBehaviour
{
    public static UIFader Instance { get; private set; }

    public Image fadeGo;

    private float from;

    private float to;

    private float duration;

    private float delay;

    /// <summary>
    /// -1 means no fade is running. Otherwise it holds the seconds since the fade started, delay
    /// included.
    /// </summary>
    private float elapsed = -1f;

    /// <summary>
    /// 0 or more means a fade back to clear follows once the current fade finishes.
    /// </summary>
    private float holdOut = -1f;

    private float fadeOutDuration;

    private Action<bool> onBlack;

    private bool blockingInputs;

    public float Alpha { get; private set; }

    private void Awake()
    {
        Instance = this;
        SetAlpha(0f);
    }

    private void Start()
    {
        // Reapplies the alpha only when no fade has started since Awake.
        if (elapsed < 0f)
        {
            SetAlpha(Alpha);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static bool IsActive()
    {
        // The overlay is active whenever its alpha is above 0, because SetAlpha ties the object's
        // active state to that.
        return Instance != null && Instance.fadeGo != null && Instance.fadeGo.gameObject.activeInHierarchy;
    }

    public static void FadeToBlack(float fadeDuration = 0.25f, float fadeDelay = 0f)
    {
        if (Instance != null)
        {
            Instance.StartFade(1f, fadeDuration, fadeDelay, null);
        }
    }

    public static void FadeToTransparent(float fadeDuration = 0.25f, float fadeDelay = 0f)
    {
        if (Instance != null)
        {
            Instance.StartFade(0f, fadeDuration, fadeDelay, null);
        }
    }

    /// <summary>
    /// Fades to black, calls back once the screen is black, then fades back; with blockInputs the
    /// UI takes no input until the screen is clear again.
    /// </summary>
    public static void FadeInAndOut(float fadeDelay, float fadeInDuration, float fadeOutDuration, Action<bool> onBlack, bool blockInputs = true)
    {
        if (Instance != null)
        {
            Instance.blockingInputs = blockInputs;
            if (blockInputs)
            {
                // Inputs are blocked at once, before the delay has passed.
                UIRoot.InputsEnabled = false;
            }
            Instance.fadeOutDuration = fadeOutDuration;
            Instance.StartFade(1f, fadeInDuration, fadeDelay, onBlack, true);
        }
    }

    public void Reset()
    {
        elapsed = -1f;
        holdOut = -1f;
        onBlack = null;
        SetAlpha(0f);
    }

    private void StartFade(float target, float fadeDuration, float fadeDelay, Action<bool> callback, bool thenOut = false)
    {
        // The fade starts from the current alpha. Interrupting a fade-out at 0.4 with FadeToBlack
        // runs from 0.4 to 1.
        from = Alpha;
        to = target;
        duration = fadeDuration;
        delay = fadeDelay;
        elapsed = 0f;
        holdOut = thenOut ? 0f : -1f;
        onBlack = callback;
        if (fadeGo != null)
        {
            fadeGo.gameObject.SetActive(true);
        }
        // With no duration and no delay, the fade finishes inside this call, so the callback runs
        // before the caller continues.
        if (duration <= 0f && delay <= 0f)
        {
            Step(0f);
        }
    }

    private void Update()
    {
        if (elapsed >= 0f)
        {
            Step(Time.unscaledDeltaTime);
        }
    }

    private void Step(float dt)
    {
        elapsed += dt;
        // With a delay of 0.1, a duration of 0.25 and 0.2 seconds elapsed, t = (0.2 - 0.1) / 0.25
        // = 0.4. A zero duration jumps from 0 to 1 once the delay has passed.
        float t = duration <= 0f ? (elapsed >= delay ? 1f : 0f) : Mathf.Clamp01((elapsed - delay) / duration);
        SetAlpha(Mathf.Lerp(from, to, t));
        if (t < 1f)
        {
            return;
        }
        elapsed = -1f;
        // Only a fade that ends at clear gives inputs back, which in FadeInAndOut is the second
        // half.
        if (to <= 0f && blockingInputs)
        {
            blockingInputs = false;
            UIRoot.InputsEnabled = true;
        }
        // The callback is cleared before it is called, so it runs once. It receives true when the
        // target was fully black.
        Action<bool> callback = onBlack;
        onBlack = null;
        if (callback != null)
        {
            callback(to >= 1f);
        }
        if (holdOut >= 0f)
        {
            holdOut = -1f;
            // The return to clear starts right after the callback, with no delay and no callback
            // of its own.
            StartFade(0f, fadeOutDuration, 0f, null);
        }
    }

    private void SetAlpha(float alpha)
    {
        Alpha = alpha;
        if (fadeGo != null)
        {
            Color color = fadeGo.color;
            color.a = alpha;
            fadeGo.color = color;
            fadeGo.gameObject.SetActive(alpha > 0f);
        }
    }
}
