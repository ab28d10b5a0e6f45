/*
 * Shows a short colored message for a fixed time and then hides it. The three ShowToast overloads
 * differ only in which colors they pass. An explicit text overrides the localization id. Before
 * the first show, the label and outline colors set in the inspector are stored as defaults, so a
 * custom color from one call never becomes the default for the next. A countdown in real time
 * hides the content when it runs out. Each new show restarts it from the full time.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message that appears over the UI and fades away after a while.
/// </summary>
public class UIToastItem : MonoBehaviour
{
    public Text label;

    public Outline outline;

    public GameObject content;

    public float showTime = 2.5f;

    private Color defaultColor = Color.white;

    private Color defaultOutline = Color.black;

    /// <summary>
    /// Makes sure the inspector colors are read only once, before any toast recolors the label.
    /// </summary>
    private bool defaultsTaken;

    private float timer;

    public string CurrentText { get; private set; }

    public bool IsShowing
    {
        // Stays true while the countdown is positive; it turns false on the frame the toast hides.
        get { return timer > 0f; }
    }

    public void ShowToast(string id, string text = null)
    {
        TakeDefaults();
        Show(id, text, defaultColor, defaultOutline);
    }

    public void ShowToast(string id, Color color, string text = null)
    {
        TakeDefaults();
        Show(id, text, color, defaultOutline);
    }

    public void ShowToast(string id, Color color, Color outlineColor, string text = null)
    {
        TakeDefaults();
        Show(id, text, color, outlineColor);
    }

    private void TakeDefaults()
    {
        if (defaultsTaken)
        {
            return;
        }
        defaultsTaken = true;
        if (label != null)
        {
            defaultColor = label.color;
        }
        if (outline != null)
        {
            defaultOutline = outline.effectColor;
        }
    }

    private void Show(string id, string text, Color color, Color outlineColor)
    {
        // An explicit text wins; with neither a text nor an id, the message is empty.
        CurrentText = text ?? (string.IsNullOrEmpty(id) ? string.Empty : LocalizationManager.Instance.GetLocaleString(id));
        if (label != null)
        {
            label.text = CurrentText;
            label.color = color;
        }
        if (outline != null)
        {
            outline.effectColor = outlineColor;
        }
        Target.SetActive(true);
        // Restarting the countdown means a toast shown while another is visible replaces it and
        // gets the full time again.
        timer = showTime;
    }

    private void Update()
    {
        if (timer <= 0f)
        {
            return;
        }
        // Unscaled time keeps the countdown running while the game's time scale is 0. For example,
        // with a show time of 2.5, the toast hides after 2.5 real seconds even when paused.
        timer -= Time.unscaledDeltaTime;
        if (timer <= 0f)
        {
            Target.SetActive(false);
        }
    }

    private GameObject Target
    {
        // With no content object assigned, the whole toast object is shown and hidden.
        get { return content != null ? content : gameObject; }
    }
}
