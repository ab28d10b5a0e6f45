using System.Collections;
using DALTETEC.Math;
using UnityEngine;

/// <summary>
/// Class used to do a pulse effect on a transform. Can be used to scale or rotate an UI element.
/// </summary>
public class UIPulseEffect : MonoBehaviour
{
    /// <summary>
    /// Number of grow-and-shrink beats per cycle; zero or less skips straight to the timeToWait
    /// pause, so the element never pulses.
    /// </summary>
    [SerializeField]
    private int beatCount;
    [SerializeField]
    private bool autoStart;
    [SerializeField]
    private Vector3 scaleOffset = Vector3.zero;

    [SerializeField]
    private PulseEffectEasingTypes easingType;

    /// <summary>
    /// Time in seconds for the effect to grow the element to the maximum size.
    /// </summary>
    [Header("Time settings")]
    [SerializeField]
    private float timeToMaxSize;

    /// <summary>
    /// Time in seconds for the effect to return the element to its initial size.
    /// </summary>
    [SerializeField]
    private float timeToReturnToInitialSize;

    /// <summary>
    /// Time in seconds to wait between beat's animation.
    /// </summary>
    [SerializeField]
    private float timeToWaitBetweenBeats;
    /// <summary>
    /// Time to wait in seconds for the loop to restart
    /// </summary>
    [SerializeField]
    private float timeToWait;

    /// <summary>
    /// Initial local scale of the element applying the effect.
    /// </summary>
    private Vector3 initialScale;

    /// <summary>
    /// Reference to the RectTransform component of the element applying the effect.
    /// </summary>
    private RectTransform thisRectTransform;

    /// <summary>
    /// Flag used to control if the animation of this element has started
    /// </summary>
    private bool animating;

    /// <summary>
    /// Held so StopAnimation can end the loop, which otherwise never finishes on its own.
    /// </summary>
    private Coroutine pulseCoroutine;

    private bool useRectTransform = true;

    private void Awake()
    {
        // Gets the RectTransform component of the GameObject to which the script is attached
        thisRectTransform = GetComponent<RectTransform>();

        // Without a RectTransform the effect falls back to the plain Transform, so it also works
        // on non-UI objects.
        if (thisRectTransform == null)
        {
            useRectTransform = false;
        }

        if (useRectTransform)
        {
            // Saves the initial scale in a vector variable
            initialScale = thisRectTransform.localScale;
        }
        else
        {
            // Saves the initial scale in a vector variable
            initialScale = transform.localScale;
        }

        // A zero offset would animate nothing, so the coroutine is not started at all.
        if (autoStart && !animating && scaleOffset != Vector3.zero)
        {
            animating = true;

            pulseCoroutine = StartCoroutine(PulseAnimation());
        }
    }

    /// <summary>
    /// Takes effect on the next StartAnimation; a running loop keeps the finalScale it computed at
    /// its start. timeToWaitBetweenBeats is not set here and keeps its inspector value.
    /// </summary>
    public void SetValues(Vector3 scaleOffset, int beatCount, float timeToMaxSize, float timeToReturnToInitialSize, float timeToWait, PulseEffectEasingTypes easingType = PulseEffectEasingTypes.Linear)
    {
        this.scaleOffset = scaleOffset;
        this.beatCount = beatCount;
        this.timeToMaxSize = timeToMaxSize;
        this.timeToReturnToInitialSize = timeToReturnToInitialSize;
        this.timeToWait = timeToWait;
        this.easingType = easingType;
    }

    /// <summary>
    /// Restores the scale first so a pulse stopped mid-beat does not leave the element enlarged.
    /// </summary>
    public void StopAnimation()
    {
        if (useRectTransform)
        {
            thisRectTransform.localScale = initialScale;
        }
        else
        {
            transform.localScale = initialScale;
        }

        if (pulseCoroutine != null)
        {
            StopCoroutine(pulseCoroutine);
            pulseCoroutine = null;
        }

        animating = false;
    }

    public void StartAnimation()
    {
        if (!animating && scaleOffset != Vector3.zero)
        {
            animating = true;

            pulseCoroutine = StartCoroutine(PulseAnimation());
        }
    }

