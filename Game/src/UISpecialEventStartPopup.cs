/*
 * Shows the opening popup of a special event and closes it once. On show, it reads the event
 * description from the special events manager, fills the name and description texts, plays the
 * enter animation and a panel sound. The close signal removes this popup from the UI manager's
 * popup stack by its object name. A flag shared by the two methods lets only the first close press
 * act until the popup is shown again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start of a special event: its name and the description of how it is played; closing it
/// returns to the page underneath.
/// </summary>
public class UISpecialEventStartPopup : MonoBehaviour
{
    public LocalizedText eventName;

    public Text tfDescription;

    public Animator anim;

    /// <summary>
    /// Set on the first close press so repeated presses during the exit do nothing; it is cleared
    /// on every show.
    /// </summary>
    protected bool exiting;

    protected virtual void OnShow(UIPopup popup)
    {
        exiting = false;
        SpecialEventsManager manager = Manager<SpecialEventsManager>.Get();
        // The running event comes first; a merely visible event is used only when none is running.
        // With neither, the texts keep whatever they showed before.
        SpecialEventDescription description = null;
        if (manager.HasActiveEvent())
        {
            description = manager.GetActiveEvent().thisEvent;
        }
        else if (manager.HasVisibleEvent())
        {
            description = manager.GetVisibleEvent().thisEvent;
        }
        if (description != null)
        {
            if (eventName != null)
            {
                eventName.SetLocalizationId(description.nameId);
            }
            // The description field holds a localization id, so an empty id leaves the previous
            // text in place instead of looking it up.
            if (tfDescription != null && !string.IsNullOrEmpty(description.enterPopupDescription))
            {
                tfDescription.text = LocalizationManager.Instance.GetLocaleString(description.enterPopupDescription);
            }
        }
        if (anim != null)
        {
            anim.Play("PopupEnter", 0, 0f);
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnCloseRelease()
    {
        if (exiting)
        {
            return;
        }
        exiting = true;
        GameAudioManager.Instance.PlaySound("click");
        // The popup is found on the stack by this object's name, so the name must match the one it
        // was pushed under.
        UIManager.Instance.RemovePopupFromStack(name);
    }
}
