/*
 * Shows a quit confirmation over a paused match, closes it through an exit animation, and aborts
 * the match only when the quit button was pressed. OnEnter pauses through an overriding app state
 * and fills localized texts; every button funnels into ClosePopupInternal, which clears the
 * animator's entering flag; Update then waits for the animator to reach the PopupStart state
 * before removing the popup, restoring the state and, if quit was set, aborting.
 */
using StateManagement;
using UnityEngine;
using UnityEngine.UI;

public class UIQuitConfirmPopup : MonoBehaviour
{
    public Text tfDescr;
    public Text tfQuit;
    public Text tfKeepPlaying;
    public Text tfTitle;

    public Animator anim;
    /// <summary>
    /// Compared against the layer 0 full path hash in Update; once entering is cleared, reaching
    /// this state marks the closing animation as done.
    /// </summary>
    public static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");

    private bool exiting;
    private bool quit;

    /// <summary>
    /// The back button behaves like Keep Playing, so it closes without aborting the match.
    /// </summary>
    protected void OnBackButtonAction()
    {
        Signal_BtKeepPlayingRelease();
    }

    private void OnEnter(UIPopup popup)
    {
        Manager<AppStateManager>.Get().SetOverridingState(State.Ingame_Pause, "QuitConfirmation");

        // Tutorial, friendly match and mini game use the practice wording for the description and
        // the quit label.
        bool practice = GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Tutorial ||
            GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.FriendlyMatch ||
            GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.MiniGame;

        tfDescr.text = practice ? LocalizationManager.Instance.GetLocaleString("quitconfirm_descr_practice") : LocalizationManager.Instance.GetLocaleString("quitconfirm_descr");
        tfQuit.text = practice ? LocalizationManager.Instance.GetLocaleString("quitconfirm_quit") : LocalizationManager.Instance.GetLocaleString("quitconfirm_quit_match");
        tfKeepPlaying.text = LocalizationManager.Instance.GetLocaleString("quitconfirm_keep_playing");
        tfTitle.text = LocalizationManager.Instance.GetLocaleString("quitconfirm_quit");

        GameAudioManager.Instance.PlaySound("menu_panel", false);

        anim.Play("PopupEnter", 0, 0.1f);
        anim.SetBool("entering", true);
        exiting = false;
        quit = false;
    }

    public void Signal_BtQuitRelease()
    {
        quit = true;
        GameAudioManager.Instance.PlaySound("click", false);
        ClosePopupInternal();
    }
    
    public void Signal_BtKeepPlayingRelease()
    {
        GameAudioManager.Instance.PlaySound("click", false);
        ClosePopupInternal();
    }

    public void Signal_BtUnPauseRelease()
    {
        GameAudioManager.Instance.PlaySound("click", false);
        ClosePopupInternal();
    }

    private void ClosePopupInternal()
    {
        // Ignores repeated presses once closing has begun, so the panel sound plays only once.
        if (exiting)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("menu_panel", false);

        exiting = true;
        anim.SetBool("entering", false);
    }

    private void Update()
    {
        if (exiting)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
            {
                UIRoot.Instance.RemoveContinuePlayPanel();
                UIManager.Instance.PopPopup();
                Manager<AppStateManager>.Get().RemoveOverridingState();
                if (quit)
                {
                    GameManager.Instance.OnAbortMatch("quit");
                }
            }
        }
    }
}
