/*
 * Tracks whether the panel is shown. It either just closes, or closes and goes to the friends page
 * on its play section.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Explains playing with friends and leads to the friends page.
/// </summary>
public class UIPlayWithFriendsPanel : MonoBehaviour
{
    public bool IsShown { get; private set; }

    public void OnShow()
    {
        IsShown = true;
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void OnHide()
    {
        IsShown = false;
    }

    public void Signal_OnGoRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemovePlayWithFriendsPanel();
        // Forces the play section, since the page's OnShow opens requestedSection, which may still
        // hold the gift section from an earlier visit.
        UIPlayWithFriendsPage.requestedSection = UIPlayWithFriendsPage.Sections.playSection;
        GameManager.Instance.OnChangingToPage("PlayWithFriendsPage");
        UIManager.Instance.GoToPage("PlayWithFriendsPage");
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemovePlayWithFriendsPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
