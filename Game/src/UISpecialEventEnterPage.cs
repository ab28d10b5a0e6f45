/*
 * Fills a full entry page from the active special event when its UIPage shows, and sends the entry
 * request from the enter button. UIHandlerInvoker finds Signal_OnShow by its name and its single
 * page parameter. The static ShouldShowProgressPage flag is set just before the request, and other
 * code reads it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-page invitation into the active special event (for events whose tag asks for a page
/// instead of a popup); entering sends the entry request.
/// </summary>
public class UISpecialEventEnterPage : MonoBehaviour
{
    public static bool ShouldShowProgressPage;

    public LocalizedText tfName;

    public Text tfDescription;

    private void Signal_OnShow(UIPage page)
    {
        SpecialEventsManager manager = Manager<SpecialEventsManager>.Get();
        // With no active event, the fields keep their old text and inputs are not re-enabled.
        if (!manager.HasActiveEvent())
        {
            return;
        }
        SpecialEventDescription description = manager.GetActiveEvent().thisEvent;
        tfName.SetLocalizationId(description.nameId);
        if (tfDescription != null)
        {
            // An empty description id gives an empty text, and no lookup is made.
            tfDescription.text = string.IsNullOrEmpty(description.enterPopupDescription) ? string.Empty : LocalizationManager.Instance.GetLocaleString(description.enterPopupDescription);
        }
        UIRoot.InputsEnabled = true;
    }

    public void Signal_OnEnterRelease()
    {
        // Presses are dropped while UIRoot reports input as not valid, so no request is sent.
        if (!UIRoot.IsInputValid)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        ShouldShowProgressPage = true;
        ServerConnection.Instance.SpecialEventEntryRequest();
    }

    public void Signal_OnBackRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIManager.Instance.GoToPage("MainPage");
    }
}
