/*
 * Shows and hides a one-line notice by switching the content object on or off, or this component's
 * own GameObject when content is unset, and records the visible state in IsShown.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A one-line notice (such as the opponent's status) shown over the in-game page.
/// </summary>
public class SimpleNotificationArea : MonoBehaviour
{
    public Text label;

    public GameObject content;

    public bool IsShown { get; private set; }

    public void Show(string message)
    {
        IsShown = true;
        if (label != null)
        {
            label.text = message;
        }
        Target.SetActive(true);
    }

    public void Hide()
    {
        IsShown = false;
        Target.SetActive(false);
    }

    public void Reset()
    {
        if (label != null)
        {
            label.text = string.Empty;
        }
        Hide();
    }

    /// <summary>
    /// With content unset, Hide deactivates this GameObject itself.
    /// </summary>
    private GameObject Target
    {
        get { return content != null ? content : gameObject; }
    }
}
