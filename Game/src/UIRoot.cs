/*
 * Acts as the scene-wide hub for the game's user interface. It holds references to every page,
 * panel and popup and exposes paired Show/Remove methods. Most Show methods activate a GameObject
 * first and then call its component's OnShow, and most Remove methods call OnHide and then
 * deactivate it. Awake publishes the static Instance and finds the UI cameras and backdrop, and
 * Start hides every panel. Panels report themselves through OnPanelActivation and
 * OnPanelDeactivation, which keeps activePanelList and a particle-ordering maximum that Update
 * combines each frame with the front popup's sibling index. The class also offers bulk teardown
 * routines for offline mode, lost connections and challenges, relays score events, throttles input
 * and formats durations as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIRoot : MonoBehaviour
{
    /// <summary>
    /// Signature of PlayerScoreChanged, which SendPlayerScoreChangedEvent raises with the target
    /// that was hit.
    /// </summary>
    public delegate void AddPlayerScoreEvent(Soccer.Targets.TargetHit hitTarget);

    /// <summary>
    /// Signature of GoalsChanged; the flag passed through SendGoalsChangedEvent tells subscribers
    /// which side the goal belongs to.
    /// </summary>
    public delegate void AddGoalsEvent(bool isPlayer);

    public delegate void AddOpponentScoreEvent(Soccer.Targets.TargetBase target, Soccer.Targets.TargetPart part);

    /// <summary>
    /// Severity level accepted by ShowDebugToast.
    /// </summary>
    public enum UILogImportance
    {
        Debug,
        Warn,
        Error
    }

    public static float loadingRotZ = 0f;

    public static bool AvoidChallenges = false;

    public Camera UICamera;

    /// <summary>
    /// Set to this component in Awake, so it stays null until the UIRoot object has woken up, and
    /// the most recent Awake wins if more than one UIRoot exists.
    /// </summary>
    public static UIRoot Instance;

    /// <summary>
    /// Found by path in Awake and hidden there; ActivateAlphaBG checks it for null because it may
    /// be called before Awake has run.
    /// </summary>
    protected GameObject AlphaBG;

    /// <summary>
    /// Not serialized because Awake always looks it up under the UIManager's transform and
    /// deactivates it.
    /// </summary>
    [NonSerialized]
    public Camera UI3DCamera;

    public UIDebugPage DebugPage;

    public UIIngamePage IngamePage;

    public UITutorialIngamePage TutorialPage;

    public UIMatchMakingPage MatchMakingPage;

    public UICustomizePage CustomizePage;

    public UIMainPage MainPage;

    public UIHubPage HubPage;

    public UITiersPage TiersPage;

    public UIPlayWithFriendsPage PlayWithFriendsPage;

    public UIOpenBagPage OpenBagMenu;

    public UISpecialEventCupRewardPage SpecialEventCupReward;

    public UIWaitingPanel WaitingPanel;

    public UIRewardPage RewardPage;

    public UICareer3DPage Career3DPage;

    public UIShopScrollerPage ShopScrollerPage;

    public UIUserProfilePanel UserProfilePanel;

    public UISpecialEventCupPresentationPanel CupPresentationPanel;

    public UIWaitingDownloadPopup WaitingDownloadPopup;

    public UILeaderboardPopup leaderboardPopup;

    public UITargetAdsNegativeFeedbackPanel targetAdsNegativeFeedbackPanel;

    public UITargetAdsPanel targetAdsPanel;

    public UIPrivacyPolicyPanel privacyPolicyPanel;

    public GameObject RttItem;

    public GameObject FPSItem;

    public UIYesOrNoPopup yesOrNoPopup;

    public UIToastItem toastItem;

    public UISpecialEventEnterPopup specialEventEnterPopup;

    public UIAchievementsMenu AchievementsPanel;

    /// <summary>
    /// Replaced with a new empty list in Awake, so anything assigned in the inspector is discarded.
    /// After that only OnPanelActivation adds entries and only OnPanelDeactivation removes them.
    /// </summary>
    public List<UIPanel> activePanelList;

    public GameObject continuePlayPanel;

    public GameObject infoSingleStatPanel;

    public GameObject waitingPanelGo;

    public GameObject waitingMiniPanelGo;

    public GameObject feedbackNegativeMessageGo;

    public GameObject acquisitionFeedbackGo;

    public GameObject acquisitionPackFeedbackGo;

    public GameObject feedbackMessageGo;

    public GameObject waitConnectionPanelGo;

    public GameObject networkErrorGo;

    public GameObject freeCashGo;

    public GameObject mainMoreGo;

    public GameObject ballsPanel;

    public GameObject ballsBonusPanel;

    public GameObject dailyBonusPanel;

    public GameObject promoBagProposePanel;

    public GameObject infoBallsPanel;

    public GameObject upgradeGamePanel;

    public GameObject creditsPanel;

    public GameObject languagePanel;

    public RectTransform promoPanelsRoot;

    public GameObject leaderboardInfoLeaguePanel;

    public GameObject leaderboardInfoPanel;

    public GameObject minigamesPanel;

    public GameObject wheelPanel;

    public GameObject infoWheelPanel;

    public GameObject leaderboardLastResultsPanel;

    public GameObject competitionPrizePanel;

    public GameObject playWithFriendsPanel;

    public GameObject friendsInvitePanel;

    public GameObject facebookInviteLoginPanel;

    public GameObject fbInviteRewardPanel;

    public GameObject specialEventProgresspage;

    public GameObject cheatPanelPrefab;

    /// <summary>
    /// Private handle that HideCheatPanel checks for null before deactivating it.
    /// </summary>
    private GameObject cheatPanel;

    public GameObject giftingPanel;

    public GameObject sendGiftsPanel;

    public GameObject skillsPanel;

    public GameObject infoSkillsPanel;

    public GameObject infoTimedBagPanel;

    public GameObject shopBagsDescriptionPanel;

    public GameObject shopBallsDescriptionPanel;

    public GameObject careerTierPanel;

    public GameObject careerRefillPanel;

    public GameObject prizeAcquiredPanel;

    public GameObject userDataPanel;

    public UIPopup PausePopupInstance;

    public UIPopup QuitConfirmPopupInstance;

    public UIPopup OptionsIngamePopupInstance;

    public CareerHealthBarHandler careerHealthUI;

    public UIDebugConfigurationPage debugConfigurationPagePrefab;

    [HideInInspector]
    public UIDebugConfigurationPage debugConfigurationPageInstance;

    /// <summary>
    /// Filled by ShowAchievementFeedback; entries stay queued in FIFO order.
    /// </summary>
    private Queue<Achievement> m_kAchiesToShowFeedback = new Queue<Achievement>();

    /// <summary>
    /// Queue that UpdateAchiesToShow inspects once per frame from Update.
    /// </summary>
    private Queue<Achievement> m_kAchiesToShow = new Queue<Achievement>();

    /// <summary>
    /// Highest particlesOrderInLayerAllowed among the active panels, or -1 when none are active.
    /// OnPanelActivation raises it and UpdateMaxParticlesOrderInLayerAllowed recomputes it.
    /// </summary>
    [HideInInspector] public int MaxParticlesOrderInLayerAllowed = -1;

    /// <summary>
    /// Recomputed every frame in Update as the front popup's sibling index, or -1 when there is no
    /// front popup.
    /// </summary>
    [HideInInspector] public int SiblingIndexPopup = -1;

    /// <summary>
    /// Recomputed every frame in Update as the largest sibling index among active panels that do
    /// not set avoidParticlesCheck, or -1 when none qualify.
    /// </summary>
    [HideInInspector] public int SiblingIndexPanel = -1;

    public RectTransform[] debugOptionalScreens;

    [Header("Videoads")]
    public Text rttLabel;

    /// <summary>
    /// Game time of the last accepted input; it starts at -1 so the first check at any non-negative
    /// time passes.
    /// </summary>
    public static float lastInputTime = -1f;

    public static bool inputsEnabled = true;

    /// <summary>
    /// Lets at most one input through per distinct TimeManager.time value while time runs. Two
    /// checks made at the same time value return true and then false, because the first one stores
    /// that time in lastInputTime.
    /// </summary>
    public static bool IsInputValid
    {
        get
        {
            // While the master time source is paused, time does not advance and the per-time
            // throttle would reject every input after the first, so paused checks always pass and
            // leave lastInputTime untouched.
            if (TimeManager.Instance.MasterSource.IsPaused)
            {
                return true;
            }
            float num = TimeManager.time;

            // The strict comparison also rejects a time earlier than the stored one, so time
            // moving backwards blocks input until it passes lastInputTime again.
            if (lastInputTime < num)
            {
                lastInputTime = num;
                return true;
            }

            return false;
        }
    }

    public static bool InputsEnabled
    {
        // Plain static flag; OnVideoLaunching sets it to false, and nothing in this class sets it
        // back to true.
        get { return inputsEnabled; }
        set { inputsEnabled = value; }
    }

    /// <summary>
    /// Reports NotchUtils.IsNotchActive on each read; nothing is cached.
    /// </summary>
    public static bool HasNotch
    {
        get
        {
            bool hasNotch = false;
            hasNotch = NotchUtils.IsNotchActive;
            return hasNotch;
        }
    }

    public GameObject FlashEffectObj;

    /// <summary>
    /// Raised only through SendPlayerScoreChangedEvent, which skips the call when there are no
    /// subscribers.
    /// </summary>
    public event AddPlayerScoreEvent PlayerScoreChanged;

    public event AddGoalsEvent GoalsChanged;

    public event AddOpponentScoreEvent OpponentScoreChanged;

    /// <summary>
    /// The null check avoids invoking an event that has no subscribers; the other two Send methods
    /// follow the same pattern.
    /// </summary>
    public void SendPlayerScoreChangedEvent(Soccer.Targets.TargetHit hitTarget)
    {
        if (PlayerScoreChanged == null)
        {
            return;
        }

        PlayerScoreChanged(hitTarget);
    }

    public void SendGoalsChangedEvent(bool isPlayer)
    {
        if (GoalsChanged == null)
        {
            return;
        }

        GoalsChanged(isPlayer);
    }

    public void SendOpponentScoreChangedEvent(Soccer.Targets.TargetBase target, Soccer.Targets.TargetPart part)
    {
        if (OpponentScoreChanged == null)
        {
            return;
        }

        OpponentScoreChanged(target, part);
    }

    /// <summary>
    /// Clearing the flag makes the tier-image download logic rebuild its stack from the newly
    /// parsed configuration instead of keeping the stack built from the old one.
    /// </summary>
    public void OnConfigDataParsed()
    {
        tierImagesDownloadStarted = false;
    }

    public void ShowUserProfile()
    {
        // Nasty fix for going to user profile page from notifications during those tutorial steps. This can block the Manual Focus and requires a more general look.
        if (Manager<TutorialManager>.Get().IsInState(typeof(BeforeTimedBagsTutorial))
            || Manager<TutorialManager>.Get().IsInState(typeof(TimedBagsTutorial))
            || Manager<TutorialManager>.Get().IsInState(typeof(OpenTimedBagsTutorial)))
        {
            return;
        }

        // Activates the panel before signalling it, so the panel's show logic runs on an active
        // object.
        UserProfilePanel.gameObject.SetActive(true);
        UserProfilePanel.Signal_OnShow();
    }

    /// <summary>
    /// The panel is signalled with the forced flag before being deactivated, so its back-release
    /// handling runs while it is still active. The lookup through GetComponent reaches the same
    /// UIUserProfilePanel component the field already holds.
    /// </summary>
    public void RemoveUserProfile(bool forced = false)
    {
        UserProfilePanel.gameObject.GetComponent<UIUserProfilePanel>().Signal_OnBackRelease(forced);
        UserProfilePanel.gameObject.SetActive(false);
    }

    public void ResetRewardPageComingBackFromShop()
    {
        RewardPage.ResetComingBackFromShop();
    }

    /// <summary>
    /// Only a page that is active in the hierarchy is asked to close; an inactive page is left
    /// untouched.
    /// </summary>
    public void ForceRewardPageClosing()
    {
        if (RewardPage.gameObject.activeInHierarchy)
        {
            RewardPage.ForceClose();
        }
    }

    public void ForceMatchMakingPageClosing()
    {
        if (MatchMakingPage.gameObject.activeInHierarchy)
        {
            MatchMakingPage.ForceClose();
        }
    }

    /// <summary>
    /// Activates the panel first so that OnShow, which receives the cup type, event id and event
    /// data, runs on an active object.
    /// </summary>
    public void ShowCupPresentation(SpecialEventCup cupType, int eventID, SpecialEventDataSO specialEventDataSO)
    {
        CupPresentationPanel.gameObject.SetActive(true);
        CupPresentationPanel.OnShow(cupType, eventID, specialEventDataSO);
    }

    /// <summary>
    /// Does nothing unless the panel is active in the hierarchy; force is passed straight to
    /// OnHide.
    /// </summary>
    public void RemoveCupPresentation(bool force = false)
    {
        if (CupPresentationPanel.gameObject.activeInHierarchy)
        {
            CupPresentationPanel.OnHide(force);
        }
    }

    /// <summary>
    /// Configures the panel with the data to display (the player's own data, or kCustomData for
    /// someone else) before UIManager pushes it, so it is already filled when it appears.
    /// </summary>
    public void ShowAchievementsMenu(bool bShowingMyData, soccer.user_data kCustomData = null)
    {
        AchievementsPanel.Configure(bShowingMyData, kCustomData);
        UIManager.Instance.PushPopup("AchievementsPanel");
    }

    /// <summary>
    /// Removes the panel by the same name that ShowAchievementsMenu pushed, so the two names must
    /// stay in sync.
    /// </summary>
    public void RemoveAchievementsMenu()
    {
        UIManager.Instance.RemovePopupFromStack("AchievementsPanel");
    }

    /// <summary>
    /// Only enqueues; the achievement is not displayed at the moment of the call.
    /// </summary>
    public void ShowAchievementFeedback(Achievement pAchi)
    {
        m_kAchiesToShowFeedback.Enqueue(pAchi);
    }

    private void ShowAchievementFeedbackInternal(Achievement pAchi)
    {

    }

    private void UpdateAchiesToShowFeedbacks()
    {
    }

    /// <summary>
    /// Does nothing when no popup is wired. Otherwise the popup is configured with the localization
    /// ids and callback before it is pushed under the name "YesOrNoPopup".
    /// </summary>
    public void ShowYesOrNo(string titleId, string descrId, string yesId, string noId, UIYesOrNoPopup.YesOrNoResponse callback)
    {
        if (yesOrNoPopup != null)
        {
            yesOrNoPopup.Configure(titleId, descrId, yesId, noId, callback);
            UIManager.Instance.PushPopup("YesOrNoPopup");
        }
    }

    /// <summary>
    /// The three ShowToast overloads forward to the toast item with increasing styling (default,
    /// text color, text and outline color) and do nothing when toastItem is unset.
    /// </summary>
    public void ShowToast(string id, string text = null)
    {
        if(toastItem != null)
        {
            toastItem.ShowToast(id, text);
        }
    }

    public void ShowToast(string id, Color color, string text = null)
    {
        if(toastItem != null)
        {
            toastItem.ShowToast(id, color, text);
        }
    }

    public void ShowToast(string id, Color color, Color outlineColor, string text = null)
    {
        if (toastItem != null)
        {
            toastItem.ShowToast(id, color, outlineColor, text);
        }
    }

    public void ShowDebugToast(string text, UILogImportance importance = UILogImportance.Debug)
    {

    }

    public void ShowAchievementNotice(Achievement pAchi)
    {
    }

    private void ShowAchievementNoticeInternal(Achievement pAchi)
    {

    }

    /// <summary>
    /// In game this returns early unless GameManager.CanShowAchiUI is set; off game the check
    /// always passes.
    /// </summary>
    private void UpdateAchiesToShow()
    {
        if (!GameManager.Instance.IsOffgame && !GameManager.CanShowAchiUI)
        {
            return;
        }

        if (m_kAchiesToShow.Count > 0)
        {
            m_kAchiesToShow.Peek();
        }
    }

    public void ShowWinNotice()
    {
    }

    public void ShowLooseNotice()
    {
    }

    /// <summary>
    /// Activates the panel and then hands it the stage data through OnShow.
    /// </summary>
    public void ShowCareerTierPanel(CareerStageData stageData)
    {
        careerTierPanel.SetActive(true);
        careerTierPanel.GetComponent<UICareerTierPanel>().OnShow(stageData);
    }

    /// <summary>
    /// Guarded by activeSelf so OnHide runs only on a panel that is actually showing.
    /// </summary>
    public void RemoveCareerTierPanel()
    {
        if (careerTierPanel.activeSelf)
        {
            careerTierPanel.GetComponent<UICareerTierPanel>().OnHide();
            careerTierPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Shares the career tier panel, so removing it also hides any career tier view.
    /// </summary>
    public void RemoveChallengeFriendTierPanel()
    {
        RemoveCareerTierPanel();
    }

    /// <summary>
    /// Blocks taps on the 3D career page while the refill panel is open; RemoveCareerRefillPanel
    /// and RemoveVideoAdsCareerRefillPanel restore them.
    /// </summary>
    public void ShowCareerRefillPanel(
        bool canShowVideoAdsOnclose = false)
    {
        careerRefillPanel.SetActive(true);
        careerRefillPanel.GetComponent<UICareerRefillPanel>().OnShow();
        // The video-ads flag is written after OnShow has already run.
        careerRefillPanel.GetComponent<UICareerRefillPanel>().CanShowVideoAds = canShowVideoAdsOnclose;
        UICareer3DPage.canTap = false;
    }

    public void RemoveCareerRefillPanel()
    {
        if (careerRefillPanel.activeSelf)
        {
            careerRefillPanel.GetComponent<UICareerRefillPanel>().OnHide();
            careerRefillPanel.SetActive(false);
        }

        // Taps are re-enabled even when the panel was not active, so this call also clears a tap
        // block set elsewhere.
        UICareer3DPage.canTap = true;
    }

    public void ShowPrizeAcquiredPanel()
    {
        prizeAcquiredPanel.SetActive(true);
        prizeAcquiredPanel.GetComponent<UIPrizeAcquiredPanel>().OnShow();
    }

    public void RemovePrizeAcquiredPanel()
    {
        if (prizeAcquiredPanel.activeSelf)
        {
            prizeAcquiredPanel.GetComponent<UIPrizeAcquiredPanel>().OnHide();
            prizeAcquiredPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Deactivating and then reactivating restarts the flash when it is already playing. The
    /// DisableAfterTimeout component is then given 0.3 as its timeout.
    /// </summary>
    public void PlayFlashEffect()
    {
        FlashEffectObj.SetActive(false);
        FlashEffectObj.SetActive(true);
        FlashEffectObj.GetComponent<DisableAfterTimeout>().Init(0.3f);
    }

    /// <summary>
    /// Silently does nothing while AlphaBG is unassigned.
    /// </summary>
    public void ActivateAlphaBG(
        bool active)
    {
        if (AlphaBG != null)
        {
            AlphaBG.SetActive(active);
        }
    }

    /// <summary>
    /// All three video-feedback helpers route through ShowWatchVideoPanel, each with a different
    /// UIWatchVideoPanel state.
    /// </summary>
    public void ShowLoadingSpinnerPopup()
    {
        Instance.ShowWatchVideoPanel(UIWatchVideoPanel.States.LOADING);
    }

    public void HideLoadingSpinnerPopup()
    {
    }

    public void ShowFreeCoinsFeedbackPopup()
    {
        Instance.ShowWatchVideoPanel(UIWatchVideoPanel.States.REWARD);
    }

    public void ShowFreeCoinsNoVideoAvailableFeedbackPopup()
    {
        Instance.ShowWatchVideoPanel(UIWatchVideoPanel.States.NEGATIVE);
    }

    public void NofityFreeCoinsFinishedSuccessfully()
    {
    }

    /// <summary>
    /// Returns null when UIManager has no popup named "ExtraLifePopup" or when that popup lacks the
    /// component.
    /// </summary>
    public SpecialEventExtraLifePopup GetExtraLifePopup()
    {
        UIPopup popup = UIManager.Instance.GetPopup("ExtraLifePopup");
        SpecialEventExtraLifePopup extraLifePage = null;

        if (popup != null)
        {
            extraLifePage = popup.GetComponent<SpecialEventExtraLifePopup>();
        }

        return extraLifePage;
    }

    /// <summary>
    /// Closes the "FreeCoins" parenthesis in the app state manager, hides the free cash popup and
    /// disables inputs. Inputs stay disabled until some other code sets InputsEnabled back to true.
    /// </summary>
    public void OnVideoLaunching()
    {
        Manager<StateManagement.AppStateManager>.Get().CloseParenthesis("FreeCoins");
        RemoveFreeCashPopup();
        InputsEnabled = false;
    }

    public void RefreshFreeCoinsVideoButton()
    {
    }

    /// <summary>
    /// True when at least one panel has reported activation without a matching deactivation.
    /// </summary>
    public bool IsPanelActive()
    {
        return activePanelList.Count > 0;
    }

    /// <summary>
    /// Returns the live list itself, so callers that change it also change what this class tracks.
    /// </summary>
    public List<UIPanel> GetActivePanelList()
    {
        return activePanelList;
    }

    /// <summary>
    /// Registering the same panel twice is ignored, so each panel appears at most once.
    /// </summary>
    public void OnPanelActivation(UIPanel panel)
    {

        //only if it doesn't exist already in the active UIpanels List
        if (!activePanelList.Contains(panel))
        {
            activePanelList.Add(panel);

            // Only raises the maximum. For example, with panels allowing 3 and 5 active, adding
            // one allowing 4 keeps the maximum at 5. Lowering it is left to OnPanelDeactivation.
            if (panel.particlesOrderInLayerAllowed > MaxParticlesOrderInLayerAllowed)
            {
                MaxParticlesOrderInLayerAllowed = panel.particlesOrderInLayerAllowed;
            }
        }
    }

    /// <summary>
    /// The maximum cannot be lowered incrementally, so it is rebuilt from the remaining panels.
    /// Removing the 7 from a set of 3 and 7 gives 3, and an empty list gives -1.
    /// </summary>
    public void OnPanelDeactivation(UIPanel panel)
    {
        activePanelList.Remove(panel);
        UpdateMaxParticlesOrderInLayerAllowed();
    }

    /// <summary>
    /// Picks the active panel with the highest sibling index, optionally only among panels that
    /// accept input. Because the running best starts at 0 and the comparison is strict, null is
    /// returned when no qualifying panel has a sibling index above zero.
    /// </summary>
    public UIPanel GetFrontPanel(
        bool onlyPanelWithInputs)
    {
        {
            UIPanel panelToReturn = null;
            int cnt = 0;
            int maxNoOfPanels = activePanelList.Count;
            for (int i = 0; i < maxNoOfPanels; i++)
            {

                UIPanel panel = activePanelList[i];

                // Sibling indexes are compared only by value, regardless of which parent each
                // panel sits under.
                if ((!onlyPanelWithInputs || panel.hasInputs)
                    && panel.transform.GetSiblingIndex() > cnt)
                {
                    cnt = panel.transform.GetSiblingIndex();
                    panelToReturn = panel;
                }
            }

            return panelToReturn;
        }
    }

    /// <summary>
    /// The popup's static Setup stores the content before activation, so OnShow can read it when
    /// the object becomes active.
    /// </summary>
    public void ShowAcquisitionFeedback(string title, string descr, int productIdx = 0, bool isBag = false)
    {
        UIAcquisitionFeedbackPopup.Setup(title, descr, productIdx, isBag);
        acquisitionFeedbackGo.SetActive(true);

        UIAcquisitionFeedbackPopup pop = acquisitionFeedbackGo.GetComponent<UIAcquisitionFeedbackPopup>();
        if (pop != null)
        {
            // Clears any extra callback left from an earlier showing. AddAcquisitionExtraCallback
            // or AddAcquisitionCustomCallback must therefore be called after this method, or their
            // callback is wiped.
            pop.SetExtraCallback(null);
            pop.OnShow();
        }
    }

    /// <summary>
    /// Same sequence as the other overload but for currency amounts, with flags for updating the
    /// wallet and for the lucky-shot variant.
    /// </summary>
    public void ShowAcquisitionFeedback(string title, string descr, int amount, bool isGold, int productIdx = 0, bool updateWallet = true, bool forLuckyShot = false)
    {
        UIAcquisitionFeedbackPopup.Setup(title, descr, amount, isGold, productIdx, updateWallet, forLuckyShot);
        acquisitionFeedbackGo.SetActive(true);

        UIAcquisitionFeedbackPopup pop = acquisitionFeedbackGo.GetComponent<UIAcquisitionFeedbackPopup>();
        if (pop != null)
        {
            pop.SetExtraCallback(null);
            pop.OnShow();
        }
    }

    /// <summary>
    /// Both strings come from localization keys; the reward amount goes to the currency overload of
    /// ShowAcquisitionFeedback.
    /// </summary>
    public void ShowRewardedLinksFeedback_Prize(int rewardAmount, bool isCash)
    {
        string titleLoc = LocalizationManager.Instance.GetLocaleString("rewardedlinks_title");
        string descrLoc = LocalizationManager.Instance.GetLocaleString("rewardedlinks_prizedescription");

        // isCash is passed as that overload's isGold argument, productIdx is fixed at 2 and the
        // wallet is updated.
        ShowAcquisitionFeedback(titleLoc,
                                 descrLoc,
                                 rewardAmount,
                                 isCash,
                                 2,
                                 true,
                                 false);
    }

    /// <summary>
    /// Shown with an empty title and the default background alpha of 0.58.
    /// </summary>
    public void ShowRewardedLinksFeedBack_AlreadyCollected()
    {
        string title = string.Empty;
        string descrLoc = LocalizationManager.Instance.GetLocaleString("rewardedlinks_alreadycollected");
        Instance.ShowFeedbackMessage(title,
                                     descrLoc,
                                     0.58f);
    }

    public void ShowRewardedLinksFeedBack_Expired()
    {
        string title = string.Empty;
        string descrLoc = LocalizationManager.Instance.GetLocaleString("rewardedlinks_expired");
        Instance.ShowFeedbackMessage(title,
                                     descrLoc,
                                     0.58f);
    }

    /// <summary>
    /// Armed by PrepareShareForFacebookAcquisition and cleared by
    /// OnFacebookAcquisitionExtraCallback before it posts, so each preparation leads to at most one
    /// share.
    /// </summary>
    private bool hasToShareOnFacebookAcquisition;

    private string messageToShare = null;

    /// <summary>
    /// Only stores the flag and the message; nothing is shared until the acquisition popup fires
    /// its extra callback.
    /// </summary>
    public void PrepareShareForFacebookAcquisition(bool isMessageToShare, string message, string context)
    {
        hasToShareOnFacebookAcquisition = isMessageToShare;
        messageToShare = message;
    }

    /// <summary>
    /// Must be called after ShowAcquisitionFeedback, because that method resets the popup's extra
    /// callback to null.
    /// </summary>
    public void AddAcquisitionExtraCallback()
    {
        acquisitionFeedbackGo.GetComponent<UIAcquisitionFeedbackPopup>().SetExtraCallback(OnFacebookAcquisitionExtraCallback);
    }

    /// <summary>
    /// Sets the same callback on both the single-item and the pack acquisition popups, so whichever
    /// is shown next will call it.
    /// </summary>
    public void AddAcquisitionCustomCallback(Action callback)
    {
        acquisitionFeedbackGo.GetComponent<UIAcquisitionFeedbackPopup>().SetExtraCallback(callback);
        acquisitionPackFeedbackGo.GetComponent<UIAcquisitionPackFeedback>().SetExtraCallback(callback);
    }

    /// <summary>
    /// Shares only when a share was prepared, the login realm is FACEBOOK and the Facebook SDK
    /// wrapper reports a logged-in user; otherwise the prepared flag stays set.
    /// </summary>
    public void OnFacebookAcquisitionExtraCallback()
    {
        if (hasToShareOnFacebookAcquisition
            && PlayerData.Instance.loginData.realm == soccer.create_session.realm_enum.FACEBOOK
            && SoccerFacebook.Instance.IsLoggedIn)
        {
            // Cleared before the asynchronous feed call, so a second callback arriving before
            // completion cannot post twice.
            hasToShareOnFacebookAcquisition = false;

            // The stored message is emptied on completion whether the post succeeded or failed.
            SoccerFacebook.SafeFeed(messageToShare, delegate (bool success)
            {
                messageToShare = string.Empty;
            });
        }
    }

    public void RemoveAcquisitionFeedback()
    {
        acquisitionFeedbackGo.GetComponent<UIAcquisitionFeedbackPopup>().OnHide();
        acquisitionFeedbackGo.SetActive(false);
    }

    /// <summary>
    /// Resets the extra callback before OnShow, so AddAcquisitionCustomCallback has to follow this
    /// call to take effect.
    /// </summary>
    public void ShowAcquisitionPackFeedback(string purchaseId, List<soccer.user_info_update> products)
    {
        acquisitionPackFeedbackGo.SetActive(true);
        acquisitionPackFeedbackGo.GetComponent<UIAcquisitionPackFeedback>().SetExtraCallback(null);
        acquisitionPackFeedbackGo.GetComponent<UIAcquisitionPackFeedback>().OnShow(purchaseId, products, null);
    }

    /// <summary>
    /// Only a visible pack popup gets OnHide; a hidden one is left as it is.
    /// </summary>
    public void RemoveAcquisitionPackFeedback()
    {
        if (acquisitionPackFeedbackGo.activeSelf)
        {
            acquisitionPackFeedbackGo.GetComponent<UIAcquisitionPackFeedback>().OnHide();
            acquisitionPackFeedbackGo.SetActive(false);
        }
    }

    public void ShowInfoSingleStatPanel(Soccer.Skill currSkill)
    {
        infoSingleStatPanel.SetActive(true);
        infoSingleStatPanel.GetComponent<UIInfoSingleStat>().OnShow(currSkill);
    }

    public void RemoveInfoSingleStatPanel()
    {
        if (infoSingleStatPanel.activeSelf)
        {
            infoSingleStatPanel.GetComponent<UIInfoSingleStat>().OnHide();
            infoSingleStatPanel.SetActive(false);
        }
    }

    /// <summary>
    /// The lose reason is stored statically before activation so the panel's OnShow can read it.
    /// </summary>
    public void ShowContinuePlayPanel(UIContinuePlayPanel.LoseReason loseReason)
    {
        UIContinuePlayPanel.SetupLoseReason(loseReason);
        continuePlayPanel.SetActive(true);
        continuePlayPanel.GetComponent<UIContinuePlayPanel>().OnShow();
    }

    public void RemoveContinuePlayPanel()
    {
        if (continuePlayPanel.activeSelf)
        {
            continuePlayPanel.GetComponent<UIContinuePlayPanel>().OnHide();
            continuePlayPanel.SetActive(false);
        }
    }

    public void ShowBallsPanel()
    {
        ballsPanel.SetActive(true);
        ballsPanel.GetComponent<UIBallsPanel>().OnShow();
    }

    /// <summary>
    /// ballsPanel is already a GameObject, so ballsPanel.gameObject refers to the same object.
    /// </summary>
    public void RemoveBallsPanel()
    {
        if (ballsPanel.activeSelf)
        {
            ballsPanel.GetComponent<UIBallsPanel>().OnHide();
            ballsPanel.gameObject.SetActive(false);
        }
    }

    public void ShowBallsBonusPanel()
    {
        ballsBonusPanel.SetActive(true);
        ballsBonusPanel.GetComponent<UIBallsBonusPanel>().OnShow();
    }

    public void RemoveBallsBonusPanel()
    {
        if (ballsBonusPanel.activeSelf)
        {
            ballsBonusPanel.GetComponent<UIBallsBonusPanel>().OnHide();
            ballsBonusPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Setup is applied before activation, so the message, background flag and visibility delay are
    /// in place when the panel enables.
    /// </summary>
    public void ShowWaitingPanel(string msg, bool showBG = true, float visibilityDelay = 0.0f)
    {
        waitingPanelGo.GetComponent<UIWaitingPanel>().Setup(msg, showBG, visibilityDelay);
        waitingPanelGo.SetActive(true);
        waitingPanelGo.GetComponent<UIWaitingPanel>().OnShow();
    }

    public void RemoveWaitingPanel()
    {
        if (waitingPanelGo.activeSelf)
        {
            waitingPanelGo.GetComponent<UIWaitingPanel>().OnHide();
            waitingPanelGo.SetActive(false);
        }
    }

    /// <summary>
    /// Suppressed during practice gameplay and while the gameplay manager reports
    /// ToTheBitterEndOngoing; otherwise the message and priority go to the mini panel.
    /// </summary>
    public void ShowWaitingMiniPanel(string msg, int priority = 0)
    {
        if (GameManager.Instance.IsInPracticeGameplay || Manager<Soccer.GameplayManager>.Get().ToTheBitterEndOngoing)
        {
            return;
        }

        waitingMiniPanelGo.SetActive(true);
        waitingMiniPanelGo.GetComponent<UIWaitingMiniPanel>().OnShow(msg, priority);
    }

    /// <summary>
    /// Reflects only the GameObject's own active flag, not whether its parents are active.
    /// </summary>
    public bool IsWaitingMiniPanelActive()
    {
        return waitingMiniPanelGo.activeSelf;
    }

    /// <summary>
    /// Unlike most Remove methods, this one leaves deactivation to the mini panel's OnHide instead
    /// of calling SetActive(false) here.
    /// </summary>
    public void RemoveWaitingMiniPanel()
    {
        waitingMiniPanelGo.GetComponent<UIWaitingMiniPanel>().OnHide();
    }

    /// <summary>
    /// Passes a string to the mini panel's OnHide overload; what the panel does with it is up to
    /// that component.
    /// </summary>
    public void RemoveWaitingMiniPanel(string str)
    {
        waitingMiniPanelGo.GetComponent<UIWaitingMiniPanel>().OnHide(str);
    }

    /// <summary>
    /// msg is a localization key that is translated here, unlike ShowFeedbackMessage, which expects
    /// text that is already localized.
    /// </summary>
    public void ShowFeedbackNegativeMessage(string msg)
    {
        UIFeedbackNegativeMessage.Setup(LocalizationManager.Instance.GetLocaleString(msg));
        feedbackNegativeMessageGo.SetActive(true);
        feedbackNegativeMessageGo.GetComponent<UIFeedbackNegativeMessage>().OnShow();
    }

    public void RemoveFeedbackNegativeMessage()
    {
        feedbackNegativeMessageGo.GetComponent<UIFeedbackNegativeMessage>().OnHide();
        feedbackNegativeMessageGo.SetActive(false);
    }

    /// <summary>
    /// pFun is stored by Setup along with the texts; bgAlpha goes to OnShow to set how dark the
    /// backdrop is.
    /// </summary>
    public void ShowFeedbackMessage(string title, string msg, float bgAlpha = 0.58f, Action pFun = null)
    {
        UIFeedbackMessage.Setup(title, msg, pFun);
        feedbackMessageGo.SetActive(true);
        feedbackMessageGo.GetComponent<UIFeedbackMessage>().OnShow(bgAlpha);
    }

    /// <summary>
    /// Deactivates without calling OnHide on the component.
    /// </summary>
    public void RemoveFeedbackMessage()
    {
        feedbackMessageGo.SetActive(false);
    }

    /// <summary>
    /// The flag is written after activation but before OnShow, so OnShow sees the value for this
    /// call.
    /// </summary>
    public void ShowWaitConnectionPanel(bool comingFromLogin = false)
    {
        waitConnectionPanelGo.SetActive(true);
        waitConnectionPanelGo.GetComponent<UIWaitConnectionPanel>().comingFromLogin = comingFromLogin;
        waitConnectionPanelGo.GetComponent<UIWaitConnectionPanel>().OnShow();
    }

    public void RemoveWaitConnectionPanel()
    {
        waitConnectionPanelGo.GetComponent<UIWaitConnectionPanel>().OnHide();
        waitConnectionPanelGo.SetActive(false);
    }

    /// <summary>
    /// Static Setup stores the reward data before the panel becomes active and OnShow runs.
    /// </summary>
    public void ShowDailyBonusPanel(string title, string descr, int amount, bool isGold, int productIdx = 0)
    {
        UIDailyBonusPanel.Setup(title, descr, amount, isGold, productIdx);
        dailyBonusPanel.SetActive(true);
        dailyBonusPanel.GetComponent<UIDailyBonusPanel>().OnShow();
    }

    public void RemoveDailyBonusPanel()
    {
        dailyBonusPanel.SetActive(false);
    }

    public void ShowPromoBagProposePanel(BagData.BagCategory bagCategory)
    {
        UIPromoBagPropose.Setup(bagCategory);
        promoBagProposePanel.SetActive(true);
        promoBagProposePanel.GetComponent<UIPromoBagPropose>().OnShow();
    }

    public void RemovePromoBagProposePanel()
    {
        promoBagProposePanel.SetActive(false);
    }

    public void ShowInfoBallsPanel()
    {
        infoBallsPanel.SetActive(true);
        infoBallsPanel.GetComponent<UIInfoBalls>().OnShow();
    }

    public void RemoveInfoBallsPanel()
    {
        infoBallsPanel.SetActive(false);
    }

    public void ShowUpgradeGamePanel(bool skippable, string _title, string _descr, string _bottom_descr, int _amount, bool _isGold = true, int _productIdx = 0)
    {
        upgradeGamePanel.SetActive(true);
        upgradeGamePanel.GetComponent<UIUpgradeGamePanel>().OnShow(skippable, _title, _descr, _bottom_descr, _amount, _isGold, _productIdx);
    }

    public void RemoveUpgradeGamePanel()
    {
        upgradeGamePanel.SetActive(false);
    }

    public void ShowCreditsPanel()
    {
        creditsPanel.SetActive(true);
        creditsPanel.GetComponent<UICredits>().OnShow();
    }

    public void RemoveCreditsPanel()
    {
        creditsPanel.SetActive(false);
    }

    public void ShowLanguagePanel()
    {
        languagePanel.SetActive(true);
        languagePanel.GetComponent<UILanguagePanel>().OnShow();
    }

    public void RemoveLanguagePanel()
    {
        if (languagePanel.activeSelf)
        {
            languagePanel.GetComponent<UILanguagePanel>().OnHide();
            languagePanel.SetActive(false);
        }
    }

    /// <summary>
    /// The cheat panel may never have been created, hence the null check.
    /// </summary>
    public void HideCheatPanel()
    {
        if (cheatPanel != null)
        {
            cheatPanel.SetActive(false);
        }
    }

    public void ShowLeaderboardInfoLeaguePanel()
    {
        leaderboardInfoLeaguePanel.SetActive(true);
        leaderboardInfoLeaguePanel.GetComponent<UILeaderboardInfoLeaguePanel>().OnShow();
    }

    /// <summary>
    /// Both leaderboard info panels are hidden by deactivation alone, without OnHide.
    /// </summary>
    public void RemoveLeaderboardInfoLeaguePanel()
    {
        if (leaderboardInfoLeaguePanel.activeSelf)
        {
            leaderboardInfoLeaguePanel.SetActive(false);
        }
    }

    public void ShowLeaderboardInfoPanel(UILeaderboardPopup.LeaderboardCategories leaderboardCategory)
    {
        leaderboardInfoPanel.SetActive(true);
        leaderboardInfoPanel.GetComponent<UILeaderboardInfoPanel>().OnShow(leaderboardCategory);
    }

    public void RemoveLeaderboardInfoPanel()
    {
        if (leaderboardInfoPanel.activeSelf)
        {
            leaderboardInfoPanel.SetActive(false);
        }
    }

    public void ShowMinigamesPanel()
    {
        minigamesPanel.SetActive(true);
        minigamesPanel.GetComponent<UIMinigamesPanel>().OnShow();
    }

    public void RemoveMinigamesPanel()
    {
        if (minigamesPanel.activeSelf)
        {
            minigamesPanel.GetComponent<UIMinigamesPanel>().OnHide();
            minigamesPanel.SetActive(false);
        }
    }

    public void ShowLeaderboardLastResultsPanel(UILeaderboardPopup.LeaderboardCategories cat)
    {
        leaderboardLastResultsPanel.SetActive(true);
        leaderboardLastResultsPanel.GetComponent<UILeaderboardLastResults>().OnShow(cat);
    }

    public void RemoveLeaderboardLastResultsPanel()
    {
        if (leaderboardLastResultsPanel.activeSelf)
        {
            leaderboardLastResultsPanel.GetComponent<UILeaderboardLastResults>().OnHide();
            leaderboardLastResultsPanel.SetActive(false);
        }
    }

    public void ShowCompetitionPrizePanel(List<soccer.leaderboard_result> leaderboardResults)
    {
        competitionPrizePanel.SetActive(true);
        competitionPrizePanel.GetComponent<UICompetitionPrizePanel>().OnShow(leaderboardResults);
    }

    public void RemoveCompetitionPrizePanel()
    {
        if (competitionPrizePanel.activeSelf)
        {
            competitionPrizePanel.GetComponent<UICompetitionPrizePanel>().OnHide();
            competitionPrizePanel.SetActive(false);
        }
    }

    public void ShowWheelPanel()
    {
        wheelPanel.SetActive(true);
        wheelPanel.GetComponent<UIWheelPanel>().OnShow();
    }

    public void RemoveWheelPanel()
    {
        if (wheelPanel.activeSelf)
        {
            wheelPanel.GetComponent<UIWheelPanel>().OnHide();
            wheelPanel.SetActive(false);
        }
    }

    public void ShowInfoWheelPanel(bool freeSpin)
    {
        infoWheelPanel.SetActive(true);
        infoWheelPanel.GetComponent<UIInfoWheelPanel>().OnShow(freeSpin);
    }

    public void RemoveInfoWheelPanel()
    {
        if (infoWheelPanel.activeSelf)
        {
            infoWheelPanel.GetComponent<UIInfoWheelPanel>().OnHide();
            infoWheelPanel.SetActive(false);
        }
    }

    public void ShowFacebookInviteLoginPanel()
    {
        facebookInviteLoginPanel.SetActive(true);
        facebookInviteLoginPanel.GetComponent<UIFacebookInviteLoginPanel>().OnShow();
    }

    public void RemoveFacebookInviteLoginPanel()
    {
        if (facebookInviteLoginPanel.activeSelf)
        {
            facebookInviteLoginPanel.GetComponent<UIFacebookInviteLoginPanel>().OnHide();
            facebookInviteLoginPanel.SetActive(false);
        }
    }

    public void ShowFacebookInviteRewardPanel(List<soccer.referral_reward_info> friendsInviteRewardList)
    {
        fbInviteRewardPanel.SetActive(true);
        fbInviteRewardPanel.GetComponent<UIFacebookInviteRewardPanel>().OnShow(friendsInviteRewardList);
    }

    public void RemoveFacebookInviteRewardPanel()
    {
        if (fbInviteRewardPanel.activeSelf)
        {
            fbInviteRewardPanel.GetComponent<UIFacebookInviteRewardPanel>().OnHide();
            fbInviteRewardPanel.SetActive(false);
        }
    }

    public void ShowPlayWithFriendsPanel()
    {
        playWithFriendsPanel.SetActive(true);
        playWithFriendsPanel.GetComponent<UIPlayWithFriendsPanel>().OnShow();
    }

    public void RemovePlayWithFriendsPanel()
    {
        if (playWithFriendsPanel.activeSelf)
        {
            playWithFriendsPanel.GetComponent<UIPlayWithFriendsPanel>().OnHide();
            playWithFriendsPanel.SetActive(false);
        }
    }

    public void ShowFriendsInvitePanel(string origin)
    {
        friendsInvitePanel.SetActive(true);
        friendsInvitePanel.GetComponent<UIFriendsInvitePanel>().OnShow(origin);
    }

    public void RemoveFriendsInvitePanel()
    {
        if (friendsInvitePanel.activeSelf)
        {
            friendsInvitePanel.GetComponent<UIFriendsInvitePanel>().OnHide();
            friendsInvitePanel.SetActive(false);
        }
    }

    public void ShowWatchVideoPanel(UIWatchVideoPanel.States state, int prizeAmount = 0)
    {
        SoccerVideoAds.Instance.ResetPortraitOrientation();
    }

    public void RemoveWatchVideoPanel()
    {
        SoccerVideoAds.Instance.ResetPortraitOrientation();
    }

    public void ShowUserInfoPanel(string userId)
    {
        userDataPanel.SetActive(true);
        userDataPanel.GetComponent<UIUserDataPanel>().OnShow(userId);
    }

    /// <summary>
    /// The close signal is sent with the forced flag before the panel is deactivated.
    /// </summary>
    public void RemoveUserInfoPanel(bool forced = false)
    {
        userDataPanel.GetComponent<UIUserDataPanel>().Signal_OnCloseRelease(forced);
        userDataPanel.SetActive(false);
    }

    /// <summary>
    /// Returns whatever user data the panel builds from the bot's information, game type, end
    /// status and tier.
    /// </summary>
    public soccer.user_data ShowUserInfoPanelForBot(soccer.BotRequiredInformations botInfo, GameManager.GameplayTypes gameplayType, ServerConnection.EndGameStatus endGameStatus, TierData tier, soccer.user_data botUserData)
    {
        userDataPanel.SetActive(true);
        return userDataPanel.GetComponent<UIUserDataPanel>().OnShowForBot(botInfo, gameplayType, endGameStatus, tier, botUserData);
    }

    /// <summary>
    /// Signals and deactivates without first checking whether the page is showing.
    /// </summary>
    public void RemoveSpecialEventProgressPage()
    {
        specialEventProgresspage.GetComponent<UISpecialEventProgressPage>().Signal_OnHide();
        specialEventProgresspage.SetActive(false);

    }

    /// <summary>
    /// Prefers the active special event and falls back to the visible one. In either case it finds
    /// the event's end-reward page by its custom tag and opens it in collect mode without a server
    /// request.
    /// </summary>
    public void OnSpecialEventEndReward()
    {
        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            ActiveEventState activeEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent();
            string specialEventPageName = Manager<CustomViewManager>.Get().GetSpecialEventEndRewardPageName(activeEvent.thisEvent.customEventTag);

            if (!string.IsNullOrEmpty(specialEventPageName))
            {
                // The static flags are shared by all end-reward pages and mark the award as
                // received but not yet consumed.
                UIWCEndRewardPage endRewardPage = UIManager.Instance.GetPage(specialEventPageName).GetComponent<UIWCEndRewardPage>();
                endRewardPage.ShowCollect = true;
                UIWCEndRewardPage.SendServerRequest = false;
                UIWCEndRewardPage.AwardReceived = true;
                UIWCEndRewardPage.AwardConsumed = false;

                // When an active event exists, a separate visible event, if any, is also handed to
                // the page.
                if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
                {
                    endRewardPage.SetVisibleEvent(Manager<SpecialEventsManager>.Get().GetVisibleEvent().thisEvent);
                }

                UIManager.Instance.GoToPage(specialEventPageName);
            }
        }else if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
        {
            // In this branch the visible event is both the source of the page name and the event
            // given to the page.
            VisibleEventState activeEvent = Manager<SpecialEventsManager>.Get().GetVisibleEvent();
            string specialEventPageName = Manager<CustomViewManager>.Get().GetSpecialEventEndRewardPageName(activeEvent.thisEvent.customEventTag);

            if (!string.IsNullOrEmpty(specialEventPageName))
            {
                UIWCEndRewardPage endRewardPage = UIManager.Instance.GetPage(specialEventPageName).GetComponent<UIWCEndRewardPage>();
                endRewardPage.ShowCollect = true;
                UIWCEndRewardPage.SendServerRequest = false;
                UIWCEndRewardPage.AwardReceived = true;
                UIWCEndRewardPage.AwardConsumed = false;
                endRewardPage.SetVisibleEvent(activeEvent.thisEvent);


                UIManager.Instance.GoToPage(specialEventPageName);
            }
        }
    }

    public void ShowGiftingPanel()
    {
    }

    public void RemoveGiftingPanel()
    {
    }

    public void ShowSendGiftsPanel(bool requestingGift = false)
    {
        sendGiftsPanel.SetActive(true);
        sendGiftsPanel.GetComponent<UISendGiftsPanel>().OnShow(requestingGift);
    }

    public void RemoveSendGiftsPanel()
    {
        if (sendGiftsPanel.activeSelf)
        {
            sendGiftsPanel.GetComponent<UISendGiftsPanel>().OnHide();
            sendGiftsPanel.SetActive(false);
        }
    }

    public void ShowSkillsPanel(Soccer.Skill skill = null)
    {
        skillsPanel.SetActive(true);
        skillsPanel.GetComponent<UISkillsPanel>().OnShow(skill);
    }

    public void RemoveSkillsPanel()
    {
        if (skillsPanel.activeSelf)
        {
            skillsPanel.GetComponent<UISkillsPanel>().OnHide();
            skillsPanel.SetActive(false);
        }
    }

    public void ShowInfoSkillsPanel(bool isTutorial)
    {
        infoSkillsPanel.SetActive(true);
        infoSkillsPanel.GetComponent<UIInfoSkills>().OnShow(isTutorial);
    }

    public void RemoveInfoSkillsPanel()
    {
        if (infoSkillsPanel.activeSelf)
        {
            infoSkillsPanel.GetComponent<UIInfoSkills>().OnHide();
            infoSkillsPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Opening this panel at step 1 of the timed-bags tutorial advances the tutorial to its next
    /// step.
    /// </summary>
    public void ShowInfoTimedBagPanel(TimedBag bag, UITimedBagItem timeBagItem)
    {

        if (Manager<TutorialManager>.Get().IsInState(typeof(TimedBagsTutorial)) && Manager<TutorialManager>.Get().IsInStep(1))
        {
            Manager<TutorialManager>.Get().Step();
        }

        // Marks the main page as exiting while the panel is open; RemoveInfoTimedBagPanel clears
        // the mark.
        MainPage.exiting = true;
        infoTimedBagPanel.SetActive(true);
        infoTimedBagPanel.GetComponent<UIInfoTimedBagsPanel>().OnShow(bag, timeBagItem);
    }

    public void RemoveInfoTimedBagPanel()
    {
        // At step 2 the tutorial re-enters the timed-bags state and steps again before the panel
        // closes.
        if (Manager<TutorialManager>.Get().IsInState(typeof(TimedBagsTutorial)) && Manager<TutorialManager>.Get().IsInStep(2))
        {
            Manager<TutorialManager>.Get().GoToState(typeof(TimedBagsTutorial));
            Manager<TutorialManager>.Get().Step();
        }

        // Cleared even when the panel was not active.
        MainPage.exiting = false;

        if (infoTimedBagPanel.activeSelf)
        {
            infoTimedBagPanel.GetComponent<UIInfoTimedBagsPanel>().OnHide();
            infoTimedBagPanel.SetActive(false);
        }
    }

    public void ShowShopBagsDescriptionPanel(ProductData data)
    {
        shopBagsDescriptionPanel.SetActive(true);
        shopBagsDescriptionPanel.GetComponent<UIShopBagsDescriptionPanel>().OnShow(data);
    }

    /// <summary>
    /// Ignored while the bags description panel or the open-bag menu is showing, so the two
    /// descriptions never stack.
    /// </summary>
    public void ShowShopBallsDescriptionPanel(int cardIdx)
    {
        if (!shopBagsDescriptionPanel.activeSelf && !OpenBagMenu.gameObject.activeSelf)
        {
            shopBallsDescriptionPanel.SetActive(true);
            shopBallsDescriptionPanel.GetComponent<UIShopBallsDescriptionPanel>().OnShow(cardIdx);
        }
    }

    public void RemoveShopBagsDescriptionPanel()
    {
        if (shopBagsDescriptionPanel.activeSelf)
        {
            shopBagsDescriptionPanel.GetComponent<UIShopBagsDescriptionPanel>().OnHide();
            shopBagsDescriptionPanel.SetActive(false);
        }
    }

    public void RemoveShopBallsDescriptionPanel()
    {
        if (shopBallsDescriptionPanel.activeSelf)
        {
            shopBallsDescriptionPanel.GetComponent<UIShopBallsDescriptionPanel>().OnHide();
            shopBallsDescriptionPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Only restores taps on the 3D career page; no panel is hidden here.
    /// </summary>
    public void RemoveVideoAdsCareerRefillPanel()
    {
        UICareer3DPage.canTap = true;
     }

    /// <summary>
    /// Builds a localized duration by replacing "$" in the templates. With hours it shows hours
    /// and, if not zero, two-digit minutes, and drops seconds. Without hours it shows two-digit
    /// minutes if not zero, then two-digit seconds. For 3725 this gives hour(1) and minute("02");
    /// for 65 it gives minute_single("01") and second("05").
    /// </summary>
    public static string SecondsToTimeString(float time)
    {
        // Negative input is clamped, so anything below zero formats as zero seconds.
        time = Mathf.Max(time, 0.0f);
        int seconds = (Mathf.FloorToInt(time) % 60);
        int minutes = (Mathf.FloorToInt(time / 60));
        // minutes is already an int, so minutes / 60 is integer division and FloorToInt receives
        // whole hours. For 3725 the values are 62 minutes and 1 hour, and then 62 % 60 gives 2
        // minutes.
        int hours = (Mathf.FloorToInt(minutes / 60));

        minutes = minutes % 60;

        string result = string.Empty;

        string locTemp = string.Empty;

        // When minutes are zero, hour-level output has only the hour part followed by a trailing
        // space.
        if (hours > 0)
        {
            locTemp = LocalizationManager.Instance.GetLocaleString("time_hour_text");
            locTemp = locTemp.Replace("$", hours.ToString());
            result += locTemp + " ";

            if (minutes > 0)
            {
                locTemp = LocalizationManager.Instance.GetLocaleString("time_minute_text");
                locTemp = locTemp.Replace("$", minutes > 9 ? minutes.ToString() : "0" + minutes.ToString());
                result += locTemp + " ";
            }
        }
        else
        {
            // In the minutes branch the single-unit minute template is used, not the one used
            // alongside hours.
            if (minutes > 0)
            {
                locTemp = LocalizationManager.Instance.GetLocaleString("time_minute_single_text");
                locTemp = locTemp.Replace("$", minutes > 9 ? minutes.ToString() : "0" + minutes.ToString());
                result += locTemp + " ";
            }

            locTemp = LocalizationManager.Instance.GetLocaleString("time_second_text");
            locTemp = locTemp.Replace("$", seconds > 9 ? seconds.ToString() : "0" + seconds.ToString());

            result += locTemp;
        }

        return result;
    }

    /// <summary>
    /// Unlocalized, unpadded short form. For example 3600 gives "1H", 3605 gives "1H 0MIN" because
    /// the leftover seconds still count, 125 gives "2M 5SEC" and 9 gives "9SEC".
    /// </summary>
    public static string SecondsToTimeStringCapital(float time)
    {
        time = Mathf.Max(time, 0.0f);
        int seconds = (Mathf.FloorToInt(time) % 60);
        int minutes = (Mathf.FloorToInt(time / 60));
        int hours = (Mathf.FloorToInt(minutes / 60));

        minutes = minutes % 60;

        if (hours > 0)
        {
            // Returns hours alone only when both minutes and seconds are zero; any remaining
            // seconds force the minutes part even when it reads 0MIN.
            if (minutes <= 0 && seconds <= 0)
            {
                return hours.ToString() + "H";
            }
            return hours.ToString() + "H " + minutes.ToString() + "MIN";
        
        }
        else
        {
            if (minutes > 0)
            {
                return minutes.ToString() + "M " + seconds.ToString() + "SEC";
            }

            return seconds.ToString() + "SEC";
        }
    }

    /// <summary>
    /// Puts the client into the error state before showing the panel. It clears resumeFromPause,
    /// asks for a match resume if a match is being played, marks the client offline unless the
    /// network is simply unreachable, and stops reconnect attempts from the shop and spin screens.
    /// </summary>
    public void ShowNetworkError(UINetworkError.NetworkErrorTypes networkErrorType)
    {
        ServerConnection.resumeFromPause = false;
        // The resume request is sent while the state is still Playing, before the offline state is
        // written below.
        if (ServerConnection.Instance.CurrentState == ClientState.Playing)
        {
            var Req = new soccer.req();
            Req.type = soccer.req.type_enum.RESUME_MATCH;

            ServerConnection.Instance.SendRequest(Req, GameManager.BotEnabled, true);
        }

        // For NETWORK_NOT_REACHABLE the connection state is left unchanged.
        if (networkErrorType != UINetworkError.NetworkErrorTypes.NETWORK_NOT_REACHABLE)
        {
            ServerConnection.Instance.CurrentState = ClientState.Offline;
        }

        ServerConnection.Instance.keepReconnectionOnShop = false;
        ServerConnection.Instance.keepReconnectionOnSpinAndWin = false;

        // Set statically before activation so the panel's OnShow can read which error to show.
        UINetworkError.NetworkErrorType = networkErrorType;
        networkErrorGo.SetActive(true);
        networkErrorGo.GetComponent<UINetworkError>().OnShow();
    }

    public void RemoveNetworkErrorPanel()
    {
        networkErrorGo.SetActive(false);
    }


    public void ShowFreeCashPopup()
    {
        freeCashGo.SetActive(true);
        freeCashGo.GetComponent<UIFreeCashPopup>().OnShow();
    }

    public void RemoveFreeCashPopup()
    {
        freeCashGo.SetActive(false);
    }
    
    public void ShowTargetAdsNegativeFeedbackPanel()
    {
        targetAdsNegativeFeedbackPanel.gameObject.SetActive(true);
        targetAdsNegativeFeedbackPanel.OnShow();
    }

    public void ShowTargetAdsPanel(bool isRevokingConsent)
    {
        targetAdsPanel.gameObject.SetActive(true);
        targetAdsPanel.OnShow(isRevokingConsent);
    }

    public void ShowPrivacyPolicyPanel(UIPrivacyPolicyPanel.PrivacyPolicyType popupType)
    {
        privacyPolicyPanel.gameObject.SetActive(true);
        privacyPolicyPanel.OnShow(popupType);
    }

    public void RemoveTargetAdsPanel()
    {
        targetAdsPanel.gameObject.GetComponent<UITargetAdsPanel>().OnHide();
        targetAdsPanel.gameObject.SetActive(false);
    }

    public void RemovePrivacyPolicyPanel()
    {
        privacyPolicyPanel.gameObject.GetComponent<UIPrivacyPolicyPanel>().OnHide();
        privacyPolicyPanel.gameObject.SetActive(false);
    }
    
    public void RemoveTargetAdsNegativeFeedbackPanel()
    {
        targetAdsNegativeFeedbackPanel.gameObject.GetComponent<UITargetAdsNegativeFeedbackPanel>().OnHide();
        targetAdsNegativeFeedbackPanel.gameObject.SetActive(false);
    }


    public void ShowMainMorePopup()
    {
        mainMoreGo.SetActive(true);
        mainMoreGo.GetComponent<UIMainMorePopup>().OnShow();
    }

    public void RemoveMainMorePopup()
    {
        mainMoreGo.GetComponent<UIMainMorePopup>().OnHide();
        mainMoreGo.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the maximum from scratch, starting at -1 so an empty list leaves the "no active
    /// panel" value.
    /// </summary>
    private void UpdateMaxParticlesOrderInLayerAllowed()
    {
        this.MaxParticlesOrderInLayerAllowed = -1;

        int maxNoOfPanels = activePanelList.Count;
        for (int i = 0; i < maxNoOfPanels; i++)
        {
            int auxPartOrderinLayerAllowed = this.activePanelList[i].particlesOrderInLayerAllowed;
            if (auxPartOrderinLayerAllowed > this.MaxParticlesOrderInLayerAllowed)
            {
                this.MaxParticlesOrderInLayerAllowed = auxPartOrderinLayerAllowed;
            }
        }
    }

    /// <summary>
    /// Runs before Start, so Instance, the cameras and activePanelList exist when Start calls
    /// RemoveAllPanels and when other objects' Start methods use Instance.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        // The 3D UI camera is a child named "UI3DCamera" under the UIManager and starts disabled.
        UI3DCamera = Manager<UIManager>.Get().transform.Find("UI3DCamera").GetComponent<Camera>();
        UI3DCamera.gameObject.SetActive(false);

        // The backdrop is expected at "RatioAdapter/AlphaBG" under this object; a missing path
        // makes this lookup throw.
        AlphaBG = transform.Find("RatioAdapter/AlphaBG").gameObject;
        AlphaBG.SetActive(false);
        activePanelList = new List<UIPanel>();

        // Caches the particle camera from this object's parent and starts it disabled.
        StartParticleCamera();
    }

    private void Start()
    {
        // Hides every panel so the UI starts with nothing open, regardless of how the scene was
        // saved.
        RemoveAllPanels();

        RttItem.SetActive(false);
        FPSItem.SetActive(false);

        // Subscribes for the lifetime of this object to customization download state changes.
        CustomizationDownloadsManager.Get().OnDownloadStateChanged += CustomizationDownloadsManager_OnDownloadStateChanged;

    }

    /// <summary>
    /// Each frame it runs the achievement checks and refreshes the two sibling-index fields that
    /// other code compares to decide what is in front.
    /// </summary>
    private void Update()
    {
        UpdateAchiesToShow();
        UpdateAchiesToShowFeedbacks();

        // Reset to -1 first so the value reflects only the current frame's front popup.
        SiblingIndexPopup = -1;
        if (UIManager.Instance.FrontPopup != null)
        {
            SiblingIndexPopup = UIManager.Instance.FrontPopup.transform.GetSiblingIndex();
        }

        SiblingIndexPanel = -1;
        if (Instance.IsPanelActive())
        {
            for (int i = 0; i < Instance.activePanelList.Count; ++i)
            {
                UIPanel thePanel = Instance.activePanelList[i];

                // Panels flagged with avoidParticlesCheck do not count toward the front-panel
                // index.
                if (thePanel.avoidParticlesCheck == false)
                {
                    SiblingIndexPanel = Mathf.Max(SiblingIndexPanel, thePanel.transform.GetSiblingIndex());
                }
            }
        }

    }

    protected Camera particleCamera;
    /// <summary>
    /// Intended state of the particle camera; pausing hides the camera without changing it, so
    /// unpausing can restore the earlier state.
    /// </summary>
    protected bool particleCameraActive;

    /// <summary>
    /// Called from Awake to find "UIParticleCamera" among the parent's children and leave it
    /// disabled.
    /// </summary>
    public void StartParticleCamera()
    {
        particleCamera = transform.parent.Find("UIParticleCamera").GetComponent<Camera>();
        particleCamera.gameObject.SetActive(false);
        particleCameraActive = false;
    }

    public void ActivateParticleCamera()
    {
        particleCamera.gameObject.SetActive(true);
        particleCameraActive = true;
    }

    public void DeActivateParticleCamera()
    {
        particleCamera.gameObject.SetActive(false);
        particleCameraActive = false;
    }

    /// <summary>
    /// Only hides the camera when it is meant to be on, and leaves particleCameraActive set so
    /// UnpauseParticleCamera can bring it back.
    /// </summary>
    public void PauseParticleCamera()
    {
        if (particleCameraActive)
        {
            particleCamera.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A camera that was never activated stays off after unpausing.
    /// </summary>
    public void UnpauseParticleCamera()
    {
        if (particleCameraActive)
        {
            particleCamera.gameObject.SetActive(true);
        }
    }


    public void RemoveMatchScoreNotice()
    {
    }

    /// <summary>
    /// First lets each active panel handle "OnForcedRemove" (receivers are optional), then
    /// broadcasts "UpdateInterface" through the UIManager hierarchy, then hides everything.
    /// </summary>
    public void RemoveAllPanelsForChallenge()
    {
        int panelCount = activePanelList.Count;
        // The count is taken once before the loop starts.
        for (int i = 0; i < panelCount; i++)
        {
            UIPanel panel = activePanelList[i];
            panel.gameObject.SendMessage("OnForcedRemove", SendMessageOptions.DontRequireReceiver);
        }

        UIManager.Instance.BroadcastMessage("UpdateInterface", SendMessageOptions.DontRequireReceiver);
        RemoveAllPanels();
    }

    /// <summary>
    /// Most panels are simply deactivated without OnHide. The exceptions are the cup presentation,
    /// which is force-hidden, the privacy policy panel, which goes through its Remove method, and
    /// the promo panels, which are unloaded through their managers.
    /// </summary>
    public void RemoveAllPanels()
    {
        mainMoreGo.SetActive(false);

        AchievementsPanel.gameObject.SetActive(false);

        waitConnectionPanelGo.SetActive(false);

        continuePlayPanel.SetActive(false);

        infoSingleStatPanel.SetActive(false);

        waitingPanelGo.SetActive(false);

        waitingMiniPanelGo.SetActive(false);

        acquisitionFeedbackGo.SetActive(false);

        acquisitionPackFeedbackGo.SetActive(false);
        
        feedbackNegativeMessageGo.SetActive(false);

        feedbackMessageGo.SetActive(false);

        networkErrorGo.SetActive(false);

        freeCashGo.SetActive(false);

        dailyBonusPanel.SetActive(false);

        promoBagProposePanel.SetActive(false);

        infoBallsPanel.SetActive(false);

        ballsBonusPanel.SetActive(false);

        upgradeGamePanel.SetActive(false);

        creditsPanel.SetActive(false);

        languagePanel.SetActive(false);

        leaderboardInfoLeaguePanel.SetActive(false);

        leaderboardInfoPanel.SetActive(false);

        leaderboardLastResultsPanel.SetActive(false);

        competitionPrizePanel.SetActive(false);

        wheelPanel.SetActive(false);

        infoWheelPanel.SetActive(false);

        playWithFriendsPanel.SetActive(false);

        friendsInvitePanel.SetActive(false);

        // This sets the visibility of the button...
        SoccerFacebook.Instance.HideFBLikeButton();

        facebookInviteLoginPanel.SetActive(false);

        fbInviteRewardPanel.SetActive(false);

        sendGiftsPanel.SetActive(false);

        skillsPanel.SetActive(false);

        infoSkillsPanel.SetActive(false);

        careerTierPanel.SetActive(false);

        careerRefillPanel.SetActive(false);

        ballsPanel.SetActive(false);

        infoTimedBagPanel.SetActive(false);

        shopBagsDescriptionPanel.SetActive(false);

        shopBallsDescriptionPanel.SetActive(false);

        prizeAcquiredPanel.SetActive(false);

        UserProfilePanel.gameObject.SetActive(false);

        // Called unconditionally, so the cup panel's OnHide(true) runs even when the panel is not
        // active.
        CupPresentationPanel.OnHide(true);


        RemoveMatchScoreNotice();

        // Runs the privacy panel's OnHide before it is deactivated.
        RemovePrivacyPolicyPanel();

        if (mainMoreGo != null && mainMoreGo.activeInHierarchy)
        {
            RemoveMainMorePopup();
        }

        // SoccerPromotions may not exist yet, so it is checked for null, whereas
        // PromoManager.Instance is used directly.
        SoccerPromotions promotionsInstance = SoccerPromotions.Instance;
        if (promotionsInstance != null)
        {
            promotionsInstance.UnloadAllPromoPanel();
        }

        PromoManager.Instance.RemoveAllPromoPanels();

    }

    /// <summary>
    /// Tears down the panels and pages that depend on the server when the game goes offline,
    /// force-closes the profile, user info, cup and reward pages, and finally clears the popup
    /// stack.
    /// </summary>
    public void RemovePanelsOfflineMode()
    {
        RemoveWaitingMiniPanel();
        RemoveWaitConnectionPanel();
        RemoveWheelPanel();
        RemoveGiftingPanel();
        RemoveSkillsPanel();
        RemoveContinuePlayPanel();
        RemoveInfoSingleStatPanel();
        RemoveBallsPanel();
        RemoveBallsBonusPanel();
        RemoveInfoTimedBagPanel();
        RemoveShopBagsDescriptionPanel();
        RemoveCareerRefillPanel();
        RemoveAchievementsMenu();

        RemoveUserProfile(true);
        RemoveUserInfoPanel(true);
        RemoveCupPresentation(true);
        RemoveSpecialEventProgressPage();

        ForceRewardPageClosing();
        ForceMatchMakingPageClosing();


        if (mainMoreGo != null && mainMoreGo.activeInHierarchy)
        {
            RemoveMainMorePopup();
        }

        RemoveAllForSpecialEvents();

        if (specialEventEnterPopup.gameObject.activeInHierarchy)
        {
            specialEventEnterPopup.ForceClosing();
        }
        // Clearing the popup stack last removes whatever popups the earlier steps left open.
        UIManager.Instance.ClearPopups();
    }

    /// <summary>
    /// Wider teardown for a lost connection, covering promos and feedback popups as well. Only when
    /// forced does it also remove the wheel panel and clear the popup stack.
    /// </summary>
    public void RemovePanelsConnectionLost(bool forced)
    {
        RemoveFreeCashPopup();
        RemovePromoBagProposePanel();
        RemoveWaitingMiniPanel();

        // A waiting panel shown for an in-app purchase in progress stays visible.
        if (!SoccerInApps.Instance.PurchaseIsInProgress)
        {
            RemoveWaitingPanel();
        }

        RemoveFeedbackNegativeMessage();
        RemoveFeedbackMessage();
        RemovePrizeAcquiredPanel();
        RemoveAcquisitionFeedback();
        RemoveWatchVideoPanel();
        RemoveCompetitionPrizePanel();
        RemoveUserInfoPanel(true);
        RemoveFriendsInvitePanel();
        RemoveFacebookInviteLoginPanel();
        RemoveFacebookInviteRewardPanel();
        RemoveCareerTierPanel();
        RemoveContinuePlayPanel();
        RemoveInfoSingleStatPanel();
        RemoveBallsPanel();
        RemoveBallsBonusPanel();
        RemoveInfoTimedBagPanel();
        RemoveShopBagsDescriptionPanel();
        RemoveCareerRefillPanel();
        RemoveAchievementsMenu();

        RemoveUserProfile(true);
        RemoveCupPresentation(true);

        RemoveVideoAdsCareerRefillPanel();

        RemoveSpecialEventProgressPage();



        ForceRewardPageClosing();
        ForceMatchMakingPageClosing();


        upgradeGamePanel.SetActive(false);
        RemoveAllForSpecialEvents();

        if (mainMoreGo != null
            && mainMoreGo.activeInHierarchy)
        {
            RemoveMainMorePopup();
        }

        if (specialEventEnterPopup.gameObject.activeInHierarchy)
        {
            specialEventEnterPopup.ForceClosing();
        }

        // Without forced, the wheel panel and queued popups survive the disconnect.
        if (forced)
        {
            RemoveWheelPanel();
            UIManager.Instance.ClearPopups();
        }

        RemovePlayWithFriendsPanel();

        SoccerPromotions promotionsInstance = SoccerPromotions.Instance;
        if (promotionsInstance != null)
        {
            promotionsInstance.UnloadAllPromoPanel();
        }

        PromoManager.Instance.RemoveAllPromoPanels();
        RemoveSkillsPanel();

    }

    /// <summary>
    /// Only an active event's custom views are hidden. Its tag names every custom page and popup,
    /// and each is deactivated directly.
    /// </summary>
    private void RemoveAllForSpecialEvents()
    {
        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            string eventTag = Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag;
            List<string> customPageNames = Manager<CustomViewManager>.Get().GetAllPagesNames(eventTag);
            // A null list means the tag has no custom pages of that kind, so that step is skipped.
            if (customPageNames != null)
            {
                foreach (string customPageName in customPageNames)
                {
                    Manager<UIManager>.Get().GetPage(customPageName).gameObject.SetActive(false);
                }
            }
            List<string> customPopupNames = Manager<CustomViewManager>.Get().GetAllPopupNames(eventTag);
            if (customPopupNames != null)
            {
                foreach (string customPageName in customPopupNames)
                {
                    Manager<UIManager>.Get().GetPopup(customPageName).gameObject.SetActive(false);
                }
            }
        }
    }


    /// <summary>
    /// True only when the panel is registered as active and is also the front panel when input
    /// capability is ignored.
    /// </summary>
    public bool IsPanelInForeground(UIPanel panel)
    {
        return this.activePanelList.Contains(panel) && GetFrontPanel(false) == panel;
    }

    /// <summary>
    /// Tiers whose image bundles are still pending; the top entry is the one
    /// UpdateTierImagesDownload checks.
    /// </summary>
    private Stack<TierData> tierDataImagesDownloadStack;

    /// <summary>
    /// Stays false until the asset-bundle manifest is ready and the stack is built;
    /// OnConfigDataParsed sets it back to false.
    /// </summary>
    private bool tierImagesDownloadStarted = false;

    /// <summary>
    /// Starts a download for each tier that has an image bundle name other than empty or "none",
    /// and pushes that tier so it can be tracked until its bundle loads.
    /// </summary>
    private void StartTierImagesDownload()
    {
        tierDataImagesDownloadStack = new Stack<TierData>();

        var tiersData = ConfigurationManager.Instance.tiersData;
        foreach (var kvp in tiersData)
        {
            if (!string.IsNullOrEmpty(kvp.Value.imagesBundleName) && kvp.Value.imagesBundleName != "none")
            {
                tierDataImagesDownloadStack.Push(kvp.Value);

                kvp.Value.BeginDownloadImages();
            }
        }

        tierImagesDownloadStarted = true;
    }

    /// <summary>
    /// Until the manifest is initialized, each call only retries starting the downloads. After that
    /// it checks the top pending tier up to once per remaining entry.
    /// </summary>
    private void UpdateTierImagesDownload()
    {
        if (!tierImagesDownloadStarted)
        {
            // Starting the downloads and checking them never happen in the same call, because this
            // branch always returns.
            if (AssetBundles2.AssetBundleManager2.IsInitialized(DownloadsManager.kManifestName))
            {
                StartTierImagesDownload();
            }
            return;
        }

        if (tierDataImagesDownloadStack == null)
        {
            return;
        }

        int stack_size = tierDataImagesDownloadStack.Count;
        if (stack_size == 0)
        {
            return;
        }

        // Each iteration checks only the top of the stack. With three pending tiers whose top has
        // loaded, the first pass pops it and the next pass checks the following tier. If the top
        // is still downloading, every pass rechecks that same tier.
        for (int i = stack_size - 1; i >= 0; i--)
        {
            var tierData = tierDataImagesDownloadStack.Peek();

            string errorString = string.Empty;
            // On a bundle error the tier's download is reset and restarted, but only when the
            // device reports some network reachability; offline, the failed entry stays on top.
            if (AssetBundles2.AssetBundleManager2.GetAssetBundleError(DownloadsManager.kManifestName,
                tierData.imagesBundleName, out errorString))
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    tierData.ResetDownloadImages();
                    tierData.BeginDownloadImages();
                }
            }
            else if (AssetBundles2.AssetBundleManager2.IsAssetBundleLoaded(DownloadsManager.kManifestName,
                tierData.imagesBundleName))
            {
                // A loaded bundle is handed to its tier before the tier is popped.
                AssetBundle bundle = AssetBundles2.AssetBundleManager2.GetLoadedAssetBundle(DownloadsManager.kManifestName,
                    tierData.imagesBundleName, out errorString);

                // If the loaded bundle comes back null, the tier stays on the stack and is checked
                // again on a later pass.
                if (bundle != null)
                {
                    tierData.FinishDownloadImages(bundle);

                    //Remove from download queue...
                    tierDataImagesDownloadStack.Pop();
                }
            }
        }
    }

    private void CustomizationDownloadsManager_OnDownloadStateChanged(object sender, AssetBundleDownloadsManager.OnDownloadStateChangedEventArgs e)
    {
    }
}
