/*
 * Scrolls the localized credits upward for as long as the panel runs, starting from the top on
 * every show, and tells parent objects when it appears and before it is removed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The credits of the game, scrolled up from the bottom of the panel.
/// </summary>
public class UICredits : MonoBehaviour
{
    public Text tfCredits;

    public RectTransform content;

    public float scrollSpeed = 60f;

    public void OnShow()
    {
        if (tfCredits != null)
        {
            tfCredits.text = LocalizationManager.Instance.GetLocaleString("credits_text");
        }
        if (content != null)
        {
            // Only y is reset; x keeps its value.
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0f);
        }
        SendMessageUpwards("OnCreditsPanelAppeared", SendMessageOptions.DontRequireReceiver);
    }

    private void Update()
    {
        if (content != null)
        {
            // There is no stop: at 60 units per second the content has moved 600 after 10 s, in
            // unscaled time.
            content.anchoredPosition += new Vector2(0f, scrollSpeed * Time.unscaledDeltaTime);
        }
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        // Sent before removal, so parents get it while the panel still exists.
        SendMessageUpwards("OnStartRemoveCreditsPanel", SendMessageOptions.DontRequireReceiver);
        UIRoot.Instance.RemoveCreditsPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
