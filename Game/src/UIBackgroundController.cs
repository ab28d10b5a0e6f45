/*
 * Drives the off-game menu background, logo and page-specific elements through a finite state
 * machine. Awake registers an enter, exec and exit handler per menu state, Start selects None, and
 * LateUpdate advances the machine. Enter handlers toggle objects and start time-based fades of the
 * background colour or logo alpha. The matching exec handlers advance those fades using
 * TimeManager.time. The static Instance points at the last component to run Awake. Separate
 * methods pause or resume the background camera and hide or restore the background for frame-rate
 * purposes.
 */
using UnityEngine;
using UnityEngine.UI;
using DALTETEC.Core;

public class UIBackgroundController : MonoBehaviour
{
    public static UIBackgroundController Instance = null;
    
    public GameObject background;
    public GameObject backgroundBags;
    public CanvasGroup logoCanvasGroup;
    public GameObject ScrollPlayerArea;

    public GameObject rewardElementsGO;
    public GameObject matchmakingElementsGO;
    public GameObject hubElementsGO;

    // Background components cached
    CanvasGroup backgroundCanvas;
    Image backgroundImage;

    /// <summary>
    /// Shared by every state handler. Its time source is assigned in Awake before any state is
    /// registered.
    /// </summary>
    FSMObject<UIBackgroundController, States> fsm;

    // Background interpolation
    Camera bgCamera;
    float interpBgColorStartTime;
    float interpBgColorDuration;
    Color interpBgColorStartValue;
    Color interpBgColorFinalValue;

    // Logo interpolation
    float interpLogoAlphaStartTime;
    float interpLogoAlphaDuration;
    float interpLogoAlphaStartValue;
    float interpLogoAlphaFinalValue;

    bool logoWasActive;

    /// <summary>
    /// The setter skips the assignment when the value equals the current state, so asking for the
    /// current page again leaves the machine as it is.
    /// </summary>
    public States State
    {
        get { return fsm.State; }
        set
        {
            if (value != fsm.State)
                fsm.State = value;
        }
    }

    /// <summary>
    /// The camera is looked up lazily from the Canvas's world camera and cached. A canvas without
    /// one makes this and PauseRendering do nothing.
    /// </summary>
    public void ResumeRendering()
    {
        if (bgCamera == null)
            bgCamera = GetComponent<Canvas>().worldCamera;
        if (bgCamera != null)
            bgCamera.enabled = true;
    }

    public void PauseRendering()
    {
        if (bgCamera == null)
            bgCamera = GetComponent<Canvas>().worldCamera;
        if (bgCamera != null)
            bgCamera.enabled = false;
    }

    public void DisableElementsForFPS()
    {
        background.SetActive(false);
        logoCanvasGroup.gameObject.SetActive(false);
    }

    public void ReEnableElementsForFPS()
    {
        background.SetActive(true);
        logoCanvasGroup.gameObject.SetActive(true);
    }
    public void ExitGameModeMenu()
    {

    }

    public void HideGameModeMenu()
    {
        UIRoot.InputsEnabled = true;
    }

    public void EnterGameModeMenu()
    {
        UIRoot.InputsEnabled = true;
    }

    public void Signal_OnSwipePlayerStart()
    {
    }

    public void Signal_OnSwipePlayerEnd()
    {
    }

    /// <summary>
    /// Without an Image on the background only alpha is faded, through the CanvasGroup, so the
    /// start colour is black carrying the current group alpha.
    /// </summary>
    void StartBgColorInterp(Color endColor, float duration)
    {
        interpBgColorStartTime = TimeManager.time;
        if (backgroundImage == null)
            interpBgColorStartValue = new Color(0, 0, 0, backgroundCanvas.alpha);
        else
            interpBgColorStartValue = backgroundImage.color;
        interpBgColorFinalValue = endColor;
        interpBgColorDuration = duration;

        // Applies the first step immediately, so the starting value is in place during the same
        // frame.
        UpdateBgColorInterp();
    }

    void UpdateBgColorInterp()
    {
        // A start time of -1 marks the fade as finished; any positive start time marks it as
        // running.
        if (interpBgColorStartTime > 0)
        {
            // Linear blend clamped to [0,1]. Example: alpha from 0.2 to 1 over 0.5 s, checked 0.25
            // s after the start, gives t 0.5 and alpha 0.6.
            float t = Mathf.Clamp01((TimeManager.time - interpBgColorStartTime) / interpBgColorDuration);
            Color newColor = interpBgColorStartValue + (interpBgColorFinalValue - interpBgColorStartValue) * t;
            if (backgroundImage == null)
                backgroundCanvas.alpha = newColor.a;
            else
                backgroundImage.color = newColor;
            if (t >= 1)
                interpBgColorStartTime = -1;
        }
    }

