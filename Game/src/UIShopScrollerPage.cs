/*
 * A shop popup that builds its scroller sections from configured shop section data and routes
 * every exit through one two-step path. GoToPageInternal records a destination page in pageToGo,
 * and ClosePopupInternal then sets the static exiting flag and clears the animator's "entering"
 * bool. While exiting is set, Update resumes the paused renderers and pops the popup on each
 * frame, then navigates to the stored page once. Signal_OnShow enters the "Shop" app-state
 * parenthesis, pauses the page underneath and its rendering, and resets pageToGo and exiting for
 * the next visit; Signal_OnHide undoes most of that setup.
 */
using UnityEngine;
using System;

using UnityEngine.UI;
using System.Collections.Generic;
using StateManagement;
using Soccer.Lighting;

public class UIShopScrollerPage : MonoBehaviour, FooterHandlerInterface {

    /// <summary>
    /// Passed to shopScroller.Configure as the section to show first and reported to analytics,
    /// then set to null at the end of Signal_OnShow, so it applies to one opening only.
    /// </summary>
    public static string areaToBeShownAtStartup;
    public static BagData.BagCategory SelectedBagCategory;

    public GameObject footerBarGeneric;
    public Animator anim;
    public RectTransform currencyBarPlaceholder;
    /// <summary>
    /// Each entry is matched by its GameObject name against a ShopSectionData's sectionPrefabName,
    /// and the first match wins.
    /// </summary>
    [SerializeField] public List<UIScrollableArea> ShopSectionsPrefabs;
    /// <summary>
    /// Used when no prefab name matches; if this is null, the unmatched section is left out of the
    /// scroller.
    /// </summary>
    public UIScrollableArea deafultFallbackShopSection;
    [SerializeField] public List<UIShopPurchaseItem> ShopItemsPrefabs;
    public UIShopPurchaseItem deafultFallbackShopItem;

    /// <summary>
    /// An active blocker means shop interaction is off; SetShopInteraction and GetShopInteraction
    /// both go through its active state.
    /// </summary>
    public RectTransform inputBlocker;

    /// <summary>
    /// Replaced with the shared footer's buttons in FooterHandlerInterface.Setup when a
    /// FooterManager exists.
    /// </summary>
    public Button customizeButton;
    public Button playWithFriendButton;

    public UIRoyaleScroller shopScroller;
    public Text tfTitle;

    /// <summary>
    /// Decides whether the shared footer or footerBarGeneric is used in Signal_OnShow, and whether
    /// back acts as home or back; Signal_OnHide resets it to true.
    /// </summary>
    public static bool shopOpenedFromFooter = true;

    /// <summary>
    /// Static and shared by every instance: set by ClosePopupInternal, cleared at the end of
    /// Signal_OnShow, and it both blocks input handlers and drives the exit work in Update.
    /// </summary>
    [NonSerialized]
    public static bool exiting = false;

    public static int pageEnterId = Animator.StringToHash("Base Layer.MainPageEnter");
    public static int pageExitId = Animator.StringToHash("Base Layer.MainPageStart");
    /// <summary>
    /// When true, the enter animation starts at normalized time 1.0 of MainPageEnter, so it shows
    /// its final pose at once; Signal_OnHide resets it to false.
    /// </summary>
    public static bool NoEnterAnim = false;

    /// <summary>
    /// Empty means no navigation is pending; only the first GoToPageInternal call after a reset
    /// takes effect.
    /// </summary>
    private String pageToGo = string.Empty;

    /// <summary>
    /// Linear search by prefab name: a null name or null list, or no match, returns
    /// deafultFallbackShopItem, and with duplicate names the first one wins.
    /// </summary>
    public UIShopPurchaseItem GetPurchaseItemPrefab(string name)
    {
        if (name == null || ShopItemsPrefabs == null)
        {
            return deafultFallbackShopItem;
        }
        for(int i = 0; i < ShopItemsPrefabs.Count; i++)
        {
            if (name.Equals(ShopItemsPrefabs[i].name))
            {
                return ShopItemsPrefabs[i];
            }
        }
        return deafultFallbackShopItem;
    }

