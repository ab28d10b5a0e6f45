/*
 * On enter, fills the name, description and lives from the active event and plays the enter
 * animation. Entering sets the static ShouldShowProgressPage flag, sends the entry request and
 * closes; the popup never opens the progress page itself. Closing removes the popup by this
 * object's name and re-enables input. The exiting flag makes the buttons ignored after the first
 * close until OnEnter resets it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Invitation into the active special event: its name, lives and description; entering sends
/// the entry request, and the progress page opens when the server's answer comes.
/// </summary>
public class UISpecialEventEnterPopup : MonoBehaviour
{
    public static bool ShouldShowProgressPage;

    public LocalizedText tfName;

    public Text tfDescription;

    public Text tfLives;

    public Animator anim;

    private bool exiting;

    private void OnEnter(UIPopup popup)
    {
        exiting = false;
        SpecialEventsManager manager = Manager<SpecialEventsManager>.Get();
        if (manager.HasActiveEvent())
        {
            SpecialEventDescription description = manager.GetActiveEvent().thisEvent;
            tfName.SetLocalizationId(description.nameId);
            if (tfDescription != null)
            {
                // An empty description key gives empty text instead of a lookup.
                tfDescription.text = string.IsNullOrEmpty(description.enterPopupDescription) ? string.Empty : LocalizationManager.Instance.GetLocaleString(description.enterPopupDescription);
            }
            if (tfLives != null)
            {
                tfLives.text = description.numberOfLifes.ToString();
            }
        }
        if (anim != null)
        {
            anim.Play("PopupEnter", 0, 0f);
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnEnterRelease()
    {
        // Entering also requires input to be valid.
        if (exiting || !UIRoot.IsInputValid)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        // The static flag is set before the request is sent.
        ShouldShowProgressPage = true;
        ServerConnection.Instance.SpecialEventEntryRequest();
        Close();
    }

    public void Signal_OnCloseRelease()
    {
        if (exiting)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        Close();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    public void ForceClosing()
    {
        // Skips the exiting check and the click sound, so it closes even after a close has already
        // started.
        Close();
    }

    private void Close()
    {
        exiting = true;
        UIRoot.InputsEnabled = true;
        UIManager.Instance.RemovePopupFromStack(name);
    }
}
