/*
 * Runs the balls customization panel. On show it hides the 3D scene, enters the customize-balls
 * app state, shows the currency bar, loads a sorted ball list into the scroller and starts the
 * enter animation. Update polls the Animator to learn when entry has finished. While exiting,
 * Update closes the app state and removes the panel once the exit state is reached. Button
 * handlers are ignored while entering or exiting, and shop popup messages hide or show heavy
 * elements through a counter. A perk effect flies to a category icon, and downloads that finish
 * loading into RAM refresh the scroller.
 */
using System.Collections;
using System.Collections.Generic;
using Soccer.Lighting;
using StateManagement;
using UnityEngine;
using UnityEngine.UI;

public class UIBallsPanel : MonoBehaviour, AssetBundleDownloadsManager.IListener
{
    public RectTransform currencyBarPlaceholder;
    public RectTransform customizeFooterPlaceholder;
    /// <summary>
    /// When true, OnShow jumps straight to the end of PopupEnter, skips the panel sound and allows
    /// input at once; OnHide sets it back to false, so it affects a single show.
    /// </summary>
    public static bool NoEnterAnim = false;
    public GameObject PerkFeedback;
    public GameObject PerkFeedbackCommonIcon;
    public GameObject PerkFeedbackCommonGlowBg;
    public GameObject PerkFeedbackPremiumIcon;
    public GameObject PerkFeedbackPremiumGlowBg;
    public GameObject PerkFeedbackVipIcon;
    public GameObject PerkFeedbackVipGlowBg;
    /// <summary>
    /// Set by ShowPerkFeedback from the rarity and read every frame by UpdatePerksFeedbacksAnim;
    /// perkIconToReach stays null until the first feedback, which keeps the update idle.
    /// </summary>
    private GameObject perkGlowToUse;
    private GameObject perkIconToReach;
    private Text perkTextToUse;
    public Text tfTitle;
    public Image standardIcon;
    public Text tfValueStandard;
    public Image premiumIcon;
    public Text tfValuePremium;
    public Image vipIcon;
    public Text tfValueVip;
    public Text tfGetMoreButtonLabel;
    public Text tfGetMoreDescription;
    public RectTransform BallsRectTransform;
    public GameObject BallsSection;
    public GameObject ballItemContainerPrefab;
    public Button btInfoBall;
    public Button btGet;

    /// <summary>
    /// Objects hidden while a shop popup covers this panel and shown again when it leaves;
    /// disableElementsCounter decides when.
    /// </summary>
    public List<GameObject> disactivablesElements;

    /// <summary>
    /// Compared with fullPathHash in Update: entry ends when PopupEnter reaches normalizedTime 1,
    /// and the panel is removed once the Animator is in PopupStart while exiting.
    /// </summary>
    private static int pageEnterId = Animator.StringToHash("Base Layer.PopupEnter");
    private static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");

    public Animator anim;
	/// <summary>
	/// Static, so the flag is shared across instances; ClosePopupInternal sets it and Signal_OnShow
	/// clears it.
	/// </summary>
	public static bool exiting = false;
    /// <summary>
    /// Records whether ClosePopupInternal already sent its start-remove message, so OnHide sends
    /// OnStartRemoveBallsPanel only when the panel was hidden without that path.
    /// </summary>
    private bool startRemoveMsgSent = false;
    public ContentScrollerUI newScroller;

    /// <summary>
    /// Number of unmatched disable requests from shop popup messages; elements return only when it
    /// drops back to zero.
    /// </summary>
    private int disableElementsCounter;
    /// <summary>
    /// True from show until the enter animation completes; back, bonus info and info buttons ignore
    /// input while it is set.
    /// </summary>
    private bool checkIfEnterFinished;
    private Animation ballsSectionAnim;
    private bool isInitialized = false;
    private float howManyBallItemsOnScreen;
    private List<BallObj> scrollerEntries;

    private BallJsonData.BallCategory SavedBallCategoryTab;

    private Coroutine fillBallsScrollerCoroutine;

    private PromoManager.PromoBtnData promoBtnData;

    private float perkSpeedCommon;
    private float perkCommonDisableTime;
    private bool perkCommonTxtAnimDone;

