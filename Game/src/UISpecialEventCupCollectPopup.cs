/*
 * Shows the rewards for a finished special event stage, with the cup layout when the stage grants
 * a cup and a plain layout otherwise. OnShow reads the static stageDescription and pops itself at
 * once if it is null. Collecting marks the popup redeemed, plays a particle effect and closes
 * after 0.5 seconds; closing without collecting skips the reward pages. While exiting, Update
 * waits for the animator to reach its PopupStart state. It then opens the reward and bag pages if
 * redeemed, resumes asset bundles and pops the popup. If the active event disappears while the
 * popup is open, Update closes it at once.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

public class UISpecialEventCupCollectPopup : MonoBehaviour
{
    public static SpecialEventStageDescription stageDescription;

    public Animator anim;

    public SpecialEventCupPrizeInfo prize;

    public SpecialEventCupPrizeInfo prizeWithoutCup;

    public Image userIcon;

    public UISliderElement userCup;

    public LocalizedText title;

    public LocalizedText titleWithoutCup;

    public Button collectButton;

    public Button collectButtonWithoutCup;

    public GameObject collectFxPlaceholder;

    public ParticleSystem collectFxPrefab;

    public GameObject rootWithCupGO;

    public GameObject rootWithoutCupGO;

    private ParticleSystem collectFxParticleSystem;

    private ActiveEventState activeEvent;

    private SpecialEventDataSO so;

    private SpecialEventCupSO soCup;

    /// <summary>
    /// Starts true and is cleared in OnShow, so collecting works only after the popup has been
    /// shown.
    /// </summary>
    private bool redeemed = true;

    private bool shouldReceiveCup = true;

    private bool exiting;

    /// <summary>
    /// Hash of the full state path. Exiting counts as done when layer 0 is in this state again.
    /// </summary>
    private static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");

    protected System.Collections.Generic.List<SpecialEventReward> rewards;

    protected virtual void OnShow(UIPopup popup)
    {
        redeemed = false;

        if (stageDescription == null)
        {
            Manager<UIManager>.Get().PopPopup();
            return;
        }

        activeEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent();
        // Passes a null listener and reads .data directly, so the event and cup data must already
        // be loaded when this popup opens.
        so = Manager<SpecialEventsManager>.Get().GetEventRamData(activeEvent.thisEventId, null).data;
        soCup = Manager<SpecialEventsManager>.Get().GetCupRamData(activeEvent.thisEventId, null).data;
        shouldReceiveCup = activeEvent.ShouldReceiveCup(stageDescription.stagePosition, true);

        if (shouldReceiveCup)
        {
            rootWithCupGO.SetActive(true);
            rootWithoutCupGO.SetActive(false);

            collectButton.interactable = true;

            // The cup's enum value minus one indexes badgeBgs; a cup with value 3 uses
            // badgeBgs[2]. The last argument marks the gold cup.
            UISliderElementContent content = new UISliderElementContent(so.Logo, 0, so.badgeBgs[(int) stageDescription.cup - 1], stageDescription.cup == SpecialEventCup.Gold);

            userCup.SetNewContent(content);
            userIcon.sprite = PlayerData.Instance.userData.avatar;
            // The "$" in the won-cup string is replaced by the localized cup name, whose key is
            // "special_event_" plus the lowercased enum name.
            title.SetText(LocalizationManager.Instance.GetLocaleString("levelup_title") + " " +
                          LocalizationManager.Instance.GetLocaleString("special_event_you_won_cup").Replace("$", LocalizationManager.Instance.GetLocaleString("special_event_" + stageDescription.cup.ToString().ToLower())));

            // Setup Prizes.
            rewards = activeEvent.GetRewards(stageDescription.stagePosition, true);

            prize.Setup(rewards, soCup.CupUIPrefab, so.cupSpriteLogoTransformPrefab, (int)stageDescription.cup - 1, stageDescription.stagePosition, so, shouldReceiveCup, false, true);
        }
        else
        {
            rootWithCupGO.SetActive(false);
            rootWithoutCupGO.SetActive(true);

            collectButtonWithoutCup.interactable = true;

            titleWithoutCup.SetText(LocalizationManager.Instance.GetLocaleString("levelup_title") + " " +
                          LocalizationManager.Instance.GetLocaleString("prize_acquired_panel_description") + ":");

            // Setup Prizes.
            rewards = activeEvent.GetRewards(stageDescription.stagePosition, true);

            prizeWithoutCup.Setup(rewards, soCup.CupUIPrefab, so.cupSpriteLogoTransformPrefab, (int)stageDescription.cup - 1, stageDescription.stagePosition, so, shouldReceiveCup, false, false);
        }

        // REPORT PRIZES.
        UIRewardPage softRewards = null;
        // Tells an active UIRewardPage that a popup opened over it; ClosePopupInternal sends the
        // matching close call.
        if (UIManager.Instance.ActivePage != null)
        {
            if ((softRewards = UIManager.Instance.ActivePage.GetComponent<UIRewardPage>()) != null)
            {
                softRewards.OnPopupOpened();
            }
        }

        anim.Play("PopupStart");
        anim.SetBool("entering", true);
        GameAudioManager.Instance.PlaySound("menu_panel");
        GameAudioManager.Instance.PlayExultSound(true);

        exiting = false;
    }

    /// <summary>
    /// The exiting guard stops a second close from notifying twice. redeemed is left false here, so
    /// Update pops the popup without opening the reward pages.
    /// </summary>
    private void ClosePopupInternal()
    {
        if (exiting) return;

        // REPORT CLOSE REWARDS.
        UIRewardPage softRewards = null;
        if (UIManager.Instance.ActivePage != null)
        {
            if ((softRewards = UIManager.Instance.ActivePage.GetComponent<UIRewardPage>()) != null)
            {
                softRewards.OnPopupClosed();
            }
        }

        if (shouldReceiveCup)
            prize.OnClose();
        else
            prizeWithoutCup.OnClose();

        exiting = true;
        anim.SetBool("entering", false);
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");

        ClosePopupInternal();
    }

    public void Signal_OnCollectRelease()
    {
        // Prevents a double collect, and needs an active event.
        if (redeemed) return;

        if (!Manager<SpecialEventsManager>.Get().HasActiveEvent()) return;

        redeemed = true;

        GameAudioManager.Instance.PlaySound("menu_button_collect");

        // The particle system is created once under the placeholder and reused on later collects.
        if (collectFxParticleSystem == null)
        {
            collectFxParticleSystem = Instantiate(collectFxPrefab);
            collectFxParticleSystem.transform.SetParent(collectFxPlaceholder.transform);
            collectFxParticleSystem.transform.localPosition = Vector3.zero;
            collectFxParticleSystem.transform.localRotation = Quaternion.identity;
        }

        collectFxParticleSystem.Play();

        if (shouldReceiveCup)
            collectButton.interactable = false;
        else
            collectButtonWithoutCup.interactable = false;

        StartCoroutine(ClosePopupInternalDelayed(0.5f));
    }

    /// <summary>
    /// The back button counts as collecting.
    /// </summary>
    protected void OnBackButtonAction()
    {
        Signal_OnCollectRelease();
    }

    private System.Collections.IEnumerator ClosePopupInternalDelayed(float delay)
    {
        // Set before the wait, so Update's no-event branch and any further close are ignored
        // during the delay.
        exiting = true;
        yield return new WaitForSeconds(delay);

        if (shouldReceiveCup)
            prize.OnClose();
        else
            prizeWithoutCup.OnClose();

        anim.SetBool("entering", false);
    }

    private void Update()
    {
        if (exiting)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
            {
                if (redeemed)
                {
                    UIManager.Instance.GoToPage("SpecialEventCupRewardPage");
                    UIShopPopup.SelectedBagCategory = BagData.BagCategory.premium;
                    GameManager.Instance.OnChangingToPage("OpenBagPage", false);
                }

                AssetBundleDownloadsManager.ResumeAssetBundles();

                Manager<UIManager>.Get().PopPopup();
            }
        }
        else if (!Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            // StartCoroutine runs up to the first yield at once and sets exiting, so this branch
            // fires only once.
            StartCoroutine(ClosePopupInternalDelayed(0f));
            UIRoot.Instance.RewardPage.ShowBackBtn();
        }
    }
}