    /// <summary>
    /// Same start/update pattern as the background fade, applied to the logo group's alpha.
    /// </summary>
    void StartLogoColorInterp(float endAlpha, float duration)
    {
        interpLogoAlphaStartTime = TimeManager.time;
        interpLogoAlphaStartValue = logoCanvasGroup.alpha;
        interpLogoAlphaFinalValue = endAlpha;
        interpLogoAlphaDuration = duration;

        UpdateLogoColorInterp();
    }

    void UpdateLogoColorInterp()
    {
        if (interpLogoAlphaStartTime > 0)
        {
            float t = Mathf.Clamp01((TimeManager.time - interpLogoAlphaStartTime) / interpLogoAlphaDuration);
            logoCanvasGroup.alpha = interpLogoAlphaStartValue + (interpLogoAlphaFinalValue - interpLogoAlphaStartValue) * t;
            // Clamped again so the logo alpha stays within [0,1] whatever the start and end values
            // are.
            logoCanvasGroup.alpha = Mathf.Clamp01(logoCanvasGroup.alpha);
            if (t >= 1)
                interpLogoAlphaStartTime = -1;
        }
    }

    // ------------------------------------------------------------------------------------------------
    // Offgame Main Page interpolation

    public void OnOffgameMainPageEnter(UIBackgroundController self, float fTime)
    {
        background.SetActive(true);
        logoCanvasGroup.gameObject.SetActive(true);
        StartBgColorInterp(new Color(1, 1, 1, 1), 0.5f);
        // The logo is set straight to full alpha rather than faded, and this state's exec handler
        // never advances a logo fade.
        logoCanvasGroup.alpha = 1;
    }

    public void OnOffgameMainPageExec(UIBackgroundController self, float fTime)
    {
        UpdateBgColorInterp();
    }

    public void OnOffgameMainPageExit(UIBackgroundController self, float fTime)
    {
    }

    // ------------------------------------------------------------------------------------------------
    // Offgame Customize Page interpolation

    public void OnOffgameCustomizePageEnter(UIBackgroundController self, float fTime)
    {
        background.SetActive(true);
        logoCanvasGroup.gameObject.SetActive(true);
        StartBgColorInterp(new Color(1, 1, 1, 1), 0.5f);
        StartLogoColorInterp(0.0f, 0);
    }

    public void OnOffgameCustomizePageExec(UIBackgroundController self, float fTime)
    {
        UpdateBgColorInterp();
        UpdateLogoColorInterp();
    }

    public void OnOffgameCustomizePageExit(UIBackgroundController self, float fTime)
    {
    }

    public void OnOffgameOtherPageEnter(UIBackgroundController self, float fTime)
    {
        background.SetActive(true);
        logoCanvasGroup.gameObject.SetActive(true);
        StartBgColorInterp(new Color(1, 1, 1, 1), 0.5f);
        StartLogoColorInterp(0.0f, 0);
    }

    public void OnOffgameOtherPageExec(UIBackgroundController self, float fTime)
    {
        UpdateBgColorInterp();
        UpdateLogoColorInterp();
    }

    public void OnOffgameOtherPageExit(UIBackgroundController self, float fTime)
    {
    }

    // ------------------------------------------------------------------------------------------------
    // Offgame Challenge Tiers Page interpolation
    
    public void OnOffgameChallengeTiersPageEnter(UIBackgroundController self, float fTime)
    {
        // Remembers whether the logo was visible, so the exit handler can restore it after this
        // page forces it on at alpha zero.
        logoWasActive = logoCanvasGroup.gameObject.activeInHierarchy;
        background.SetActive(true);
        logoCanvasGroup.gameObject.SetActive(true);
        logoCanvasGroup.alpha = 0;
        StartBgColorInterp(new Color(1, 1, 1, 1), 0.5f);
        StartLogoColorInterp(0.0f, 0);
    }

    public void OnOffgameChallengeTiersPageExec(UIBackgroundController self, float fTime)
    {
        UpdateBgColorInterp();
        UpdateLogoColorInterp();
    }

    public void OnOffgameChallengeTiersPageExit(UIBackgroundController self, float fTime)
    {
        logoCanvasGroup.gameObject.SetActive(logoWasActive);
    }
    
    // ------------------------------------------------------------------------------------------------
    // Offgame Open Bag Page interpolation

    public void OnOffgameOpenBagPageEnter(UIBackgroundController self, float fTime)
    {
        // The regular background is swapped for the bags background; the exit handler swaps them
        // back.
        background.SetActive(false);
        backgroundBags.SetActive(true);
        logoCanvasGroup.gameObject.SetActive(true);
        logoCanvasGroup.alpha = 0;
        StartBgColorInterp(new Color(1, 1, 1, 1), 0.5f);
        StartLogoColorInterp(0.0f, 0);
    }

    public void OnOffgameOpenBagPageExec(UIBackgroundController self, float fTime)
    {
        UpdateBgColorInterp();
        UpdateLogoColorInterp();
    }

