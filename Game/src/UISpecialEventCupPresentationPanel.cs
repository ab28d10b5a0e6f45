/*
 * Stores the cup and event id, fills the logo, cup background and cup name, then plays the enter
 * animation and open sound. Hiding deactivates the object, silently when forced. The close button
 * asks UIRoot to remove the presentation rather than hiding it directly.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Presents a special event's cup (the one the player can win or just won) with the event's logo
/// and the cup's background.
/// </summary>
public class UISpecialEventCupPresentationPanel : MonoBehaviour
{
    public Image logo;

    public Image cupBackground;

    public Text tfCupName;

    public Animator anim;

    public SpecialEventCup CupType { get; private set; }

    public int EventId { get; private set; }

    public bool IsShown { get; private set; }

    public void OnShow(SpecialEventCup cupType, int eventID, SpecialEventDataSO specialEventDataSO)
    {
        CupType = cupType;
        EventId = eventID;
        IsShown = true;
        if (specialEventDataSO != null)
        {
            if (logo != null)
            {
                logo.sprite = specialEventDataSO.Logo;
            }
            // Backgrounds are indexed by the cup's value minus one. Example: a cup value of 2 uses
            // badgeBgs[1]. A value of 0 or one past the array leaves the background unchanged.
            int idx = (int)cupType - 1;
            if (cupBackground != null && idx >= 0 && idx < specialEventDataSO.badgeBgs.Length)
            {
                cupBackground.sprite = specialEventDataSO.badgeBgs[idx];
            }
        }
        if (tfCupName != null)
        {
            // The localization key is built from the lowercased enum name.
            tfCupName.text = LocalizationManager.Instance.GetLocaleString("special_event_cup_" + cupType.ToString().ToLower());
        }
        if (anim != null)
        {
            anim.Play("PopupEnter", 0, 0f);
        }
        GameAudioManager.Instance.PlaySound("menu_big_panel_open");
    }

    public void OnHide(bool force)
    {
        IsShown = false;
        if (!force)
        {
            GameAudioManager.Instance.PlaySound("menu_big_panel_close");
        }
        // IsShown is cleared before the object is deactivated.
        gameObject.SetActive(false);
    }

    public void Signal_OnCloseRelease()
    {
        UIRoot.Instance.RemoveCupPresentation();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
