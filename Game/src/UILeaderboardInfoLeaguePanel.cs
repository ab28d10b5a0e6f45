/*
 * League info popup with two tabs, league list and rules, tracked by infoState. Each tab change
 * records the tab name as the minor state of LeaderboardInfoLeague and then re-runs FillContent,
 * which switches the content roots and the tab buttons. Closing restores the previous major state
 * right away and starts the exit animation. Update removes the panel once the animator reaches
 * PopupStart.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using StateManagement;

public class UILeaderboardInfoLeaguePanel : MonoBehaviour {
    public Text tfTitle;
    public ButtonStateSwapper btLeagueTab;
    public ButtonStateSwapper btRulesTab;
    public Text tfRulesDescr;
    public GameObject leagueContentGo;
    public GameObject rulesContentGo;
    public List<UILeaderboardInfoLeagueBox> leaderboardInfoLeagueBoxList;
    public Animator anim;

    private static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");

    private enum InfoState {
        LEAGUE,
        RULES
    };

    private bool exiting;
    private InfoState infoState;

    #region Show
    public void OnShow() {
        // The state is set twice on show: first with no minor state, and then with the tab name
        // after the content is filled.
        Manager<AppStateManager>.Get().ChangeState(State.LeaderboardInfoLeague, null);

        // Setup static texts
        tfTitle.text = LocalizationManager.Instance.GetLocaleString("ranking_league_info_title");
        string tabText = LocalizationManager.Instance.GetLocaleString("ranking_info_league_tab");
        // Each tab button has normal, over and selected children, each with its own label, so all
        // three receive the same text.
        btLeagueTab.transform.Find("normal/tfLabel").GetComponent<Text>().text = tabText;
        btLeagueTab.transform.Find("over/tfLabel").GetComponent<Text>().text = tabText;
        btLeagueTab.transform.Find("selected/tfLabel").GetComponent<Text>().text = tabText;
        tabText = LocalizationManager.Instance.GetLocaleString("ranking_info_rules_tab");
        btRulesTab.transform.Find("normal/tfLabel").GetComponent<Text>().text = tabText;
        btRulesTab.transform.Find("over/tfLabel").GetComponent<Text>().text = tabText;
        btRulesTab.transform.Find("selected/tfLabel").GetComponent<Text>().text = tabText;

        GameAudioManager.Instance.PlaySound("menu_panel", false);

        // First show league tab
        infoState = InfoState.LEAGUE;
        FillContent();

        Manager<AppStateManager>.Get().ChangeState(State.LeaderboardInfoLeague, infoState.ToString());

        anim.Play("PopupStart");
        anim.SetBool("entering", true);
        exiting = false;
    }
    #endregion

    #region UI Actions
    protected void OnBackButtonAction() {
        Signal_OnCloseRelease();
    }

    public void Signal_OnLeagueTabRelease() {
        GameAudioManager.Instance.PlaySound("click", false);

        infoState = InfoState.LEAGUE;
        Manager<AppStateManager>.Get().ChangeState(State.LeaderboardInfoLeague, infoState.ToString());
        FillContent();
    }

    public void Signal_OnRulesTabRelease() {
        GameAudioManager.Instance.PlaySound("click", false);
        
        infoState = InfoState.RULES;
        Manager<AppStateManager>.Get().ChangeState(State.LeaderboardInfoLeague, infoState.ToString());
        FillContent();
    }

    public void Signal_OnCloseRelease() {
        // exiting is checked before the click sound as well, so a second close during the exit
        // plays no sound.
        if (exiting) return;
        GameAudioManager.Instance.PlaySound("click", false);

        ClosePopupInternal();
    }
    #endregion

    #region Content
    private void FillContent() {
        if (infoState == InfoState.LEAGUE) {
            leagueContentGo.SetActive(true);
            rulesContentGo.SetActive(false);
            // Always fills exactly ten boxes, highest league first: box 0 shows league 9 and box 9
            // shows league 0. The list must therefore hold at least ten entries.
            for (int i = 0; i < 10; i++) {
                int leagueIdx = 9 - i;
                // Only the box whose league equals UILeaderboardPopup.UserLeagueIdx is flagged as
                // the player's league.
                leaderboardInfoLeagueBoxList[i].Setup(leagueIdx, leagueIdx == UILeaderboardPopup.UserLeagueIdx);
            }
        } else if (infoState == InfoState.RULES) {
            tfRulesDescr.text = LocalizationManager.Instance.GetLocaleString("ranking_league_info_descr");
            // Sets the description's y position to 0 each time the rules tab is filled, keeping
            // its x position.
            tfRulesDescr.GetComponent<RectTransform>().anchoredPosition = new Vector2(tfRulesDescr.GetComponent<RectTransform>().anchoredPosition.x, 0);
            leagueContentGo.SetActive(false);
            rulesContentGo.SetActive(true);
        }

        btLeagueTab.SetSelected(infoState == InfoState.LEAGUE);
        btRulesTab.SetSelected(infoState == InfoState.RULES);
    }
    #endregion

    #region Close logic
    private void ClosePopupInternal() {
        if (exiting) return;
        exiting = true;
        anim.SetBool("entering", false);

        // The previous major and minor state are restored before the animation ends; if there is
        // no previous state, nothing changes.
        AppState previousState = Manager<AppStateManager>.Get().GetPreviousMajorState(false);
        if (previousState != null) {
            Manager<AppStateManager>.Get().ChangeState(previousState.MajorState, previousState.MinorState);
        }
    }
    #endregion

    #region MonoBehavior Callbacks
    void Update() {
        if (exiting) {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId) {
                UIRoot.Instance.RemoveLeaderboardInfoLeaguePanel();
            }
        }
    }
    #endregion
}
