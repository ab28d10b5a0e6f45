/*
 * Copies a content's logo, background, value and top flag into the slot's widgets, and keeps the
 * content and its position for callers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cup slot on a prize slider, filled from a UISliderElementContent.
/// </summary>
public class UISliderElement : MonoBehaviour
{
    public Image logo;

    public Image background;

    public Text valueText;

    public GameObject topFeedback;

    public UISliderElementContent Content { get; private set; }

    public int Position { get; private set; }

    public void SetNewContent(UISliderElementContent content, int position = 0)
    {
        // The content's fields are read whenever the matching widget is assigned, so a null
        // content fails there.
        Content = content;
        Position = position;
        if (logo != null)
        {
            logo.sprite = content.logo;
        }
        if (background != null)
        {
            background.sprite = content.background;
        }
        if (valueText != null)
        {
            // A value of zero or less leaves the text empty instead of showing 0.
            valueText.text = content.value > 0 ? content.value.ToString() : string.Empty;
        }
        if (topFeedback != null)
        {
            topFeedback.SetActive(content.isTop);
        }
    }
}
