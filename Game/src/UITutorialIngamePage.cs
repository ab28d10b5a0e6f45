/*
 * Drives the tutorial overlay in a match. It shows a localized tooltip, forwards the continue
 * button to the tutorial manager's next step, and moves a hand between two points. Animate stores
 * the end points and resets progress. Each frame, Update advances the progress by the frame time
 * divided by the swipe time and moves the hand by linear interpolation. A looping swipe wraps back
 * to the start; a single swipe stops with the hand left visible on the end point. EndAnim stops
 * the swipe and hides the hand.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's overlay in a match: a tooltip text, a continue button, and a hand that swipes
/// from the ball to the target to show the shot.
/// </summary>
public class UITutorialIngamePage : MonoBehaviour
{
    public Button button;

    public GameObject toolTip;

    public Text toolTipText;

    public RectTransform hand;

    public float swipeTime = 1f;

    public bool animating;

    private Vector2 from;

    private Vector2 to;

    private bool loop;

    /// <summary>
    /// Swipe progress from 0 at the start point to 1 at the end point.
    /// </summary>
    private float t;

    public string CurrentToolTip { get; private set; }

    public void ShowToolTip(string localizationId)
    {
        // The localization id is kept, not the translated text; hiding the tooltip sets it to
        // null.
        CurrentToolTip = localizationId;
        if (toolTip != null)
        {
            toolTip.SetActive(true);
        }
        if (toolTipText != null)
        {
            toolTipText.text = LocalizationManager.Instance.GetLocaleString(localizationId);
        }
    }

    public void HideToolTip()
    {
        CurrentToolTip = null;
        if (toolTip != null)
        {
            toolTip.SetActive(false);
        }
    }

    public void ShowHand()
    {
        if (hand != null)
        {
            hand.gameObject.SetActive(true);
        }
    }

    public void HideHand()
    {
        if (hand != null)
        {
            hand.gameObject.SetActive(false);
        }
    }

    public void Animate(Vector2 screenFrom, Vector2 screenTo, bool looping)
    {
        from = screenFrom;
        to = screenTo;
        loop = looping;
        t = 0f;
        animating = true;
        ShowHand();
        // Places the hand on the start point at once, so it does not show its old position for a
        // frame.
        MoveHand(0f);
    }

    public void EndAnim()
    {
        animating = false;
        HideHand();
    }

    public void Signal_OnButtonRelease()
    {
        if (Manager<TutorialManager>.Get() != null)
        {
            Manager<TutorialManager>.Get().Step();
        }
    }

    private void Update()
    {
        if (!animating)
        {
            return;
        }
        // Uses scaled time, so the swipe pauses with the game. A swipe time of 0 or less jumps a
        // full swipe in one frame.
        t += swipeTime > 0f ? Time.deltaTime / swipeTime : 1f;
        if (t >= 1f)
        {
            if (loop)
            {
                // Keeps only the overshoot. For example, 1.2 becomes 0.2, so the loop stays
                // smooth.
                t -= Mathf.Floor(t);
            }
            else
            {
                t = 1f;
                // A single swipe ends on the target, and the hand stays shown until EndAnim hides
                // it.
                animating = false;
            }
        }
        MoveHand(t);
    }

    private void MoveHand(float k)
    {
        if (hand != null)
        {
            // Sets the world position, so the points passed in must be in the same space as the
            // hand's position.
            hand.position = Vector2.Lerp(from, to, k);
        }
    }
}
