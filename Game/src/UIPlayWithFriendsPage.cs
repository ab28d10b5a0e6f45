/*
 * Switches between the play and gift sections and keeps the choice in a static field, so the next
 * showing of the page opens the same section. It also holds an input blocker that stops the home
 * button. ShowSection writes both the current and the requested section, and reports the section
 * to analytics when that service exists. On hide, the current section is saved as
 * prevSectionBeforeShop and the block is lifted.
 */
using UnityEngine;

/// <summary>
/// Play with friends: the play section (challenge a friend) and the gift section (the inbox of
/// gifts and requests). While a section rebuilds, an input blocker covers the page.
/// </summary>
public class UIPlayWithFriendsPage : MonoBehaviour
{
    public enum Sections
    {
        playSection,
        GiftSection
    }

    /// <summary>
    /// The section OnShow opens; ShowSection keeps it in step, and the friends panel sets it to
    /// play before coming here.
    /// </summary>
    public static Sections requestedSection = Sections.playSection;

    public static Sections prevSectionBeforeShop = Sections.playSection;

    public GameObject playSection;

    public GameObject giftSection;

    public GameObject inputBlocker;

    public Sections CurrentSection { get; private set; }

    public bool IsBlocked { get; private set; }

    private void Signal_OnShow(UIPage page)
    {
        ShowSection(requestedSection);
        UIRoot.InputsEnabled = true;
    }

    private void Signal_OnHide(UIPage page)
    {
        prevSectionBeforeShop = CurrentSection;
        DeactivateBlock();
    }

    public void ShowSection(Sections section)
    {
        CurrentSection = section;
        requestedSection = section;
        if (playSection != null)
        {
            // Exactly one of the two section objects is active.
            playSection.SetActive(section == Sections.playSection);
        }
        if (giftSection != null)
        {
            giftSection.SetActive(section == Sections.GiftSection);
        }
        if (SoccerAnalyticsEvents.Instance != null)
        {
            SoccerAnalyticsEvents.Instance.OnUIPlayWithFriendsSection(section);
        }
    }

    public void Signal_OnPlaySectionRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        ShowSection(Sections.playSection);
    }

    public void Signal_OnGiftSectionRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        ShowSection(Sections.GiftSection);
    }

    public void ActivateBlock()
    {
        IsBlocked = true;
        if (inputBlocker != null)
        {
            inputBlocker.SetActive(true);
        }
    }

    public void DeactivateBlock()
    {
        IsBlocked = false;
        if (inputBlocker != null)
        {
            inputBlocker.SetActive(false);
        }
    }

    public void Signal_OnHomeRelease()
    {
        // Home is ignored while the blocker is active.
        if (IsBlocked)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        GameManager.Instance.OnChangingToPage("MainPage");
        UIManager.Instance.GoToPage("MainPage");
    }
}
