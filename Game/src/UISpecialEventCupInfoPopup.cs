/*
 * Info popup that lists the cups and prizes still reachable in the active special event. OnShow
 * sets a minor app state, loads the event and cup data, and shows the last badge background. It
 * then fills the prize slots through SetupPrizes and shows the guaranteed-cards text from a stage
 * whose first reward has one. Closing calls OnClose on the active slots and notifies the progress
 * page. Update pops the popup and steps the app state back once the animator returns to
 * PopupStart.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

public class UISpecialEventCupInfoPopup : MonoBehaviour
{
    public Animator anim;

    public List<SpecialEventCupPrizeInfo> prizesPool;

    public UnityEngine.UI.Image userIcon;

    public UISliderElement userCup;

    public LocalizedText coinsInfo;

    public LocalizedText title;

    public LocalizedText guaranteedCardsTf;

    protected ActiveEventState activeEvent;

    protected SpecialEventDataSO so;

    protected SpecialEventCupSO soCup;

    private static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");

    protected List<SpecialEventStageDescription> stagesWithPrize;

    protected bool exiting;

    protected virtual void OnShow(UIPopup popup)
    {
        Manager<StateManagement.AppStateManager>.Get().ChangeMinorState("CupInfoPopup");

        activeEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent();
        // Passes a null listener and reads .data directly, so the data must already be loaded.
        so = Manager<SpecialEventsManager>.Get().GetEventRamData(activeEvent.thisEventId, null).data;
        soCup = Manager<SpecialEventsManager>.Get().GetCupRamData(activeEvent.thisEventId, null).data;

        // Uses the last badge background, with the gold flag set.
        UISliderElementContent content = new UISliderElementContent(so.Logo, 0, so.badgeBgs[so.badgeBgs.Length - 1], true);

        userCup.SetNewContent(content);
        userIcon.sprite = PlayerData.Instance.userData.avatar;
        coinsInfo.SetLocalizationId("special_event_coins_leaderboard", true, false);
        title.SetLocalizationId("special_event_display_cups_profile", true, false);

        // Setup Prizes.
        SetupPrizes();

        bool setGuaranteedLabel = false;

        if (stagesWithPrize.Count > 0)
        {
            // Scans from the end of stagesWithPrize backward, so the last listed stage whose first
            // reward has infoTextId sets the label. If none has one, the label is hidden.
            for (int i = stagesWithPrize.Count - 1; i >= 0; i--)
            {
                SpecialEventReward rewards = activeEvent.GetRewards(stagesWithPrize[i].stagePosition, false)[0];
                if (!string.IsNullOrEmpty(rewards.infoTextId))
                {
                    if (!guaranteedCardsTf.gameObject.activeSelf)
                        guaranteedCardsTf.gameObject.SetActive(true);

                    guaranteedCardsTf.SetLocalizationId(rewards.infoTextId);
                    setGuaranteedLabel = true;
                    break;
                }
            }
        }

        if (!setGuaranteedLabel)
        {
            guaranteedCardsTf.gameObject.SetActive(false);
        }

        anim.Play("PopupStart");
        anim.SetBool("entering", true);
        GameAudioManager.Instance.PlaySound("menu_panel");

        exiting = false;
    }

    /// <summary>
    /// Keeps stages at or after the current stage's position that have any prize; with the current
    /// stage at position 3, stages 3, 4 and 5 with prizes are kept. Slots beyond the kept list are
    /// hidden, and kept stages beyond the slot count are not shown.
    /// </summary>
    private void SetupPrizes()
    {
        stagesWithPrize = new List<SpecialEventStageDescription>();

        foreach (SpecialEventStageDescription stageDescription in activeEvent.thisEvent.stages)
        {
            if (activeEvent.thisEvent.GetStageById(activeEvent.currentProgress.currentStageId).stagePosition <= stageDescription.stagePosition
                && activeEvent.StageHasAnyPrize(stageDescription.stagePosition, false))
                stagesWithPrize.Add(stageDescription);
        }

        for (int i = 0; i < prizesPool.Count; i++)
        {
            if (i < stagesWithPrize.Count)
            {
                var stageToShow = stagesWithPrize[i];

                prizesPool[i].gameObject.SetActive(true);
                prizesPool[i].Setup(activeEvent.GetRewards(stageToShow.stagePosition, false),
                    soCup.CupUIPrefab,
                    so.cupSpriteLogoTransformPrefab,
                    (int)(stagesWithPrize[i].cup) - 1,
                    stagesWithPrize[i].stagePosition,
                    so,
                    activeEvent.ShouldReceiveCup(stageToShow.stagePosition, false),
                    true,
                    false);
            }
            else
            {
                prizesPool[i].gameObject.SetActive(false);
            }
        }
    }

    private void ClosePopupInternal()
    {
        if (exiting) return;

        // Only active slots get OnClose, matching the ones Setup was called on.
        for (int i = 0; i < prizesPool.Count; i++)
        {
            if (prizesPool[i].gameObject.activeInHierarchy)
                prizesPool[i].OnClose();
        }

        // REPORT CLOSE REWARDS.
        UISpecialEventProgressPage specialEventProgressPage = null;
        if (UIManager.Instance.ActivePage != null)
        {
            if ((specialEventProgressPage = UIManager.Instance.ActivePage.GetComponent<UISpecialEventProgressPage>()) != null)
            {
                specialEventProgressPage.OnPopupClosed();
            }
        }

        exiting = true;
        anim.SetBool("entering", false);
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");

        ClosePopupInternal();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    private void Update()
    {
        if (exiting)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
            {
                // Back(false) runs when the exit animation is done, after ChangeMinorState in
                // OnShow.
                Manager<StateManagement.AppStateManager>.Get().Back(false);

                Manager<UIManager>.Get().PopPopup();
            }
        }
    }
}
