/*
 * Drives the championship info popup. On show it records the app state, selects the first tab,
 * fills the prize scroller with the active event's leaderboard prizes, shows the info tab and
 * plays the entry animation. Tab buttons call Signal_OnTabRelease, which changes which tab object
 * and button are selected and reports that tab as the minor app state. Closing only sets the
 * exiting flag and clears the animator's "entering" bool. Update then waits for animator layer 0
 * to reach the state hashed in pageExitId, and only then clears the scroller and info tab,
 * restores the previous major state and pops the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWCInfoPopup : MonoBehaviour
{
    [SerializeField]
    private Animator anim;
    /// <summary>
    /// Full-path hash of the PopupStart state on the base layer. Update compares layer 0's current
    /// state against it to learn that closing has finished. The same state is played on show, so it
    /// acts as an exit signal only while exiting is true.
    /// </summary>
    static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");
    [SerializeField] private List<GameObject> tabsList;
    /// <summary>
    /// Indexed in step with tabsList: SetTabsForIndex reads buttons[i] for every i below
    /// tabsList.Count, so this list must be at least that long.
    /// </summary>
    [SerializeField] private List<ButtonStateSwapper> buttons;
    [SerializeField] private PoolingScroller scroller;

    [SerializeField]
    private UIWcInfoTab infoTab;
    [SerializeField]
    private Image ticketImg;
    /// <summary>
    /// Set by ClosePopupInternal and reset in OnShow. It ignores a second close request and gates
    /// the teardown in Update.
    /// </summary>
    private bool exiting = false;
    [SerializeField]
    [Header("Selected Colors")]
    private ColorBlock selectedColors;
    [SerializeField]
    [Header("Unselected Colors")]
    private ColorBlock unselectedColors;
    /// <summary>
    /// Index of the tab now shown. A tab press with this same index is ignored.
    /// </summary>
    private int prevActiveTab = 0;

    private void OnShow(UIPopup popup)
    {
        Manager<StateManagement.AppStateManager>.Get().ChangeState(StateManagement.State.SpecialEventChampionshipInfoPopup, "InfoTab");
        // Resetting to tab 0 before any data is filled makes every opening start on the info tab,
        // whatever tab was open last time.
        prevActiveTab = 0;
        SetTabsForIndex(prevActiveTab);

        SetupPrizeScroller();

        SetupInfo();

        ticketImg.sprite = Manager<UIData>.Get().GetSpecialEventTicketIcon();

        anim.Play("PopupStart");
        anim.SetBool("entering", true);

        GameAudioManager.Instance.PlaySound("menu_panel");
        exiting = false;
    }

    private void SetupPrizeScroller()
    {
        List<object> data = new List<object>();
        // With no active event Populate is not called and the scroller keeps its contents; Update
        // clears it on close.
        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            int eventId = Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEventId;
            var prizeEntries = ConfigurationManager.Instance.GetSeasonalLeadeboardPrize(eventId);
            for (int i = 0; i < prizeEntries.Count; i++)
            {
                data.Add(prizeEntries[i]);
            }

            scroller.Populate(data, data.Count);
        }
    }

    private void SetupInfo()
    {
        infoTab.Show();
    }

    protected void OnBackButtonAction()
    {
        if (exiting) return;

        ClosePopupInternal();
    }

    private void ClosePopupInternal()
    {
        if (exiting) return;

        exiting = true;
        anim.SetBool("entering", false);
    }

    private void SetTabsForIndex(int index)
    {
        // Walks every tab: the chosen one is activated and its button marked selected, and all
        // others are deactivated. Tab 0 is the info tab, so its prize animations run only while it
        // is selected. Example: index 2 with three tabs stops the info tab animations at i = 0,
        // hides tabs 0 and 1 and shows tab 2.
        for (int i = 0; i < tabsList.Count; i++)
        {
            if (index == i)
            {
                if (!tabsList[i].activeInHierarchy)
                {
                    tabsList[i].SetActive(true);
                }
                if (i == 0)
                {
                    infoTab.StartAnimations();
                }

                buttons[i].SetSelected(true);
            }
            else
            {
                if (i == 0)
                {
                    infoTab.StopAnimations();
                }
                if (tabsList[i].activeInHierarchy)
                {
                    tabsList[i].SetActive(false);
                }
                buttons[i].SetSelected(false);
            }
        }
    }

    public void Signal_OnTabRelease(int index)
    {
        if (index == prevActiveTab) return;

        GameAudioManager.Instance.PlaySound("click");
        // An index at or beyond tabsList.Count leaves the tabs and prevActiveTab unchanged, even
        // though the click sound has played and the state below is still set for indices 0 to 2.
        if (tabsList.Count > index)
        {
            SetTabsForIndex(index);
            prevActiveTab = index;
        }

        // Maps the tab index to a minor app state name: 0 is info, 1 is rules, 2 is prizes. Any
        // other index leaves the state untouched.
        if (index == 0)
        {
            Manager<StateManagement.AppStateManager>.Get().ChangeState(StateManagement.State.SpecialEventChampionshipInfoPopup, "InfoTab");
        }
        else if (index == 1)
        {
            Manager<StateManagement.AppStateManager>.Get().ChangeState(StateManagement.State.SpecialEventChampionshipInfoPopup, "RulesTab");
        }
        else if (index == 2)
        {
            Manager<StateManagement.AppStateManager>.Get().ChangeState(StateManagement.State.SpecialEventChampionshipInfoPopup, "PrizesTab");
        }
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        ClosePopupInternal();
    }

    private void Update()
    {
        if(exiting)
        {
            // Runs each frame after a close request until layer 0 sits in the PopupStart state. It
            // then clears the prize scroller and info tab, returns to the previous major state if
            // one is recorded, and pops this popup.
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
            {
                scroller.Clear();
                infoTab.Clear();
                StateManagement.AppState state = Manager<StateManagement.AppStateManager>.Get().GetPreviousMajorState();
                if (state != null)
                {
                    Manager<StateManagement.AppStateManager>.Get().ChangeState(state.MajorState, state.MinorState);
                }
                Manager<UIManager>.Get().PopPopup();
               
            }
        }
    }
}