    public Color ParticlesColorCommon;
    public Color ParticlesColorRare;
    public Color ParticlesColorVip;
    public ParticleSystem PerkParticles_01;
    public ParticleSystem PerkParticles_02;

    public Scrollbar scrollBar;
    public RectTransform itemsParent;
    private float howManyItemsOnScreen;

    /// <summary>
    /// Both checks are repeated inside Signal_OnBackRelease, which also rejects invalid input.
    /// </summary>
    protected void OnBackButtonAction()
    {
        if (exiting)
        {
            return;
        }

        if (checkIfEnterFinished == false)
        {
            Signal_OnBackRelease();
        }
    }

    public void OnShow()
    {
        Signal_OnShow();
    }

    /// <summary>
    /// A call is ignored while a feedback is still active, so one flight runs at a time. Standard,
    /// premium and vip or legendary each pick their own particle color, glow, target icon and value
    /// text.
    /// </summary>
    public void ShowPerkFeedback(Vector3 kPos, BallJsonData.BallCategory eRarity)
    {
        if (PerkFeedback.activeSelf == true)
        {
            // Trying to add more than 1 instance, so return
            return;
        }

        if (eRarity == BallJsonData.BallCategory.standard)
        {
            var main = PerkParticles_01.main;
            main.startColor = ParticlesColorCommon;
            var main2 = PerkParticles_02.main;
            main2.startColor = ParticlesColorCommon;
            perkGlowToUse = PerkFeedbackCommonGlowBg;
            perkIconToReach = PerkFeedbackCommonIcon;
            perkTextToUse = tfValueStandard;
        }
        else if (eRarity == BallJsonData.BallCategory.premium)
        {
            var main = PerkParticles_01.main;
            main.startColor = ParticlesColorRare;
            var main2 = PerkParticles_02.main;
            main2.startColor = ParticlesColorRare;
            perkGlowToUse = PerkFeedbackPremiumGlowBg;
            perkIconToReach = PerkFeedbackPremiumIcon;
            perkTextToUse = tfValuePremium;
        }
        else if (eRarity == BallJsonData.BallCategory.vip || eRarity == BallJsonData.BallCategory.legendary)
        {
            var main = PerkParticles_01.main;
            main.startColor = ParticlesColorVip;
            var main2 = PerkParticles_02.main;
            main2.startColor = ParticlesColorVip;
            perkGlowToUse = PerkFeedbackVipGlowBg;
            perkIconToReach = PerkFeedbackVipIcon;
            perkTextToUse = tfValueVip;
        }

        // The parent's z is kept so the effect stays in the canvas plane; only x and y come from
        // the caller.
        PerkFeedback.transform.position = new Vector3(kPos.x, kPos.y, PerkFeedback.transform.parent.position.z);

        PerkFeedback.SetActive(true);
        PerkFeedback.GetComponent<ParticleSystem>().Play();
        // Resets the easing speed, the 2-second lifetime timer and the one-shot text flag, so
        // UpdatePerksFeedbacksAnim starts a fresh flight.
        perkSpeedCommon = 0.0f;
        perkCommonDisableTime = 0.0f;
        perkCommonTxtAnimDone = false;
        perkGlowToUse.SetActive(false);
    }

