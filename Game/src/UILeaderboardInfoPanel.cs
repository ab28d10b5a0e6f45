/*
 * Info popup for one leaderboard category. OnShow picks the title and description locale keys for
 * Country, World or Friends, records the category in the Leaderboard app state and starts the
 * enter animation. Closing calls Back on the state manager and then clears the animator's entering
 * flag. Update removes the panel once the PopupStart state is reached.
 */
using UnityEngine;
using UnityEngine.UI;
using StateManagement;


public class UILeaderboardInfoPanel : MonoBehaviour {
    public Text tfTitle;
    public Text tfDescr;
    public Animator anim;
    public UILeaderboardPopup.LeaderboardCategories leaderboardCategory;
    
    private static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");
        
    private bool exiting;

    #region Show
    public void OnShow(UILeaderboardPopup.LeaderboardCategories leaderboardCategory) {
        Manager<AppStateManager>.Get().ChangeState(State.Leaderboard, "InfoPanel_"+leaderboardCategory.ToString());

        // Country and World share the same description key; any other category leaves both texts
        // as they were.
        if (leaderboardCategory == UILeaderboardPopup.LeaderboardCategories.Country) {
            // Country Leaderboard
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("ranking_country_info_title");
            tfDescr.text = LocalizationManager.Instance.GetLocaleString("ranking_info_descr");
        } else if (leaderboardCategory == UILeaderboardPopup.LeaderboardCategories.World) {
            // World Leaderboard
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("ranking_world_info_title");
            tfDescr.text = LocalizationManager.Instance.GetLocaleString("ranking_info_descr");
        } else if (leaderboardCategory == UILeaderboardPopup.LeaderboardCategories.Friends) {
            // Friends Leaderboard
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("ranking_friends_info_title");
            tfDescr.text = LocalizationManager.Instance.GetLocaleString("ranking_friends_info_descr");
        }

        GameAudioManager.Instance.PlaySound("menu_panel", false);

        anim.Play("PopupStart");
        anim.SetBool("entering", true);
        exiting = false;
    }
    #endregion

    #region UI Actions
    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
    
    public void Signal_OnCloseRelease() {
        if (exiting) return;
        GameAudioManager.Instance.PlaySound("click", false);

        ClosePopupInternal();
    }
    #endregion

    #region Close logic
    private void ClosePopupInternal() {
        // The guard makes Back run only once per close; here it is called before exiting is set,
        // unlike the league info panel, which restores the previous state after starting the exit.
        if (exiting) return;
        Manager<AppStateManager>.Get().Back(false, false, false);
        exiting = true;
        anim.SetBool("entering", false);
    }
    #endregion

    #region MonoBehavior Callbacks
    void Update() {
        if (exiting) {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId) {
                UIRoot.Instance.RemoveLeaderboardInfoPanel();
            }
        }
    }
    #endregion
}