    public void OnOffgameOpenBagPageExit(UIBackgroundController self, float fTime)
    {
        backgroundBags.SetActive(false);
        background.SetActive(true);
    }

    // ------------------------------------------------------------------------------------------------
    // Offgame Hub Page interpolation

    public void OnOffgameHubPageEnter(UIBackgroundController self, float fTime)
    {
        // Shows the hub elements and hides the logo. The exit handler hides the hub elements again
        // but does not re-enable the logo.
        hubElementsGO.SetActive(true);
        logoCanvasGroup.gameObject.SetActive(false);
    }

    public void OnOffgameHubPageExec(UIBackgroundController self, float fTime)
    {

    }

    public void OnOffgameHubPageExit(UIBackgroundController self, float fTime)
    {
        hubElementsGO.SetActive(false);
    }

    // ------------------------------------------------------------------------------------------------
    // PlayWithFriendsPage interpolation

    public void OnPlayWithFriendsPageEnter(UIBackgroundController self, float fTime)
    {

    }

    public void OnPlayWithFriendsPageExec(UIBackgroundController self, float fTime)
    {

    }

    public void OnPlayWithFriendsPageExit(UIBackgroundController self, float fTime)
    {

    }

    /// <summary>
    /// No-op handler used where a state needs a callback but has nothing to do.
    /// </summary>
    void VoidFun(UIBackgroundController self, float fTime) { }

    void OnOffgameHideAllEnter(UIBackgroundController self, float fTime)
    {
        background.SetActive(false);
        logoCanvasGroup.gameObject.SetActive(false);
    }

    public void OnHubPageGoalkeeperRelease()
    {
        // Forwards a goalkeeper kit tap to the hub page with the goalkeeper slot; the striker
        // version below does the same for the striker slot.
        UIRoot.Instance.HubPage.Signal_OnKitsRelease(UICustomizePage.SlotEnum.goalkeaper);
    }

    public void OnHubPageStrikerRelease()
    {
        UIRoot.Instance.HubPage.Signal_OnKitsRelease(UICustomizePage.SlotEnum.striker);
    }

    /// <summary>
    /// Components are cached and the matchmaking and hub elements hidden before any state is
    /// entered. The FSM needs the handlers registered here before Start sets the first state.
    /// </summary>
    void Awake()
    {
        Instance = this;
        
        backgroundImage = background.GetComponent<Image>();
        backgroundCanvas = background.GetComponent<CanvasGroup>();

        matchmakingElementsGO.SetActive(false);
        hubElementsGO.SetActive(false);

        fsm.timeSource = TimeManager.Instance.MasterSource;

        // Offgame states
        fsm.AddState(States.None,
            OnOffgameHideAllEnter, VoidFun, null, VoidFun);
        fsm.AddState(States.Offgame_MainPage,
            OnOffgameMainPageEnter, OnOffgameMainPageExec, null, OnOffgameMainPageExit);
        fsm.AddState(States.Offgame_CustomizePage,
            OnOffgameCustomizePageEnter, OnOffgameCustomizePageExec, null, OnOffgameCustomizePageExit);
        fsm.AddState(States.Offgame_OtherPage,
            OnOffgameOtherPageEnter, OnOffgameOtherPageExec, null, OnOffgameOtherPageExit);
        fsm.AddState(States.Offgame_OpenBagPage,
            OnOffgameOpenBagPageEnter, OnOffgameOpenBagPageExec, null, OnOffgameOpenBagPageExit);
        fsm.AddState(States.Offgame_HubPage,
            OnOffgameHubPageEnter, OnOffgameHubPageExec, null, OnOffgameHubPageExit);
        fsm.AddState(States.Offgame_PlayWithFriendsPage,
            OnPlayWithFriendsPageEnter, OnPlayWithFriendsPageExec, null, OnPlayWithFriendsPageExit);
        fsm.AddState(States.Offgame_ChallengeTiersPage,
            OnOffgameChallengeTiersPageEnter, OnOffgameChallengeTiersPageExec, null, OnOffgameChallengeTiersPageExit);
        // The character page is registered with no handlers at all, so entering it leaves every
        // object exactly as the previous state left it.
        fsm.AddState(States.Offgame_CharacterPage,
            null, null, null, null);
    }

    // ------------------------------------------------------------------------------------------------
    // Common Logic
    void Start()
    {
        // None's enter handler hides background and logo until a page selects another state.
        fsm.State = States.None;
    }

    void LateUpdate()
    {
        // Ticked in LateUpdate, so it runs after the frame's Update calls.
        fsm.Update();
    }

    public enum States
    {
        None,
        Offgame_MainPage,
        Offgame_OtherPage,
        Offgame_CustomizePage,
        Offgame_OpenBagPage,
        Offgame_HubPage,
        Offgame_ChallengeTiersPage,
        Offgame_CharacterPage,
        Offgame_PlayWithFriendsPage,
    }
}
