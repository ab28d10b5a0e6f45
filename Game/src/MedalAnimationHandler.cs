/*
 * Initialize and PlayMedalsAnimation light the medals already owned and arm a timer. Update counts
 * the timer down in unscaled time and lights one more medal every medalInterval, until the larger
 * of the two star counts is reached. A negative timer means idle, which IsPlaying reads and Stop
 * sets. Lit and unlit medals differ only in alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bronze, silver and gold medals of a career result: the medals won before stay lit, the
/// ones won in this match light up one after the other.
/// </summary>
public class MedalAnimationHandler : MonoBehaviour
{
    public Image BronzeMedal;

    public Image SilverMedal;

    public Image GoldMedal;

    public Image MedalBackground;

    public List<Text> medalScores = new List<Text>();

    public bool autoPlay;

    public float medalInterval = 0.4f;

    private int previousStars;

    private int wonStars;

    /// <summary>
    /// Seconds until the next medal lights; negative means not playing.
    /// </summary>
    private float timer = -1f;

    /// <summary>
    /// How many medals are lit, counting up from bronze.
    /// </summary>
    private int lit;

    public int LitMedals
    {
        get { return lit; }
    }

    public bool IsPlaying
    {
        get { return timer >= 0f; }
    }

    public void Initialize(int stars, int starsWon, List<CareerManager.CareerStarsData> starsData)
    {
        // Star counts are clamped to the three medals.
        previousStars = Mathf.Clamp(stars, 0, 3);
        wonStars = Mathf.Clamp(starsWon, 0, 3);
        // Fills score labels pairwise; labels or data entries without a partner are left alone.
        for (int i = 0; i < medalScores.Count && starsData != null && i < starsData.Count; i++)
        {
            if (medalScores[i] != null)
            {
                medalScores[i].text = starsData[i].value.ToString();
            }
        }
        SetLit(previousStars);
        if (autoPlay)
        {
            // With autoPlay, the first extra medal lights on the next Update.
            Play(0f);
        }
    }

    public void PlayMedalsAnimation(int stars, int starsWon, float delay)
    {
        previousStars = Mathf.Clamp(stars, 0, 3);
        wonStars = Mathf.Clamp(starsWon, 0, 3);
        SetLit(previousStars);
        Play(delay);
    }

    public void PlayBackgroundAnimation()
    {
        if (MedalBackground != null)
        {
            MedalBackground.gameObject.SetActive(true);
            Animator animator = MedalBackground.GetComponent<Animator>();
            if (animator != null)
            {
                animator.Play("Idle", 0, 0f);
            }
        }
    }

    public void Stop()
    {
        timer = -1f;
    }

    private void Play(float delay)
    {
        timer = delay;
    }

    private void Update()
    {
        if (timer < 0f)
        {
            return;
        }
        timer -= Time.unscaledDeltaTime;
        if (timer > 0f)
        {
            return;
        }
        // The target is the larger count, not the sum. Example: previous 1 and won 2 start with
        // bronze lit. Silver lights once the delay runs out, and the timer stops medalInterval
        // later.
        if (lit < Mathf.Max(previousStars, wonStars))
        {
            SetLit(lit + 1);
            timer = medalInterval;
        }
        else
        {
            timer = -1f;
        }
    }

    private void SetLit(int count)
    {
        lit = count;
        Image[] medals = { BronzeMedal, SilverMedal, GoldMedal };
        for (int i = 0; i < medals.Length; i++)
        {
            if (medals[i] != null)
            {
                Color c = medals[i].color;
                // Medals below the count are fully opaque and the rest are at 0.3 alpha; RGB is
                // kept.
                c.a = i < count ? 1f : 0.3f;
                medals[i].color = c;
            }
        }
    }
}