    public void OnCurrencyReleased(ProductData currentData)
    {
        SoccerInApps.Instance.PurchaseProduct(currentData.id);
    }

    /// <summary>
    /// Checks exiting, reachability and affordability in that order; if the player can't pay, it
    /// closes the description panel and scrolls the shop to the matching currency section instead
    /// of buying.
    /// </summary>
    public void Signal_OnBuyBagRelease(ProductData currentData)
    {
        if (exiting)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameManager.Instance.OnNetworkNotReachable();
            return;
        }

        GameAudioManager.Instance.PlaySound("click");

        // Only the exact string "cash" selects Cash; any other value, including null, is treated
        // as Coins.
        CostData.CurrencyType typeOfPurchase = (CostData.CurrencyType)(currentData.currency == "cash" ? CostData.CurrencyType.Cash : CostData.CurrencyType.Coins);
        // Check if the player can afford what the purchase require
        if (!PlayerData.Instance.CanAfford(typeOfPurchase, currentData.price))
        {
            UIRoot.Instance.RemoveShopBagsDescriptionPanel();
            // This scrolls to the section named "Coins" or "Cash", so it depends on shop section
            // IDs using those exact names.
            UIRoot.Instance.ShopScrollerPage.shopScroller.AnimateTo(typeOfPurchase == CostData.CurrencyType.Coins ? "Coins" : "Cash", 0.3f);

            return;
        }

        GameManager.Instance.BoughtAPromoBag = false;

