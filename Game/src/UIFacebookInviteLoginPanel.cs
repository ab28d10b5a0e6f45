/*
 * Asks for a Facebook login and tracks whether the panel is shown and whether the last login
 * worked. The login button goes through LoginManager using its current situation. OnLoginResult
 * records the outcome and closes the panel only on success, while close and back close it
 * regardless.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to log in with Facebook to invite friends.
/// </summary>
public class UIFacebookInviteLoginPanel : MonoBehaviour
{
    public bool IsShown { get; private set; }

    public bool LoginSucceeded { get; private set; }

    public void OnShow()
    {
        IsShown = true;
        // Each show clears the result of any earlier attempt.
        LoginSucceeded = false;
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void OnHide()
    {
        IsShown = false;
    }

    public void Signal_OnLoginRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        LoginManager.Instance.LoginWithFacebook(LoginManager.Instance.CurrentSituation, OnLoginResult);
    }

    private void OnLoginResult(bool success)
    {
        LoginSucceeded = success;
        // A failed login leaves the panel open, so the player can try again or close it.
        if (success)
        {
            UIRoot.Instance.RemoveFacebookInviteLoginPanel();
        }
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveFacebookInviteLoginPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
