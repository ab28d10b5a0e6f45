/*
 * Drives the waiting screen shown after a special event session ends and before results can be
 * collected. On show it rebinds to the current active event and styles the page from the event's
 * data asset and extra-data package. It fills in the player's avatar, flag, country and winnings,
 * then starts a countdown. The countdown is the seconds left in the session plus a random delay
 * kept in PlayerPrefs, so reopening the page reuses the same delay. When the counter fires, inputs
 * are locked and the out animation plays; its end handler moves to the event's custom end reward
 * page or to the main page. Back release clears spawned effects and the cached cup data before
 * returning to the main page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using StateManagement;
using UnityEngine;
using UnityEngine.UI;

public class UIWCBufferRewardPage : MonoBehaviour
{
    /// <summary>
    /// Flag and localized country name for one of the leading slots; the array below is sized for
    /// three entries.
    /// </summary>
    [Serializable] private struct Top3Info
    {
        public Image flag;
        public LocalizedText countryName;
    }

    /// <summary>
    /// Maps a country code to the gradient used to colour the downfall particles when that country
    /// wins.
    /// </summary>
    [Serializable] private struct CountryColors
    {
        public string countryCode;
        public Gradient colors;
    }

    #region Configurable Data
    [Header("Particle Effects")]
    public ParticleSystem fireworksEffect;
    public ParticleSystem downfallWithFireworksEffect;
    public ParticleSystem downfallEffect;
    /// <summary>
    /// fireworksPlaceholder is also the parent of the downfall instance spawned in StartDownfall.
    /// </summary>
    public Transform      fireworksPlaceholder;
    public Transform      downfallPlaceholder;

    /// <summary>
    /// Read by StartDownfall, which takes the first entry as the fallback gradient, so the list
    /// needs at least one entry whenever the downfall effect is set.
    /// </summary>
    [SerializeField]
    private List<CountryColors> countryColors;

    [Header("Top panel Section")]
    public Transform     currencyBarPlaceholder;
    public LocalizedText eventName;
    public LocalizedText endLabel;
    public Image[]       logoBgs;
    public Transform     uiParticlePlaceHolder;

    [Header("Content")]
    public Image         logo;
    public Image         logoSmall;
    public GameObject    logoContainer;
    public GameObject    logoSmallContainer;
    public GameObject    topEmptySpace;
    public UICustomVerticalGroup verticalGroup;
    public UIElasticInAndOut     inAndOutAnimation;
    [SerializeField]
    private Image        bannerImage;

    [Header("Top 3 Section")]
    [SerializeField]
    private Top3Info[] top3Info = new Top3Info[3];

    [Header("Profile Section")]
    public Text        countryRank;
    public Image       userFlag;
    public LocalizedText userCountry;
    public Image       userAvatar;
    public Text        userRank;
    public Text        userPoints;
    public GameObject  loadingAvatar;

    public GameObject noContribution;
    public GameObject yesContribution;

    #endregion

    #region Code Related Data
    /// <summary>
    /// PlayerPrefs key holding the random extra wait in seconds; a stored value above zero is
    /// reused instead of rolling a new one.
    /// </summary>
    public static string RANDOM_TIMER_PREF_NAME = "wc_rand_secs_";
    #endregion

    #region Members
    public static bool SendServerRequest = false;
    /// <summary>
    /// Read once per show to pick the Starting or Idle animation, then reset to true, so setting it
    /// false skips the entrance only for the next show.
    /// </summary>
    public static bool AnimateEntrance   = true;

    public bool ShowCollect = false;

    public Animator            anim;
    public UIElasticInAndOut   btBackAnimation;
    public GameObject          rootGo;
    public GameObject          loadingGO;
    public MinutesCounter      minutesCounter;

    /// <summary>
    /// Event whose update and end handlers are subscribed; compared on each show to detect a switch
    /// to a different event.
    /// </summary>
    private ActiveEventState activeEvent;
    private SpecialEventDataSO so;
    /// <summary>
    /// Guards against subscribing the handlers twice; cleared together with setupedUi and so when
    /// the active event changes.
    /// </summary>
    private bool               registered  = false;
    private bool               setupedUi   = false;
    /// <summary>
    /// Latest requested avatar URL; avatar callbacks for any other URL are ignored, so a late reply
    /// cannot overwrite a newer request.
    /// </summary>
    private string             avatarUrl;
    private bool               isGuest;
    private ParticleSystem     collectFx   = null;
    private int                prizeAmount = 0;

    private ParticleSystem     fireworksDownfallRef = null;
    private ParticleSystem     downfallRef          = null;
    /// <summary>
    /// Event whose name and data the page shows; kept across shows and cleared only when it
    /// belonged to the replaced active event.
    /// </summary>
    private SpecialEventDescription visibleEvent;

    private bool  isCash;
    private string winningCountry;
    #endregion

    #region EventHandlers
    public void OnEventUpdate(object sender, EventArgs e)
    {
    }
    #endregion

    #region Inherited API
    /// <summary>
    /// Subscribed for the component's lifetime; OnDisable stops the counter but keeps the
    /// subscription, and the handler itself checks that the page is active.
    /// </summary>
    private void Start()
    {
        minutesCounter.Driiin += MinutesCounter_Driiin;
    }

    /// <summary>
    /// Resolves activeEvent, so and visibleEvent first, because every later setup step in this
    /// method reads them.
    /// </summary>
    protected void Signal_OnShow(UIPage page)
    {
        Manager<WclManager>.Get().ToggleUpdateGraphic(true, false);

        bool hasEvent = Manager<SpecialEventsManager>.Get().HasActiveEvent();

        // A different active event invalidates the previous bindings: the old handlers are removed
        // so they no longer reach this page, and the styling and registration flags are reset so
        // both are redone below.
        if (hasEvent && Manager<SpecialEventsManager>.Get().GetActiveEvent(false) != activeEvent)
        {
            if (activeEvent != null)
            {
                activeEvent.OnEventStateUpdated -= OnEventUpdate;
                activeEvent.OnEventEnd          -= OnEventEnd;
                if (visibleEvent == activeEvent.thisEvent)
                {
                    visibleEvent = null;
                }
            }
            setupedUi  = false;
            registered = false;
            so         = null;
        }

        Manager<AppStateManager>.Get().ChangeState(State.SpecialEventEndBufferPage, "CanCollect");

        if (AnimateEntrance)
        {
            anim.Play("Starting");

            GameAudioManager.Instance.PlaySoundDelayed("menu_big_panel_close", 0.2f);
        }
        else
        {
            anim.Play("Idle");
        }
        UIBackgroundController.Instance.logoCanvasGroup.gameObject.SetActive(false);

        if (hasEvent)
        {
            activeEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent(false);
            so          = Manager<SpecialEventsManager>.Get().GetEventRamData(activeEvent.thisEventId, null).data;

            // Keeps an event set earlier through SetVisibleEvent and falls back to the active
            // event only when none was set.
            if (visibleEvent == null)
            {
                visibleEvent = activeEvent.thisEvent;
            }

            int randomTime = PlayerPrefs.GetInt(RANDOM_TIMER_PREF_NAME, 0);

            // A new wait is rolled only when none is stored. Range on ints excludes the upper
            // bound, and the bounds are raised to at least 30 and 31: configured 60 and 120 give
            // 60 to 119 seconds, while 10 and 20 always give 30.
            if (randomTime <= 0)
            {
                randomTime = UnityEngine.Random.Range(Math.Max(visibleEvent.waitingResultsMinRandomTime, 30), Math.Max(visibleEvent.waitingResultsMaxRandomTime, 31));
                PlayerPrefs.SetInt(RANDOM_TIMER_PREF_NAME, randomTime);
                PlayerPrefs.Save();
            }

            // The counter target is the session seconds left plus that wait, e.g. 300 + 45 = 345
            // seconds before MinutesCounter_Driiin fires.
            minutesCounter.SetTime(activeEvent.secsToEndSession + randomTime);
            
            if (!registered)
            {
                registered                      = true;
                activeEvent.OnEventStateUpdated += OnEventUpdate;
                activeEvent.OnEventEnd          += OnEventEnd;
            }
        }
        else if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
        {
            // Without an active event, the styling data comes from the event already held in
            // visibleEvent.
            so = Manager<SpecialEventsManager>.Get().GetEventRamData(visibleEvent.id, null).data;
        }

        eventName.SetLocalizationId(visibleEvent.nameId, true, false);

        // Colours are applied once per event, because setupedUi is reset above only when the
        // active event changes.
        if (!setupedUi && so != null)
        {
            SetupUi();
        }

        SetupExtraData();

        Manager<CurrencyBarManager>.Get()
            .ShowCurrencyBar(currencyBarPlaceholder as RectTransform, false)
            .SetButtonActiveForBoth(false)
            .SetUpdateInterfaceEnabled(true)
            .CurrencyBar.UpdateCurrencyBar(false);

        SetupTop3();
        SetupProfileAndContribution();

        // Restores the default so that only the single show after a caller cleared the flag skips
        // the entrance animation.
        AnimateEntrance = true;

        // Plays the panel in; MovementOut is set to true only when the counter fires.
        inAndOutAnimation.MovementOut = false;
        inAndOutAnimation.StartAnimation();

        // Re-enables inputs, which MinutesCounter_Driiin turns off when the page starts its exit.
        UIRoot.InputsEnabled = true;
    }

    private void OnDisable()
    {
        minutesCounter.Stop();
    }

    /// <summary>
    /// Both input checks must pass, so a press during the exit animation, while inputs are
    /// disabled, is ignored.
    /// </summary>
    public void Signal_OnBackRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        if (!UIRoot.InputsEnabled)
        {
            return;
        }

        // Spawned particle instances are destroyed before leaving so they do not stay in the scene
        // after the page changes.
        if (fireworksDownfallRef != null)
        {
            Destroy(fireworksDownfallRef.gameObject);
            fireworksDownfallRef = null;
        }

        if (downfallRef != null)
        {
            Destroy(downfallRef.gameObject);
            downfallRef = null;
        }

        if (collectFx != null)
        {
            Destroy(collectFx.gameObject.gameObject);
            collectFx = null;
        }

        // Drops the cached cup data of the shown event; the next show fetches it again through
        // GetEventRamData.
        if (visibleEvent != null)
        {
            Manager<SpecialEventsManager>.Get().RemoveCupRamData(visibleEvent.id, null);
        }

        GameAudioManager.Instance.PlaySound("click", false);
        Manager<UIManager>.Get().GoToPage("MainPage");
        GameManager.Instance.OnChangingToPage("MainPage", false);
    }

    /// <summary>
    /// Sets the event used by the next Signal_OnShow; it is kept unless the active event it came
    /// from is replaced.
    /// </summary>
    public void SetVisibleEvent(SpecialEventDescription desc)
    {
        this.visibleEvent = desc;
    }

    /**
     * Some time was given to collect, time passed, player is out of what is doing, roll him out.
     */
    private void SwitchToTrueEndPage()
    {
        // Re-enables the inputs that were turned off when the counter fired, before control passes
        // to the next page.
        UIRoot.inputsEnabled = true;

        if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
        {
            // The end page name comes from the visible event's custom tag; an empty name means
            // there is no custom page, and the player goes to the main page.
            string eventCustomPage = Manager<CustomViewManager>.Get().GetSpecialEventEndRewardPageName(Manager<SpecialEventsManager>.Get().GetVisibleEvent().thisEvent.customEventTag);
            if (!string.IsNullOrEmpty(eventCustomPage))
            {
                // The target page is configured before navigation: no collect button, and a server
                // request flagged for its next show.
                UIWCEndRewardPage page = UIManager.Instance.GetPage(eventCustomPage).GetComponent<UIWCEndRewardPage>();
                page.ShowCollect     = false;
                UIWCEndRewardPage.SendServerRequest = true;
                page.SetVisibleEvent(Manager<SpecialEventsManager>.Get().GetVisibleEvent().thisEvent);
                UIManager.Instance.GoToPage(eventCustomPage);
            }
            else
            {
                UIManager.Instance.GoToPage("MainPage");
            }
        }
        else
        {
            UIManager.Instance.GoToPage("MainPage");
        }
    }

    /// <summary>
    /// Hides the content behind the loading indicator; ActivateAll reverses both toggles.
    /// </summary>
    private void DisableAll()
    {
        rootGo.SetActive(false);
        loadingGO.SetActive(true);
    }

    private void ActivateAll()
    {
        rootGo.SetActive(true);
        loadingGO.SetActive(false);
    }

    /// <summary>
    /// Applies the colours from the event data asset; the caller only runs this when so is not
    /// null.
    /// </summary>
    private void SetupUi()
    {
        if (logoBgs != null)
        {
            foreach (Image logoBg in logoBgs)
            {
                logoBg.color = so.LogoBgColor;
            }
        }
        eventName.color = so.Text1Color;

        eventName.GetComponent<Outline>().effectColor = so.TextOutline;
        endLabel.color                                = so.Text1Color;
        endLabel.color                                = so.Text1Color;

        setupedUi = true;
    }

    /// <summary>
    /// Takes the extra-data package name from the active event first, then from the visible event.
    /// If the package is already loaded, the sprites and end text are applied now. Otherwise the
    /// page subscribes to OnExtraDataLoaded and requests the package, and that handler later
    /// applies the same values.
    /// </summary>
    private void SetupExtraData()
    {
        SpecialEventExtraDataSO extraData;
        SpecialEventsManager manager = Manager<SpecialEventsManager>.Get();

        string extraDataName = string.Empty;
        if (manager.HasActiveEvent())
        {
            extraDataName = manager.GetActiveEvent(false).thisEvent.extraDataPackageName;
        }
        else if (manager.HasVisibleEvent())
        {
            extraDataName = manager.GetVisibleEvent().thisEvent.extraDataPackageName;
        }

        if (manager.GetExtraDataIfPresent(extraDataName, out extraData))
        {
            logo.sprite      = extraData.cupSprite;
            logoSmall.sprite = extraData.cupSprite;
            bannerImage.sprite = extraData.banner;

            // An empty localization id clears the label rather than leaving the previous text.
            string endTextId = extraData.GetLocalizationById("has_ended_text");
            if (!string.IsNullOrEmpty(endTextId))
            {
                endLabel.text = LocalizationManager.Instance.GetLocaleString(endTextId);
            }
            else
            {
                endLabel.text = string.Empty;
            }
        }
        else
        {
            manager.OnExtraDataLoaded += OnExtraDataLoaded;
            SpecialEventsDownloadsManager.Get().SetRequestLoadInRam(extraDataName, true, false);
        }
    }

    private void SetupTop3()
    {
    }

    private void SetupProfileAndContribution()
    {
        // The loader stays visible until one of the avatar callbacks hides it; meanwhile the
        // cached sprite or the default sprite is shown.
        loadingAvatar.SetActive(true);

        PlayerData.UserData ownData = PlayerData.Instance.userData;
        string              category = SpriteCacheManager.TEMPORARY_CATEGORY;

        avatarUrl = ServerConnection.Instance.GetAvatarUrl(ownData.id, ServerConnection.AvatarUrlSizeTier.Small);

        // Guest accounts, recognised by the name prefix, use the default avatar URL and the
        // permanent cache category.
        if (ownData.user_name.StartsWith(ServerConnection.Instance.guestPrefix))
        {
            isGuest   = true;
            avatarUrl = ServerConnection.Instance.GetDefaultAvatarUrl();
            category  = SpriteCacheManager.PERMANENT_CATEGORY;
        }

        if (ownData.id.Equals(PlayerData.Instance.userData.id))
        {
            category = SpriteCacheManager.PERMANENT_CATEGORY;
        }

        // A cached sprite is returned at once; otherwise the result is falsy, the default avatar
        // is shown, and the callbacks deliver the download later.
        Sprite sprite = SpriteCacheManager.Instance.GetSpriteFromCache(avatarUrl, category, OnAvatarReceived, OnAvatarFailedReceived);
        if (!sprite)
        {
            userAvatar.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
        }
        else
        {
            userAvatar.sprite = sprite;
        }

        userFlag.sprite = Manager<UIData>.Get().GetCountryFlagSprite(Manager<WclManager>.Get().userCountry.country_code);
        userFlag.gameObject.SetActive(true);

        string loc = LocalizationManager.Instance.GetLocaleString(Manager<WclManager>.Get().userCountry.country_code);

        userCountry.text   = loc;
        userPoints.text    = Manager<WclManager>.Get().userData.winnings.ToString();
        // Exactly one contribution panel is shown: the yes panel when winnings are non-zero, the
        // no panel when they are zero.
        yesContribution.gameObject.SetActive(Manager<WclManager>.Get().userData.winnings != 0);
        noContribution.gameObject.SetActive(!(Manager<WclManager>.Get().userData.winnings != 0));
    }

    private void ConfigureWithCollect()
    {
    }

    /// <summary>
    /// Switches to the compact layout by hiding the large logo and the top spacer and showing the
    /// small logo. The layout is refreshed before the back button animates in.
    /// </summary>
    private void ConfigureWithoutCollect()
    {
        if (logoContainer.activeInHierarchy)
        {
            logoContainer.SetActive(false);
        }

        if (!logoSmallContainer.activeInHierarchy)
        {
            logoSmallContainer.SetActive(true);
        }

        if (topEmptySpace.activeInHierarchy)
        {
            topEmptySpace.SetActive(false);
        }
        verticalGroup.RefreshLayout();
        btBackAnimation.StartAnimation();
    }

    /// <summary>
    /// Removes itself first so each registration fires only once, since both SignalChange and
    /// MinutesCounter_Driiin add this handler.
    /// </summary>
    private void OnOutAnimationEnded()
    {
        inAndOutAnimation.OnOutAnimationEndListeners -= OnOutAnimationEnded;

        if (fireworksDownfallRef != null)
        {
            Destroy(fireworksDownfallRef.gameObject);
            fireworksDownfallRef = null;
        }
        SwitchToTrueEndPage();
    }

    /// <summary>
    /// Spawns the downfall effect and colours it with the gradient for winningCountry, or with the
    /// first entry when no code matches; with duplicate codes the last match wins.
    /// </summary>
    private void StartDownfall()
    {
        if (downfallEffect != null)
        {
            downfallRef = Instantiate(downfallEffect, fireworksPlaceholder);
            Gradient gradient = countryColors[0].colors;

            foreach (var countryColor in countryColors)
            {
                if (countryColor.countryCode == winningCountry)
                {
                    gradient = countryColor.colors;
                }
            }
            // The main module's setters write through to the particle system, so assigning
            // startColor on this copy recolours the spawned instance.
            var mainSettings = downfallRef.main;
            Gradient tempGradient = new Gradient();
            mainSettings.startColor = gradient;
            downfallRef.Play();
        }
    }

    /// <summary>
    /// The end handler is added before the wait so it is already in place when the delayed
    /// animation finishes.
    /// </summary>
    private IEnumerator SignalChange(float seconds)
    {
        inAndOutAnimation.OnOutAnimationEndListeners += OnOutAnimationEnded;
        yield return new WaitForSeconds(seconds);
        inAndOutAnimation.StartAnimation();
    }

    /// <summary>
    /// The URL check drops replies to an earlier request, because avatarUrl holds only the latest
    /// one.
    /// </summary>
    private void OnAvatarReceived(Sprite avatarSprite, string requestedUrl)
    {
        if (avatarUrl != requestedUrl)
        {
            return;
        }

        userAvatar.sprite = avatarSprite;
        userAvatar.gameObject.SetActive(true);
        if (loadingAvatar != null)
        {
            loadingAvatar.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same URL check as OnAvatarReceived; on failure the default avatar is shown and the
    /// loader is hidden.
    /// </summary>
    private void OnAvatarFailedReceived(string requestedUrl)
    {
        if (avatarUrl != requestedUrl)
        {
            return;
        }
        userAvatar.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
        userAvatar.gameObject.SetActive(true);
        if (loadingAvatar != null)
        {
            loadingAvatar.SetActive(false);
        }
    }
    #endregion

    public void OnEventEnd(object sender, EventArgs e)
    {
        
    }

    /// <summary>
    /// Does nothing while the page is inactive in the hierarchy. Otherwise it locks inputs and
    /// plays an out-only animation, after which OnOutAnimationEnded leaves for the end page.
    /// </summary>
    private void MinutesCounter_Driiin(object sender, EventArgs e)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        UIRoot.inputsEnabled                          = false;
        inAndOutAnimation.OnOutAnimationEndListeners += OnOutAnimationEnded;

        inAndOutAnimation.MovementOut       = true;
        inAndOutAnimation.outThenIn         = false;
        inAndOutAnimation.StartAnimation();
    }

    /// <summary>
    /// Raised for each package that finishes loading; only the one matching the current event's
    /// package is applied, and the handler unsubscribes only after that match.
    /// </summary>
    private void OnExtraDataLoaded(string pckName, SpecialEventExtraDataSO dataSo)
    {
        SpecialEventsManager manager = Manager<SpecialEventsManager>.Get();

        string extraDataName = string.Empty;
        if (manager.HasActiveEvent())
        {
            extraDataName = manager.GetActiveEvent(false).thisEvent.extraDataPackageName;
        }
        else if (manager.HasVisibleEvent())
        {
            extraDataName = manager.GetVisibleEvent().thisEvent.extraDataPackageName;
        }

        if (pckName == extraDataName)
        {
            logo.sprite        = dataSo.cupSprite;
            logoSmall.sprite   = dataSo.cupSprite;
            bannerImage.sprite = dataSo.banner;
            string endTextId = dataSo.GetLocalizationById("has_ended_text");
            if (!string.IsNullOrEmpty(endTextId))
            {
                endLabel.text = LocalizationManager.Instance.GetLocaleString(endTextId);
            }
            else
            {
                endLabel.text = string.Empty;
            }
            manager.OnExtraDataLoaded -= OnExtraDataLoaded;
        }
    }
}