    /// <summary>
    /// Runs every frame from Update. The active effect is switched off after 2 seconds in total,
    /// whether or not it arrived. Speed eases toward 8: at 60 fps the first frame gives speed about
    /// 0.133 and moves about 0.0044 of the remaining distance, and later frames move further as the
    /// speed grows.
    /// </summary>
    private void UpdatePerksFeedbacksAnim()
    {
        if (perkIconToReach == null)
        {
            return;
        }

        if (PerkFeedback.activeSelf == true)
        {
            perkCommonDisableTime = perkCommonDisableTime + Time.deltaTime;
            if (perkCommonDisableTime >= 2.0f)
            {
                PerkFeedback.SetActive(false);
            }
        }

        Vector3 kTargetPos = perkIconToReach.transform.position;

        // Perk Feedback - COMMON
        if (PerkFeedback.activeSelf == true && PerkFeedback.transform.position != tfValueStandard.transform.position)
        {
            perkSpeedCommon = Mathf.Lerp(perkSpeedCommon, 8.0f, Time.deltaTime * 1.0f);
            Vector3 pos = Vector3.Lerp(PerkFeedback.transform.position, kTargetPos, Time.deltaTime * perkSpeedCommon * 2.0f);
            pos = new Vector3(pos.x, pos.y, PerkFeedback.transform.parent.position.z);
            PerkFeedback.transform.position = pos;

            float fDist = Vector3.Distance(PerkFeedback.transform.position, new Vector3(kTargetPos.x, kTargetPos.y, PerkFeedback.transform.parent.position.z));
            // Within 0.1 units the value text animation restarts and the glow appears only once
            // per flight, and the particles stop; the object stays active until the 2-second timer
            // ends.
            if (fDist < 0.1f)
            {
                if (perkCommonTxtAnimDone == false)
                {
                    perkCommonTxtAnimDone = true;
                    GameUtils.Reset(perkTextToUse.GetComponent<Animation>());
                    perkTextToUse.GetComponent<Animation>().Play();
                    perkGlowToUse.SetActive(true);
                }

                PerkFeedback.GetComponent<ParticleSystem>().Stop();
            }
        }
    }

    /// <summary>
    /// The order matters: the app state opens before the UI is set up, and the Animator state is
    /// set before its length is read for the scroller delay.
    /// </summary>
    private void Signal_OnShow()
    {
        UI3DManager.Get().HideScene(true);
        LightingManager.Instance.SetState(LightStates.None);

        // Opens the "Balls" parenthesis; Update closes it with the same name when the exit
        // animation is reached.
        Manager<AppStateManager>.
            Get().
            OpenParenthesis("Balls", false).
            ChangeState(State.Customize_Balls, null);

        PerkFeedback.SetActive(false);
        PerkFeedbackCommonGlowBg.SetActive(false);
        PerkFeedbackPremiumGlowBg.SetActive(false);
        PerkFeedbackVipGlowBg.SetActive(false);

        // To avoid wrongly disabled items
        ReEnableElementsForFPS(true);

        Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, true);
        FooterManager.Instance.HideBar();

        // Despite its name, the flag is true only when connected and not in offline mode, and the
        // currency bar buttons are enabled only then.
        bool needsServerConnection = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;
        if (!needsServerConnection)
        {
            Manager<CurrencyBarManager>.Get().SetButtonActiveForBoth(false);
        }
        else 
        {
            Manager<CurrencyBarManager>.Get().SetButtonActiveForBoth(true);
        }

        // Animation clip speeds are set once, on the first show, and kept for later shows.
        if (isInitialized == false)
        {
            ballsSectionAnim = BallsSection.GetComponent<Animation>();
            ballsSectionAnim["shop_section_enter"].speed = 3f;
            ballsSectionAnim["shop_section_exit"].speed = 4f;
            isInitialized = true;
        }

        tfTitle.text = LocalizationManager.Instance.GetLocaleString("menu_balls");
        tfGetMoreDescription.text = LocalizationManager.Instance.GetLocaleString("balls_get_it");
        tfGetMoreButtonLabel.text = LocalizationManager.Instance.GetLocaleString("balls_get_it");
        SetupCategoryDescription();

        ballsSectionAnim.Play("shop_section_enter");
        BallsSection.SetActive(true);
        ballsSectionAnim.Stop();

        if (NoEnterAnim == false)
        {
            GameAudioManager.Instance.PlaySound("menu_panel", false);
        }

        startRemoveMsgSent = false;
        checkIfEnterFinished = true;

        // The entering bool drives the Animator; ClosePopupInternal sets it false to start the
        // exit.
        anim.SetBool("entering", true);
        if (NoEnterAnim == true)
        {
            anim.Play("PopupEnter", 0, 1.0f);
            checkIfEnterFinished = false;
        }
        else
        {
            anim.Play("PopupStart", 0, 0f);
            // Updating by zero time applies PopupStart at once, so the state info read below
            // describes that state rather than the one before it.
            anim.Update(0f);
        }