        BagData selectedBagData = ConfigurationManager.Instance.GetBagInfo(currentData.productId);
        UIShopPopup.SelectedBagCategory = BagData.BagCategory.premium;
        // Both lookups resolve the bag info through a category; their quantities are summed below,
        // and only whether the sum is zero is used.
        PlayerData.ProductInfo freeBagInfo = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(selectedBagData.category).id);
        PlayerData.ProductInfo oppositeBagInfo = null;

        // A category outside these three leaves oppositeBagInfo null, so only freeBagInfo counts
        // toward quantity.
        switch (selectedBagData.category)
        {
            case BagData.BagCategory.common:
                oppositeBagInfo = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.common).id);
                break;
            case BagData.BagCategory.premium:
               
                oppositeBagInfo = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.premium).id);
                break;
            case BagData.BagCategory.vip:
                oppositeBagInfo = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.vip).id);
                break;
        }

        // For example, with freeBagInfo.quantity 0 and a null oppositeBagInfo, quantity stays 0
        // and BuyBag runs.
        int quantity = 0;
        if (freeBagInfo != null)
        {
            quantity += freeBagInfo.quantity;
        }

        if (oppositeBagInfo != null)
        {
            quantity += oppositeBagInfo.quantity;
        }
        UIShopPopup.SelectedBagCategory = selectedBagData.category;
        UIOpenBagPage.hasBoughtBag = true;
        // With no owned bag of this category a new one is bought through GameManager (its items
        // come with the server's answer); either way the open-bag page shows.
        if (quantity == 0)
        {
            // A category outside these three makes no BuyBag call, but OnBagBought still runs.
            switch (selectedBagData.category) 
            {
                case BagData.BagCategory.common:
                    GameManager.Instance.BuyBag(BagData.BagCategory.common);
                    break;
                case BagData.BagCategory.premium:

                    GameManager.Instance.BuyBag(BagData.BagCategory.premium);
                    break;
                case BagData.BagCategory.vip:
                    GameManager.Instance.BuyBag(BagData.BagCategory.vip);
                    break;
            }
        }
        OnBagBought();



    }
    /// <summary>
    /// Follows the same exit sequence as OnBagBought, but to any page, and it leaves
    /// UIOpenBagPage.isInCareer unchanged.
    /// </summary>
    public void GoToPageFromSection(string pageName)
    {
        UIRoot.Instance.RemoveShopBagsDescriptionPanel();
     
        ((MonoBehaviour)UIManager.Instance.ActivePage).SendMessage("IgnoreNewsFeedUrgent", SendMessageOptions.DontRequireReceiver);
  

        // The previous page is recorded only when the active page is not OpenBagPage itself, so
        // the open-bag page never records itself as the page to return to.
        if (UIManager.Instance.ActivePage.name != "OpenBagPage")
        {
            UIOpenBagPage.prevPage = UIManager.Instance.ActivePage.name;
        }

            // backClose is set before Hide, and the menu object is then deactivated, so it is gone
            // before the page change starts.
            UIRoot.Instance.OpenBagMenu.backClose = true;
            UIRoot.Instance.OpenBagMenu.Hide();
            UIRoot.Instance.OpenBagMenu.gameObject.SetActive(false);
        // The destination must be stored before ClosePopupInternal sets exiting, so that Update
        // finds pageToGo set when it handles the exit.
        GoToPageInternal(pageName);
        ClosePopupInternal();
    }
    public void OnBagBought()
    {
        UIRoot.Instance.RemoveShopBagsDescriptionPanel();
        ((MonoBehaviour)UIManager.Instance.ActivePage).SendMessage("IgnoreNewsFeedUrgent", SendMessageOptions.DontRequireReceiver);
        if (UIManager.Instance.ActivePage.name != "OpenBagPage")
        {
            UIOpenBagPage.prevPage = UIManager.Instance.ActivePage.name;
        }
        UIOpenBagPage.isInCareer = false;

            UIRoot.Instance.OpenBagMenu.backClose = true;
            UIRoot.Instance.OpenBagMenu.Hide();
            UIRoot.Instance.OpenBagMenu.gameObject.SetActive(false);
		GoToPageInternal("OpenBagPage");
        ClosePopupInternal();
    }
    /// <summary>
    /// The true argument includes inactive children, so particles in sections that are not
    /// currently visible are cleared too.
    /// </summary>
    public void ClearAllParticles()
    {
        var bagItems = shopScroller.GetComponentsInChildren<UIShopBagItem>(true);
        for (int i = 0; i < bagItems.Length; i++)
        {
            bagItems[i].starParticle.Clear();
        }
        var ballItems = shopScroller.GetComponentsInChildren<UIShopBallItem>(true);
        for (int i = 0; i < ballItems.Length; i++)
        {
            ballItems[i].starParticle.Clear();
        }
        var currencyItems = shopScroller.GetComponentsInChildren<UIShopCurrencyItem>(true);
        for (int i = 0; i < currencyItems.Length; i++)
        {
            currencyItems[i].starParticle.Clear();
        }
    }

    /// <summary>
    /// Ignores the request if a page is already pending; pageToGo is cleared only by Update when it
    /// navigates, or by Signal_OnShow.
    /// </summary>
    private void GoToPageInternal(string pageName)
    {
        if (pageToGo != string.Empty)
        {
            return;
        }
        
		// When leaving from HubPage, any open skills or balls panel is removed before the page
		// change is announced.
		if (UIManager.Instance.ActivePageName == "HubPage")
		{
			if( UIRoot.Instance.skillsPanel.activeInHierarchy ) {
				UIRoot.Instance.RemoveSkillsPanel();
            }

			if( UIRoot.Instance.ballsPanel.activeInHierarchy)
				UIRoot.Instance.RemoveBallsPanel();
		}
        pageToGo = pageName;
        // GameManager is told about the change here, but the actual UIManager.GoToPage call
        // happens later in Update.
        GameManager.Instance.OnChangingToPage(pageName);
    }

    /// <summary>
    /// Starts the exit: it lets the active page react to the big panel closing, plays the close
    /// sound, and sets exiting so that Update pops the popup.
    /// </summary>
    private void ClosePopupInternal()
    {

        // When the shop sits over RewardPage, that page is reset to its state for returning from
        // the shop.
        if (UIManager.Instance.ActivePageName == "RewardPage")
        {
            UIRoot.Instance.ResetRewardPageComingBackFromShop();
        }



        ((MonoBehaviour)UIManager.Instance.ActivePage).SendMessage("OnStartRemoveBigPanel", SendMessageOptions.DontRequireReceiver);
        GameAudioManager.Instance.PlaySound("menu_big_panel_close");

        exiting = true;
        anim.SetBool("entering", false);
    }
    

    public void OnShow()
    {
        // Signal_OnShow runs with this object's UIPopup component.
        Signal_OnShow(GetComponent<UIPopup>());
    }

    private void Signal_OnShow(UIPopup page)
    {
        // This parenthesis is later removed by Signal_OnBackRelease (RemoveParenthesis or
        // CloseParenthesis).
        Manager<AppStateManager>.Get().OpenParenthesis("Shop").
        ChangeState(State.Shop);
        
        UIManager.Instance.PauseCurrentPage();
       

        // hide any 3d that may be displayed
        if( UIManager.Instance.ActivePageName != "SpecialEventCupRewardPage" )
            UI3DManager.Get().HideScene(true);

        LightingManager.Instance.SetState(LightStates.None);

        AssetBundleDownloadsManager.ResumeAssetBundles();
        CustomizationDownloadsManager.Get().SetUpdateListenersImmediately(true);

        GameAudioManager.Instance.StopSound("lucky_ball_ready");

        // If the shop was not opened from the footer, or it sits over IngamePage, the shop's own
        // footerBarGeneric is shown and the shared footer is hidden; otherwise the shared footer
        // is set up in shop mode.
        if (!shopOpenedFromFooter || UIManager.Instance.ActivePageName == "IngamePage")
        {
            footerBarGeneric.SetActive(true);
            ((FooterHandlerInterface)this).OnHide();
        }
        else
        {
            footerBarGeneric.SetActive(false);
            ((FooterHandlerInterface)this).Setup();
        }
        tfTitle.text = LocalizationManager.Instance.GetLocaleString("menu_shop");

        // If "entering" is already true, the shop is treated as already shown: the footer and
        // title are refreshed, but the currency bar, animation, section rebuild and the resets at
        // the end are all skipped.
        if (anim.GetBool("entering"))
        {
            return;
        }

		Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder).
		SetLerpingActiveForBoth(true);
        anim.SetBool("entering", true);

       
        if (NoEnterAnim)
        {
            anim.Play("MainPageEnter", 0, 1.0f);
        }
        else
        {
            anim.Play("MainPageStart");
        }
        // These three renderers stay paused until Update resumes them while exiting.
        UI3DManager.Get().PauseRendering();
        Manager<Career3DManager>.Get().PauseRendering();
        UIBackgroundController.Instance.PauseRendering();

        // The section list is built in configuration order; entries that are null or have an empty
        // sectionPrefabName are skipped even when a fallback prefab exists.
        List<UIRoyaleScroller.ScrollableAreaConfiguration> items = new List<UIRoyaleScroller.ScrollableAreaConfiguration>();
        List<ShopSectionData> sectionDatas = ConfigurationManager.Instance.GetAllShopSections();
        for (int i = 0; i < sectionDatas.Count; i++)
        {
            if (sectionDatas[i] != null && !string.IsNullOrEmpty(sectionDatas[i].sectionPrefabName))
            {
                bool areaFound = false;
                for (int j = 0; j < ShopSectionsPrefabs.Count; j++)
                {
                    if (sectionDatas[i].sectionPrefabName.Equals(ShopSectionsPrefabs[j].name))
                    {
                        UIRoyaleScroller.ScrollableAreaConfiguration configuration = new UIRoyaleScroller.ScrollableAreaConfiguration
                        {
                            name = sectionDatas[i].sectionID,
                            prefab = ShopSectionsPrefabs[j],
                            data = sectionDatas[i],
                            spacing = sectionDatas[i].spaceBelow
                        };
                        items.Add(configuration);
                        areaFound = true;
                        break;
                    }
                }
                // A fallback section gets no spacing value, so its spacing stays at the default.
                if (!areaFound && deafultFallbackShopSection != null)
                {
                    UIRoyaleScroller.ScrollableAreaConfiguration configuration = new UIRoyaleScroller.ScrollableAreaConfiguration
                    {
                        name = sectionDatas[i].sectionID,
                        prefab = deafultFallbackShopSection,
                        data = sectionDatas[i],
                    };
                    items.Add(configuration);
                }
            }
        }
        shopScroller.Configure(items, areaToBeShownAtStartup);

        UIRoot.Instance.ActivateParticleCamera();
        if (SoccerAnalyticsEvents.Instance != null)
        {
            string currentProductCategory = areaToBeShownAtStartup;
            if (string.IsNullOrEmpty(currentProductCategory))
            {
                // With no startup area requested, analytics reports the ID of the first configured
                // section.
                currentProductCategory = items[0].name;
            }
            SoccerAnalyticsEvents.Instance.OnUIShopEnter(currentProductCategory);
        }

        SoccerPromotions promotions = SoccerPromotions.Instance;
        if (promotions != null)
        {
            promotions.TriggerPromotionEvent("ENTER_SHOP");
            promotions.OnEnteringShop();
        }

        GameManager.Instance.CheckFirstSessionGift();

        // These resets happen only after a full show, and they make the next exit request and
        // GoToPageInternal call work again.
        areaToBeShownAtStartup = null;
        pageToGo = string.Empty;
        exiting = false;

    }

    /// <summary>
    /// Reverses the show setup: it resumes the paused page, clears the animator flag and scroller
    /// content, hides the particle camera and footer, and notifies promotions and analytics.
    /// </summary>
    private void Signal_OnHide(UIPopup popup)
    {
        CustomizationDownloadsManager.Get().DisableAllUpdateListenersImmediately();
        UIManager.Instance.ResumeCurrentPage();

        if (anim.GetBool("entering"))
        {
            anim.SetBool("entering", false);
        }

		shopScroller.DeleteAll();
        // NoEnterAnim covers a single opening, so it is turned off again here.
        NoEnterAnim = false;

        UIRoot.Instance.RemoveShopBagsDescriptionPanel();

        UIRoot.Instance.DeActivateParticleCamera();

        ((FooterHandlerInterface)this).OnHide();

        SoccerPromotions promotions = SoccerPromotions.Instance;
        if (promotions != null)
        {
            promotions.OnExitingShop();
        }

        SoccerAnalyticsEvents.Instance.OnUIShopExit();
        if (promotions != null)
        {
            promotions.OnLeavingShop();
        }

        footerBarGeneric.SetActive(false);
        // Opening from the footer is the default unless a caller clears this flag before the next
        // show.
        shopOpenedFromFooter = true;
    }

    /// <summary>
    /// Ignored while inputs are disabled or an exit is already under way; otherwise it leaves the
    /// shop for HubPage.
    /// </summary>
    public void Signal_OnCustomizeRelease()
    {

        if (!UIRoot.InputsEnabled)
        {
            return;
        }

        if (exiting)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("click");

        GoToPageInternal("HubPage");
        ClosePopupInternal();
    }

    /// <summary>
    /// Gated only by UIRoot.IsInputValid; it sends the equipped items to the server before leaving
    /// for MainPage.
    /// </summary>
    public void Signal_OnHomeRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }

        ServerConnection.Instance.SendEquippedItems();
        GameAudioManager.Instance.PlaySound("click");
        GoToPageInternal("MainPage");
        ClosePopupInternal();
    }

    public void PlayWithFriendsClick()
    {
        if (exiting)
        {
            return;
        }

        GameAudioManager.Instance.PlaySound("click");

        // Only a Facebook-realm login goes on to PlayWithFriendsPage; any other realm opens the
        // Facebook invite login panel and stays in the shop.
        bool loggedWithFB = PlayerData.Instance.loginData.realm == soccer.create_session.realm_enum.FB;

        if (!loggedWithFB)
        {
            GameAudioManager.Instance.PlaySound("menu_click");
            UIRoot.Instance.ShowFacebookInviteLoginPanel();
            
        }
        else
        {
            // Restores the friends-page section that was recorded before the shop opened.
            UIPlayWithFriendsPage.requestedSection = UIPlayWithFriendsPage.prevSectionBeforeShop;
            GoToPageInternal("PlayWithFriendsPage");
            ClosePopupInternal();
        }
    }

    /// <summary>
    /// Over an ordinary page, back re-requests the page under the popup and removes the "Shop"
    /// parenthesis; over RewardPage, IngamePage or SpecialEventCupRewardPage, it only closes the
    /// parenthesis (and notifies the cup reward page). Every case then runs ClosePopupInternal.
    /// </summary>
    public void Signal_OnBackRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        if (UIManager.Instance.ActivePageName != "RewardPage" && UIManager.Instance.ActivePageName != "IngamePage" && UIManager.Instance.ActivePageName != "SpecialEventCupRewardPage")
        {
            if (UIManager.Instance.ActivePageName == "PlayWithFriendsPage")
            {
                UIPlayWithFriendsPage.requestedSection = UIPlayWithFriendsPage.prevSectionBeforeShop;
            }
            
            UI3DManager.Get().ResumeRendering();
            Manager<AppStateManager>.Get().RemoveParenthesis("Shop");
            // This navigates to the page that is already active, which is the page the shop was
            // opened over.
            GoToPageInternal(UIManager.Instance.ActivePageName);
            

        }
        else if ( UIManager.Instance.ActivePageName.Equals("SpecialEventCupRewardPage") )
        {
            UIManager.Instance.ActivePage.GetComponent<UISpecialEventCupRewardPage>().OnBackFromShop();
            Manager<AppStateManager>.Get().CloseParenthesis("Shop");
        }
        else
        {
            Manager<AppStateManager>.Get().CloseParenthesis("Shop");
        }
        ClosePopupInternal();
    }

    /// <summary>
    /// Runs only while exiting is set: it resumes the renderers paused in Signal_OnShow, pops the
    /// popup, and goes to the pending page if there is one.
    /// </summary>
    void Update()
    {
        if (exiting)
        {
            UI3DManager.Get().ResumeRendering();
            Manager<Career3DManager>.Get().ResumeRendering();
            UIBackgroundController.Instance.ResumeRendering();
            Manager<UIManager>.Get().PopPopup();
            if (pageToGo != string.Empty)
            {
                // pageToGo is cleared before GoToPage runs, so the navigation happens only once
                // even though this branch can run on later frames.
                String pageToGoCopy = pageToGo;
                this.pageToGo = string.Empty;
                UIManager.Instance.GoToPage(pageToGoCopy);
            }
        }
    }

    /// <summary>
    /// Rebuilds the section list the same way as Signal_OnShow, but hands it to RefreshData,
    /// without a startup section.
    /// </summary>
    public void RefreshItems()
    {
        List<UIRoyaleScroller.ScrollableAreaConfiguration> items = new List<UIRoyaleScroller.ScrollableAreaConfiguration>();
        List<ShopSectionData> sectionDatas = ConfigurationManager.Instance.GetAllShopSections();
        for (int i = 0; i < sectionDatas.Count; i++)
        {
            if (sectionDatas[i] != null && !string.IsNullOrEmpty(sectionDatas[i].sectionPrefabName))
            {
                bool areaFound = false;
                for (int j = 0; j < ShopSectionsPrefabs.Count; j++)
                {
                    if (sectionDatas[i].sectionPrefabName.Equals(ShopSectionsPrefabs[j].name))
                    {
                        UIRoyaleScroller.ScrollableAreaConfiguration configuration = new UIRoyaleScroller.ScrollableAreaConfiguration
                        {
                            name = sectionDatas[i].sectionID,
                            prefab = ShopSectionsPrefabs[j],
                            data = sectionDatas[i],
                            spacing = sectionDatas[i].spaceBelow
                        };
                        items.Add(configuration);
                        areaFound = true;
                        break;
                    }
                }

                if (!areaFound && deafultFallbackShopSection != null)
                {
                    UIRoyaleScroller.ScrollableAreaConfiguration configuration = new UIRoyaleScroller.ScrollableAreaConfiguration
                    {
                        name = sectionDatas[i].sectionID,
                        prefab = deafultFallbackShopSection,
                        data = sectionDatas[i],
                    };
                    items.Add(configuration);
                }

            }
        }
        shopScroller.RefreshData(items);
    }


    /// <summary>
    /// Does nothing unless the shop is active in the hierarchy and a currency bar exists; it then
    /// calls UpdateInterfaceCurrency with true and with false.
    /// </summary>
    public void UpdateCurrencyBar()
    {
        if (gameObject.activeInHierarchy)
        {
			if (Manager<CurrencyBarManager>.Get().HasCurrencyBar)
			{
                Manager<CurrencyBarManager>.Get().CurrencyBar.UpdateInterfaceCurrency(true);
                Manager<CurrencyBarManager>.Get().CurrencyBar.UpdateInterfaceCurrency(false);
			}
        }
    }

    /// <summary>
    /// Keeps the blocker and the global UIRoot.inputsEnabled flag in step: an active blocker goes
    /// with inputs disabled.
    /// </summary>
    public void SetShopInteraction(bool enabled)
    {

        if (enabled)
        {
            inputBlocker.gameObject.SetActive(false);
            UIRoot.inputsEnabled = true;
        }
        else
        {
            inputBlocker.gameObject.SetActive(true);
            UIRoot.inputsEnabled = false;
        }

    }

    /// <summary>
    /// Reads activeInHierarchy, so it returns true whenever the blocker or any parent of it is
    /// inactive.
    /// </summary>
    public bool GetShopInteraction()
    {
        return !inputBlocker.gameObject.activeInHierarchy;
    }
    /// <summary>
    /// Ignored while exiting; when the shop was opened from the footer, back acts like home,
    /// otherwise like back.
    /// </summary>
    protected void OnBackButtonAction()
    {
        if (exiting)
        {
            return;
        }

        if (!shopOpenedFromFooter)
        {
            Signal_OnBackRelease();
        }
        else
        {
            Signal_OnHomeRelease();
        }
    }

    void FooterHandlerInterface.Initialize()
    {

    }

    /// <summary>
    /// Runs only if a FooterManager instance exists; it hides the bar, configures it for this
    /// object in shop status and takes its customize and friend buttons.
    /// </summary>
    void FooterHandlerInterface.Setup()
    {
        if (FooterManager.Instance)
        {
            FooterManager.Instance.HideBar();
            footerBarGeneric.SetActive(false);
            FooterManager.Instance.Setup(gameObject, FooterBar.FooterStatus.shop);
            customizeButton = FooterManager.Instance.Footer.BtnCustomize;
            playWithFriendButton = FooterManager.Instance.Footer.BtnFriend;
        }
    }

    /// <summary>
    /// The shared footer stays visible while the RewardPage object is active in the hierarchy.
    /// </summary>
    void FooterHandlerInterface.OnHide()
    {
        if (!UIRoot.Instance.RewardPage.gameObject.activeInHierarchy)
        {
            FooterManager.Instance.HideBar();
        }
    }

    /// <summary>
    /// Each footer click is forwarded to the matching shop handler, so the same exiting and input
    /// checks apply.
    /// </summary>
    void FooterHandlerInterface.OnFriendClick(object sender, System.EventArgs e)
    {
        PlayWithFriendsClick();
    }

    void FooterHandlerInterface.OnCustomizeClick(object sender, System.EventArgs e)
    {
        Signal_OnCustomizeRelease();
    }

    void FooterHandlerInterface.OnHomeClick(object sender, System.EventArgs e)
    {
        Signal_OnHomeRelease();
    }

    /// <summary>
    /// A shop click does nothing here.
    /// </summary>
    void FooterHandlerInterface.OnShopClick(object sender, System.EventArgs e)
    {
       
    }
}
