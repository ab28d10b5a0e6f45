/*
 * Replays the object's legacy Animation clip at random intervals measured on TimeManager.time.
 * After each enable, the first wait is drawn from firstTimeFreqMin..firstTimeFreqMax. Each later
 * wait is drawn from timeFreqMin..timeFreqMax and counted from when the previous play ended. The
 * animating flag switches Update between waiting and watching for the clip's end.
 */
using System;
using UnityEngine;

public class UIPlayAnimWithFrequence : MonoBehaviour
{
    public bool debugEnabled;
    public float firstTimeFreqMin = 4;
    public float firstTimeFreqMax = 8;
    public float timeFreqMin = 5;
    public float timeFreqMax = 5;
    public float animSpeed = 1;

    float timeFreq = 0;

    /// <summary>
    /// -1 means no time has been sampled yet. Update fills it on its first frame if OnEnable could
    /// not.
    /// </summary>
    float lastTime = -1;

    Animation anim = null;

    bool animating = false;

    public void OnSetTimeFreqValues()
    {
        // Re-rolls the current wait: the first-time range while idle, the regular range while
        // playing.
        if (animating==false)
        {
            timeFreq = UnityEngine.Random.Range(firstTimeFreqMin, firstTimeFreqMax);
        }
        else
        {
            timeFreq = UnityEngine.Random.Range(timeFreqMin, timeFreqMax);
        }
    }

    void Awake()
    {
        anim = gameObject.GetComponent<Animation>();
    }

    void OnEnable()
    {
        if (TimeManager.Instance != null && TimeManager.Instance.MasterSource != null)
        {
            lastTime = TimeManager.time; 
        }

        animating = false;

        timeFreq = UnityEngine.Random.Range(firstTimeFreqMin, firstTimeFreqMax);

        // Any play left over from before disabling is stopped before the first wait starts.
        anim.Stop();
        GameUtils.Reset(anim);
    }

    void Update()
    {
        if (animating == false)
        {
            if (lastTime < 0)
            {
                lastTime = TimeManager.time;
            }

            // For example, with lastTime 10 and timeFreq 6, the clip plays once the time exceeds
            // 16.
            if (TimeManager.time - lastTime > timeFreq)
            {
                // The speed is set on the clip state before every play, so a changed animSpeed
                // takes effect on the next play.
                anim[anim.clip.name].speed = animSpeed;
                anim.Stop();
                anim.Play();

                animating = true;
            }
        }
        else
        {
            // Either check ends playback, so a clip that keeps playing past its end still counts
            // as done once normalizedTime reaches 1.
            if (anim.isPlaying == false || anim[anim.clip.name].normalizedTime >= 1)
            {
                animating = false;
                anim.Stop();
                // The next wait is measured from the end of playback, not from its start. The
                // default range of 5 to 5 always gives exactly 5.
                lastTime = TimeManager.time;
                timeFreq = UnityEngine.Random.Range(timeFreqMin, timeFreqMax);
            }
        }
    }
}