        // The delay handed to the scroller is the clip length divided by its speed: a 1-second
        // state at speed 2 gives 0.5 seconds.
        SetupBallSection(anim.GetCurrentAnimatorStateInfo(0).length / anim.GetCurrentAnimatorStateInfo(0).speed);

        StartCoroutine(PrepareCanvas());
        UIManager.Instance.ActivePage.SendMessage("OnBallsPanelAppeared", SendMessageOptions.DontRequireReceiver);

        exiting = false;

        SoccerAnalyticsEvents.Instance.OnUICustomizationEnter("BallsPage");
    }

    /// <summary>
    /// Loops over category values 0, 1 and 2. Standard and premium pick their own icon and text,
    /// and any other value gets the vip ones. A category with no bonus texts gets an empty label.
    /// </summary>
    public void SetupCategoryDescription()
    {
        BallsManager kBallMgr = Manager<BallsManager>.Get();
        for (int i = 0; i < 3; i++)
        {
            BallJsonData.BallCategory eCategory = (BallJsonData.BallCategory)i;
            Image kIcon = i == (int)BallJsonData.BallCategory.standard ? standardIcon : (i == (int)BallJsonData.BallCategory.premium ? premiumIcon : vipIcon);
            Text kValue = i == (int)BallJsonData.BallCategory.standard ? tfValueStandard : (i == (int)BallJsonData.BallCategory.premium ? tfValuePremium : tfValueVip);

            kIcon.sprite = Manager<BallsBonuses>.Get().GetBallCategoryBonusSprite(eCategory);
            BallsBonuses.BallBonusTexts kBallTexts = Manager<BallsBonuses>.Get().GetBallCategoryBonusTexts(eCategory);
            if (kBallTexts != null)
            {
                kValue.text = kBallTexts.perk;
            }
            else
            {
                kValue.text = string.Empty;
            }
        }
    }

    public void OnHide()
    {
        Signal_OnHide();
    }

    /// <summary>
    /// Stops every coroutine, including PrepareCanvas, and tells the active page the panel is
    /// leaving. It restores the hub page's elements, clears scroller children and drops the
    /// download subscription made in SetupBallSection.
    /// </summary>
    private void Signal_OnHide()
    {
        UIHubPage.goingToCustomizePanel = false;

        PerkFeedback.SetActive(false);
        PerkFeedbackCommonGlowBg.SetActive(false);
        PerkFeedbackPremiumGlowBg.SetActive(false);
        PerkFeedbackVipGlowBg.SetActive(false);
        StopAllCoroutines();

        NoEnterAnim = false;

        if (startRemoveMsgSent == false)
        {
            UIManager.Instance.ActivePage.SendMessage("OnStartRemoveBallsPanel", SendMessageOptions.DontRequireReceiver);
        }
        UIManager.Instance.ActivePage.SendMessage("OnBallsPanelRemoved", SendMessageOptions.DontRequireReceiver);

        UIHubPage hubPage = UIManager.Instance.ActivePage.GetComponent<UIHubPage>();
        if (hubPage != null)
        {
            hubPage.EnableElementsAfterPanel();
        }

        newScroller.DisableAllChildren();

        if (CustomizationDownloadsManager.Get().IsSubscribed(this))
        {
            CustomizationDownloadsManager.Get().Unsubscribe(this);
        }
    }

    /// <summary>
    /// This only starts the close; the panel is removed later in Update when the Animator reaches
    /// the exit state.
    /// </summary>
    public void Signal_OnBackRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        if (exiting == true)
        {
            return;
        }

        if (checkIfEnterFinished == true)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("click", false);

        StopFillBallsScrollerCoroutine();

        ClosePopupInternal();
    }

    public void Signal_OnWantMoreBagsRelease()
    {
        Signal_OnShopBagRelease();
    }

    /// <summary>
    /// The static shop flags are set before pushing the popup so it opens on the bags area and
    /// knows to return to this panel.
    /// </summary>
    public void Signal_OnShopBagRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        if (exiting == true)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("click", false);

        UIShopPopup.gotoBags = true;
        UIShopPopup.FromBallsPanel = true;
        UIShopPopup.backToBallsPanel = true;
        UIShopScrollerPage.areaToBeShownAtStartup = "Bags";
        UIShopScrollerPage.shopOpenedFromFooter = false;
        UIManager.Instance.PushPopup("ShopScrollerPage");
    }

    public void Signal_OnBallsBonusInfo()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        if (checkIfEnterFinished == true)
        {
            return;   
        }

        GameAudioManager.Instance.PlaySound("click", false);
        UIRoot.Instance.ShowBallsBonusPanel();
    }

    public void Signal_OnBallsInfoRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        if (checkIfEnterFinished == true)
        {
            return;  
        }

        GameAudioManager.Instance.PlaySound("click", false);
        UIRoot.Instance.ShowInfoBallsPanel();
    }

    /// <summary>
    /// The currency bar is hidden while the shop popup appears and shown again in
    /// OnShopPopupRemoved.
    /// </summary>
    private void OnShopPopupAppearing()
    {
        Manager<CurrencyBarManager>.Get().HideCurrencyBar();
    }

    /// <summary>
    /// Paired with OnStartRemoveShopPopup; each disable adds one to the counter and each non-forced
    /// re-enable removes one.
    /// </summary>
    private void OnShopPopupAppeared()
    {
        DisableElementsForFPS();
    }

    private void OnStartRemoveShopPopup()
    {
        ReEnableElementsForFPS();
    }

    private void OnShopPopupRemoved()
    {
        Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, true);
    }

    /// <summary>
    /// Two shop appearances raise the counter to 2; the first re-enable drops it to 1 and the
    /// elements stay hidden, and the second drops it to 0 and shows them.
    /// </summary>
    private void DisableElementsForFPS()
    {
        disableElementsCounter++;
        int listCount = disactivablesElements.Count;
        for (int i = 0; i < listCount; i++)
        {
            disactivablesElements[i].SetActive(false);
        }
    }

    private void ReEnableElementsForFPS(bool forced = false)
    {
        if (forced)
        {
            disableElementsCounter = 0;
        }
        else
        {
            disableElementsCounter--;
        }

        if (disableElementsCounter <= 0)
        {
            int listCount = disactivablesElements.Count;
            for (int i = 0; i < listCount; i++)
            {
                disactivablesElements[i].SetActive(true);
            }
            
            // Clamped to zero so an extra re-enable does not leave a negative count that a later
            // disable would fail to offset.
            disableElementsCounter = 0;
        }
    }

    private int GetLastBallsScrollerActiveIdx(BallJsonData.BallCategory ballCategory)
    {
        return 0;
    }

    private BallJsonData.BallCategory GetSavedBallCategoryTab()
    {
        return SavedBallCategoryTab;
    }

    private void SetSavedBallCategortyTab(BallJsonData.BallCategory ballCategory)
    {
        SavedBallCategoryTab = ballCategory;
    }

    /// <summary>
    /// Notifies the active page, marks the start-remove message as sent and sets exiting. This
    /// blocks repeated closes and other buttons, and the Animator begins its exit.
    /// </summary>
    private void ClosePopupInternal()
    {
        if (exiting == true)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("menu_panel", false);
        UIManager.Instance.ActivePage.SendMessage("OnStartRemoveShopPopup", SendMessageOptions.DontRequireReceiver);
        startRemoveMsgSent = true;
        exiting = true;
        anim.SetBool("entering", false);
    }

    private void SetupBallSectionFast()
    {
        SetupBallSection();
    }

    /// <summary>
    /// The manager's balls are copied into a new list before sorting, so the manager's own list
    /// order is untouched.
    /// </summary>
    private void SetupBallSection(float wait = 0f)
    {
        scrollerEntries = new List<BallObj>();
        List<BallObj> ballObjList = Manager<BallsManager>.Get().GetBallList();

        scrollerEntries.AddRange(ballObjList);

        // Owned balls come first. Owned ones go by stats sum, then category, then level, all
        // descending, so sums 30 and 25 put 30 first. Unowned ones go by category descending.
        // List.Sort is not stable, so equal balls may swap.
        scrollerEntries.Sort((x, y) => 
        {
            int ownedXY = y.IsOwned().CompareTo(x.IsOwned());

            if (ownedXY == 0)
            {
                if (x.IsOwned()) // both owned
                {
                    int valueXY = y.getStatsSum().CompareTo(x.getStatsSum());
                    if (valueXY == 0)
                    {
                        int categXY = y.BallData.category.CompareTo(x.BallData.category);
                        if (categXY == 0)
                        {
                            return y.Level.CompareTo(x.Level);
                        }
                        else
                        {
                            return y.BallData.category.CompareTo(x.BallData.category);
                        }
                    }
                    else 
                    {
                        return valueXY;
                    }
                }
                else // both not owned
                {
                    return y.BallData.category.CompareTo(x.BallData.category);
                }
            }
            else
            {
                return ownedXY;
            }
        });

        newScroller.Setup(scrollerEntries, wait);

        // Subscribes only once, so repeated setups add no duplicate listener; Signal_OnHide
        // unsubscribes.
        if (!CustomizationDownloadsManager.Get().IsSubscribed(this))
        {
            CustomizationDownloadsManager.Get().Subscribe(this);
        }
    }

    public void OnEquipBall()
    {
        newScroller.UpdateAllChildren();
    }

    private void StopFillBallsScrollerCoroutine()
    {
        if (fillBallsScrollerCoroutine != null)
        {
            StopCoroutine(fillBallsScrollerCoroutine);
            fillBallsScrollerCoroutine = null;
        }
    }

    /// <summary>
    /// Waits one frame, then fades the hub light image toward clear over about 0.5 seconds. The
    /// lerp factor 1 - t/duration reaches 1 on the last pass, so the color ends fully clear.
    /// </summary>
    private IEnumerator PrepareCanvas()
    {
        yield return null;

        var light = UIBackgroundController.Instance.hubElementsGO.transform.GetChild(0).Find("light").GetComponent<Image>();
        float duration = 0.5f;
        float t = duration;
        while (t > 0)
        {
            t -= Time.smoothDeltaTime;
            light.color = Color.Lerp(light.color, Color.clear, 1f - t / duration);
            yield return null;
        }
    }

    /// <summary>
    /// Hides the scrollbar and item parent, then yields one frame.
    /// </summary>
    private IEnumerator FillScroller()
    {
        scrollBar.gameObject.SetActive(false);
        itemsParent.gameObject.SetActive(false);

        int maxBallsNum = scrollerEntries.Count;

        yield return null;
    }

    private void Update()
    {
        UpdatePerksFeedbacksAnim();

        if (checkIfEnterFinished == true && exiting == false)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageEnterId)
            {
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                {
                    checkIfEnterFinished = false;
                }
            }
        }

        // While exiting, each frame spent in PopupStart closes the "Balls" parenthesis and asks
        // UIRoot to remove the panel.
        if (exiting == true)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
            {
                Manager<AppStateManager>.Get().CloseParenthesis("Balls");
                UIRoot.Instance.RemoveBallsPanel();
            }
        }
    }

    #region IListener
    /// <summary>
    /// Fixed priority reported to the downloads manager for this listener.
    /// </summary>
    public int GetPriority()
    {
        return 100;
    }

    public void OnRequestReceived()
    {
        // no need.
    }

    public void OnPackageDownloadStarted(string packageName)
    {
        // no need.
    }

    public void OnPackageDownloadEnded(string packageName, string error)
    {
        // no need.
    }

    public void OnPackageLoadFromCacheStarted(string packageName)
    {

    }

    public void OnPackageLoadFromCacheEnded(string packageName)
    {
        // no need.
    }

    public void OnPackageLoadInRAMStarted(string packageName)
    {
        // no need.
    }

    /// <summary>
    /// A package now in memory may supply ball assets, so every scroller child is refreshed.
    /// </summary>
    public void OnPackageLoadInRAMEnded(string packageName)
    {
        newScroller.UpdateAllChildren();
    }

    public void OnPackageUnloadFromRAM(string packageName)
    {
        // no need.
    }

    public void OnCurrentRequestsCompleted(bool newContentDownloaded)
    {
        // no need.
    }

    public void OnUpdateContentAllowed()
    {
        // no need.
    }

    #endregion
}