    /// <summary>
    /// Loops forever: beatCount beats, then a timeToWait pause. Example: initial (1,1,1) with
    /// offset (0.2,0.2,0) grows to (1.2,1.2,1) and back.
    /// </summary>
    private IEnumerator PulseAnimation()
    {
        // Calculates the final scale by using the scaleOffset parameter relative to the initalScale
        Vector3 finalScale = initialScale + scaleOffset;

        while (true)
        {
            for (int i = 0; i < beatCount; ++i)
            {
                // Do Scale until target scale
                float time = 0;
                while (time <= timeToMaxSize)
                {
                    if (useRectTransform)
                    {
                        thisRectTransform.localScale = EvaluateNewScale(time, initialScale, scaleOffset, timeToMaxSize);
                    }
                    else
                    {
                        this.transform.localScale = EvaluateNewScale(time, initialScale, scaleOffset, timeToMaxSize);
                    }
                    
                    // Frame-driven, so the last sampled time can fall short of the duration; the
                    // scale is snapped to the end value after each loop.
                    time += Time.deltaTime;
                    yield return null;
                }

                // Restore actual scale
                if (useRectTransform)
                {
                    thisRectTransform.localScale = finalScale;
                }
                else
                {
                    this.transform.localScale = finalScale;
                }
                time = 0;
                // Shrinks from finalScale by -scaleOffset, ending back at initialScale.
                while (time <= timeToReturnToInitialSize)
                {
                    if (useRectTransform)
                    {
                        thisRectTransform.localScale = EvaluateNewScale(time, finalScale, -scaleOffset, timeToReturnToInitialSize);
                    }
                    else
                    {
                        this.transform.localScale = EvaluateNewScale(time, finalScale, -scaleOffset, timeToReturnToInitialSize);
                    }

                    time += Time.deltaTime;
                    yield return null;
                }

                if (useRectTransform)
                {
                    thisRectTransform.localScale = initialScale;
                }
                else
                {
                    this.transform.localScale = initialScale;
                }

                yield return new WaitForSeconds(timeToWaitBetweenBeats);
            }

            yield return new WaitForSeconds(timeToWait);
        }
    }

    /// <summary>
    /// The easing calls take (elapsed time, start value, total change, duration). At time 0 the
    /// result is start; at time d it is start + offset. d of zero makes the linear branch divide by
    /// zero.
    /// </summary>
    private Vector3 EvaluateNewScale(float time, Vector3 start, Vector3 offset, float d)
    {
        Vector3 ret;
        switch (easingType)
        {
            case PulseEffectEasingTypes.Quad:
                ret = new Vector3(
                        DALTETECEasing.EaseInQuad(time, start.x, offset.x, d),
                        DALTETECEasing.EaseInQuad(time, start.y, offset.y, d),
                        DALTETECEasing.EaseInQuad(time, start.z, offset.z, d)
                    );
                break;

            case PulseEffectEasingTypes.Cubic:
                ret = new Vector3(
                        DALTETECEasing.EaseInCubic(time, start.x, offset.x, d),
                        DALTETECEasing.EaseInCubic(time, start.y, offset.y, d),
                        DALTETECEasing.EaseInCubic(time, start.z, offset.z, d)
                    );
                break;

            case PulseEffectEasingTypes.Quartic:
                ret = new Vector3(
                        DALTETECEasing.EaseInQuart(time, start.x, offset.x, d),
                        DALTETECEasing.EaseInQuart(time, start.y, offset.y, d),
                        DALTETECEasing.EaseInQuart(time, start.z, offset.z, d)
                    );
                break;

            case PulseEffectEasingTypes.Quintic:
                ret = new Vector3(
                        DALTETECEasing.EaseInQuint(time, start.x, offset.x, d),
                        DALTETECEasing.EaseInQuint(time, start.y, offset.y, d),
                        DALTETECEasing.EaseInQuint(time, start.z, offset.z, d)
                    );
                break;

            // Linear, also used for any easing type without a case. Example: time 0.1 of d 0.2
            // with offset 0.2 gives start + 0.1.
            default:
                ret = new Vector3(
                        start.x + (time / d) * offset.x,
                        start.y + (time / d) * offset.y,
                        start.z + (time / d) * offset.z
                    );
                break;
        }

        return ret;
    }
}
