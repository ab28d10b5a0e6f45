/*
 * Runs the game's main menu page: every show resets per-session flags, resumes or ends tutorial
 * steps, builds the user panel, timed bags bar and special-event badge from prefabs into
 * placeholders, and plays the enter animation. Button handlers share the same guards (input
 * enabled and valid, not exiting, outside the one-second cooldown after opening the newsfeed).
 * Most handlers then call GoToPageInternal, which only records the target in pageToGo; Update
 * performs the page change on a later frame, or waits for the stage to load for the practice path.
 * While nothing is pending, Update polls a list of GameManager checks every 0.2 seconds. Panels
 * that cover the page hide the menu and 3D scene through a counter, so the page is restored only
 * when the last panel closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using StateManagement;
using UnityEngine;
using UnityEngine.UI;

public class UIMainPage : MonoBehaviour, FooterHandlerInterface
{
	/// <summary>
	/// When set, the next Signal_OnShow calls GameManager.InitSession once and clears the flag.
	/// </summary>
	public static bool allowChangeBackground = false;
	/// <summary>
	/// When set, the enter animation starts at its end (normalized time 1) instead of playing.
	/// Signal_OnHide clears it, so it affects a single show.
	/// </summary>
	public static bool NoEnterAnim = false;
	public UIStartPageMenu startPageMenu;
	public RectTransform currencyBarPlaceholder;
	public GameObject userPanelPrefab;
	public RectTransform userPanelPlaceholder;
	/// <summary>
	/// Built from userPanelPrefab the first time the page is shown, then reused.
	/// </summary>
	[HideInInspector] public UIUserPanel userPanel;
	public RectTransform spEventBadgePlaceHolder;
	/// <summary>
	/// Built by ConfigureSpecialEventBadge from the template CustomViewManager returns for
	/// eventTag. It is destroyed and rebuilt when the template's runtime type changes.
	/// </summary>
	[HideInInspector] public UISpecialEventBadgeBase spEventBadge;
	public GameObject timedBagsBarPrefab;
	[HideInInspector] public UITimedBagsBar timedBagsBar;
	public RectTransform timedBagsPlaceholder;
	public GameObject PromoGo;
	public GameObject defaultPromoBtn;
	public Text tfPromoBtnLabel;
	public UIShopButton shopButton;
	public Button btMail;
	public Button btConnectOffline;
	public Text tfConnectBtnLabel;
	public Button customizeButton;
	public Button playWithFriendButton;
	public RectTransform topBar;
	public UIWeeklyCompetition weeklyCompetition;
	/// <summary>
	/// Hidden together when a panel covers the page and shown again when the disable counter drops
	/// to zero.
	/// </summary>
	public List<GameObject> disactivablesElements;
	public UIPromoBadgeController promoBadgeController;
	/// <summary>
	/// Compared with the animator's fullPathHash in IsPageEnterAnimDone, so it must match the full
	/// state path, layer name included.
	/// </summary>
	public static int pageEnterId = Animator.StringToHash("Base Layer.MainPageEnter");
	public static int pageExitId = Animator.StringToHash("Base Layer.MainPageStart");
	public Animator anim;
	public GameObject loadingBG;

	/// <summary>
	/// Set when a page change or career load starts and cleared on the next full show. While true,
	/// most button handlers return early.
	/// </summary>
	[NonSerialized] public bool exiting = false;
	/// <summary>
	/// Number of covering panels still open. DisableElementsForFPS increments it,
	/// ReEnableElementsForFPS decrements it or forces it to zero.
	/// </summary>
	private int disableElementsCounter = 0;
	/// <summary>
	/// Empty means no navigation is pending. Only the first GoToPageInternal request is kept until
	/// Update consumes it. The value "PracticeFake" makes Update wait for a stage load instead of
	/// changing page.
	/// </summary>
	private string pageToGo = string.Empty;
	/// <summary>
	/// Zero until PageInitialize stores the real level. A level-up is only detected once this is
	/// above zero.
	/// </summary>
	private int lastPlayerLevel = 0;
	/// <summary>
	/// Time of the last newsfeed open, starting at -1. Handlers ignore clicks while
	/// TimeManager.time - lastNewsClickTimer &lt; newsClickInputDisabledTime. Example: mail opened
	/// at t=10, so an options tap at 10.5 is dropped and one at 11.0 is accepted.
	/// </summary>
	private float lastNewsClickTimer = -1;
	private float newsClickInputDisabledTime = 1;
	private bool isFirstTime = true;
	/// <summary>
	/// Time of the last poll in Update. Starting at -1 makes the first poll run as soon as time
	/// exceeds -0.8, which is effectively at once.
	/// </summary>
	private float upTimer = -1;

	/// <summary>
	/// Set by UpdateBtnsForConnectionState. While true, Update calls RefreshButtons every frame so
	/// the page notices a reconnection.
	/// </summary>
	private bool isOffline = false;
	/// <summary>
	/// Keeps the last tag found. If neither an active nor a visible event supplies one, the
	/// previous tag is used.
	/// </summary>
	private string eventTag;
	private bool pageInitialized = false;
	/// <summary>
	/// Makes sure the achievement level-up handler is attached only once across repeated shows.
	/// </summary>
	private bool subscribedToAchievements = false;

	/// <summary>
	/// Counter for the "ReconnectionTest" configuration path in Signal_OnShow. It starts at 0.
	/// </summary>
	private int connectionCount;

	/// <summary>
	/// Height of the top bar's rect, taken from sizeDelta.y.
	/// </summary>
	public float HeaderHeight
	{
		get
		{
			return topBar.sizeDelta.y;
		}
	}

	public void SetupElements()
	{

	}

	/// <summary>
	/// Runs the full show sequence. OnConnectionToServerDone does the same.
	/// </summary>
	public void OnShow()
	{
		Signal_OnShow(GetComponent<UIPage>());
	}

	public void RefreshButtons()
	{
		UpdateBtnsForConnectionState();
	}

	/// <summary>
	/// "Connected" here needs a live server connection and a login that is not in offline mode.
	/// That one flag sets the connect button, the currency bar buttons, the timed bags bar, the
	/// footer, the user panel and the game mode buttons.
	/// </summary>
	private void UpdateBtnsForConnectionState()
	{
		bool connected = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;
		isOffline = !connected;

		btConnectOffline.gameObject.SetActive(!connected);

		if (Manager<CurrencyBarManager>.Get().HasCurrencyBar)
		{
			if (!connected)
				Manager<CurrencyBarManager>.Get().SetButtonActiveForBoth(false);
			else
				Manager<CurrencyBarManager>.Get().SetButtonActiveForBoth(true);
		}

		// timedBagsBar and userPanel must already exist. Signal_OnShow creates both before it
		// calls this method.
		timedBagsBar.gameObject.SetActive(connected);
		FooterManager.Instance.Footer.UpdateBtnsForConnectionState(connected);
		userPanel.SetupUserPanel(connected);
		startPageMenu.InitGameModeButtons(connected);
	}

	/// <summary>
	/// The order matters. State change, tutorial resumption and cleanup come first. Two early
	/// returns (reconnection test, login retry) skip all later setup, including the enter
	/// animation.
	/// </summary>
	private void Signal_OnShow(UIPage page)
	{
		// While the wheel panel is open, the app state is left unchanged and the wheel is shown
		// again.
		bool wheelActive = UIRoot.Instance.wheelPanel.activeSelf;
		if (!wheelActive)
		{
			if (ServerConnection.Instance.IsConnected())
				Manager<AppStateManager>.Get().ChangeState(State.MainPage);
			else
				Manager<AppStateManager>.Get().ChangeState(State.OfflineMainPage);
		}
		else
			UIRoot.Instance.ShowWheelPanel();

		// With the test flag on, connectionCount runs 0→-1 (reset to 3, show continues), then 2,
		// 1, 0 (server restarted, show aborted), then -1 again. That gives one full show followed
		// by three restarts, repeating.
		if (Manager<RuntimeConfigurationHolderManager>.Get().GetDefinition("ReconnectionTest"))
		{
			connectionCount--;
			if (connectionCount >= 0)
			{
				ServerConnection.Instance.RestartServer();
				return;
			}
			else
			{
				connectionCount = 3;
			}
		}

		AssetBundleDownloadsManager.ResumeAssetBundles();

		GameManager.isInSpecialEventMode = false;
		GameManager.receivedSpecialEventReward = false;

		UISpecialEventEnterPopup.ShouldShowProgressPage = false;
		UISpecialEventEnterPage.ShouldShowProgressPage = false;
		UISpecialEventProgressPage.AnimateEntrance = true;

		// Runs once per component, so the baseline level is captured only on the first show.
		if (!pageInitialized)
		{
			PageInitialize();

			if (Manager<UserPlayerPrefsHandler>.Get().GetIsInCustomize())
			{
				//We are returning from customizing so we don't want those items as new anymore
				Manager<UserPlayerPrefsHandler>.Get().FreeNewItemsList();
				Manager<UserPlayerPrefsHandler>.Get().SetIsInCustomize(false);
			}
		}
		// Reset weather manager
		WeatherManager.Instance.ResetWeather(true);

		// If AchievementsManager does not exist yet, the subscription is retried on later shows.
		if (!subscribedToAchievements && AchievementsManager.Instance != null)
		{
			AchievementsManager.Instance.OnAchievementLeveledUp += Instance_OnAchievementLeveledUp;

			subscribedToAchievements = true;
		}

		// With no server or no internet, the tutorial is told the connection was lost. Otherwise
		// an interrupted hard tutorial is moved on.
		if (!ServerConnection.Instance.IsConnected() || Application.internetReachability == NetworkReachability.NotReachable)
			Manager<TutorialManager>.Get().OnConnectionLost(false);
		else
		{
			// Continue the hard tutorial.
			if (Manager<TutorialManager>.Get().IsInHardTutorial())
			{
				// TimedBagsTutorial.
				if (Manager<TutorialManager>.Get().IsInState(typeof(BeforeTimedBagsTutorial)) && Manager<TimedBagManager>.Get().FullSlotsNumber() > 0)
				{
					Manager<TutorialManager>.Get().GoToState(typeof(TimedBagsTutorial));
				}
				else if (Manager<TutorialManager>.Get().IsInState(typeof(BeforeTimedBagsTutorial)) && Manager<TimedBagManager>.Get().FullSlotsNumber() <= 0)
				{
					Manager<TutorialManager>.Get().EndTutorials();
				}

				// MatchWithBotFreeKicks.
				if (Manager<TutorialManager>.Get().IsInState(typeof(MatchWithBotFreeKicks)))
				{
					// Jumps by numeric state index, choosing between the two according to whether
					// TimedBagsTutorial is done.
					if (Manager<TutorialManager>.Get().GetStateDone(typeof(TimedBagsTutorial)))
						Manager<TutorialManager>.Get().GoToState(8);
					else
						Manager<TutorialManager>.Get().GoToState(2);
				}// If there has been a crash during the StartFreeKicks animation replay the step -> OpenTimedBagsTutorial.
				else if (Manager<TutorialManager>.Get().IsInState(typeof(TimedBagsTutorial)) && Manager<TutorialManager>.Get().IsInStep(0) ||
						Manager<TutorialManager>.Get().IsInState(typeof(FreeKicksUnlocked)))
				{
					Manager<TutorialManager>.Get().Step();
				}
			}
		}

		// Ends any loading screen and tears down a career scene left loaded, so the menu is not
		// drawn over it.
		Manager<UILoader>.Get().LoadingEnd();
		Manager<Career3DManager>.Get().AbortLoading();
		if (Manager<Career3DManager>.Get().IsLoaded())
		{
			Manager<Career3DManager>.Get().EndCareer(true);
		}

		((FooterHandlerInterface)this).Setup();
		SetupElements();
		FooterManager.Instance.RequestUpdate();
		loadingBG.SetActive(false);

		GameManager.mustShowLikeOnFacebook = SoccerFacebook.Instance.ConditionsAreMet();
		GameManager.mustShowGiftIncentive = GiftingManager.Instance.ConditionsAreMet();

		// Forced, so the counter goes to zero even if panels closed while the page was hidden left
		// it above zero.
		ReEnableElementsForFPS(true);

		// After an in-game page, a lucky shot or the first show, offgame mode is set up and any
		// running match or lucky shot challenge is quit.
		if (UIManager.Instance.PreviousPageName == "IngamePage" || UIManager.Instance.PreviousPageName == "LuckyShotIngame" || isFirstTime)
		{
			GameManager.Instance.SetupForOffgame(true);

			// If return from ingames, the game can be in progress in practice and lucky shot?
			if (Manager<Soccer.GameplayManager>.Get().IsGameStarted())
				Manager<Soccer.GameplayManager>.Get().QuitGame(false);

			if (Manager<LuckyShotManager>.Get().ChallengeOnGoing)
				Manager<LuckyShotManager>.Get().QuitLuckyShot(false);
		}

		if (isFirstTime)
		{
			Manager<soccer.OpponentCustomizationDataManager>.Get().PreloadCustomizationDefaults();
		}

		// Cleared here, so the first-show branches above run exactly once.
		isFirstTime = false;

		// When we have a connection problem while logging in.
		if (ServerConnection.Instance.retryConnection)
		{
			ServerConnection.Instance.retryConnection = false;
			if (!ServerConnection.Instance.IsConnected())
			{
				LoginManager.Instance.PreloaderLogin($"Signal_OnShow retryConnection");
				return;
			}
		}

		GameManager.Instance.attackerDefenderUnlockLaunched = false;
		ServerConnection.Instance.CurrentState = ClientState.Offgame;
		ServerConnection.Instance.exceptionCatched = false;

		UIBackgroundController.Instance.ResumeRendering();
		UIBackgroundController.Instance.logoCanvasGroup.gameObject.SetActive(true);

		if (allowChangeBackground)
		{
			GameManager.Instance.InitSession();
			allowChangeBackground = false;
		}

		// Parented with worldPositionStays false, then the local transform is reset so the panel
		// fills its placeholder slot.
		if (userPanel == null)
		{
			GameObject currencyBarGO = UnityEngine.Object.Instantiate(userPanelPrefab);
			currencyBarGO.GetComponent<RectTransform>().SetParent(userPanelPlaceholder, false);
			currencyBarGO.transform.localPosition = Vector3.zero;
			currencyBarGO.transform.localRotation = Quaternion.identity;
			currencyBarGO.transform.localScale = Vector3.one;
			userPanel = currencyBarGO.GetComponent<UIUserPanel>();
		}

		userPanel.SetupUserPanel();
		userPanel.SetupAvatar();

		ConfigureSpecialEventBadge(false);

		// Skipped until player data is ready, so the level baseline is not compared against an
		// unloaded level.
		if (PlayerData.Instance.dataPlayerReady)
			CheckPlayerLevelChanges(PlayerData.Instance.userData.level);

		// Official kit exult
		if (OfficialKitsManager.AnimateExultForOfficialKit && Manager<Soccer.GameplayManager>.Get().GetStateData().playerShots != null && Manager<Soccer.GameplayManager>.Get().GetStateData().playerShots.striker != null)
		{
			OfficialKitsManager.AnimateExultForOfficialKit = false;
			GameAudioManager.Instance.PlayExultSound();
		}

		// Same lazy creation as the user panel. The mainPage back-reference is reassigned on every
		// show.
		if (timedBagsBar == null)
		{
			GameObject timedbagsbarGO = UnityEngine.Object.Instantiate(timedBagsBarPrefab);
			timedbagsbarGO.GetComponent<RectTransform>().SetParent(timedBagsPlaceholder, false);
			timedbagsbarGO.transform.localPosition = Vector3.zero;
			timedbagsbarGO.transform.localRotation = Quaternion.identity;
			timedbagsbarGO.transform.localScale = Vector3.one;
			timedBagsBar = timedbagsbarGO.GetComponent<UITimedBagsBar>();
		}
		timedBagsBar.mainPage = this;
		timedBagsBar.OnShow();

		// Values are set directly after stopping both counter animations, so the bar shows the
		// current balances without counting up.
		Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder).SetButtonActiveForBoth(true);
		Manager<CurrencyBarManager>.Get().CurrencyBar.StopSoftCurrencyAnim();
		Manager<CurrencyBarManager>.Get().CurrencyBar.StopHardCurrencyAnim();
		Manager<CurrencyBarManager>.Get().CurrencyBar.SetSoftCurrencyValue(PlayerData.Instance.userData.softCurrency.Value);
		Manager<CurrencyBarManager>.Get().CurrencyBar.SetHardCurrencyValue(PlayerData.Instance.userData.hardCurrency.Value);


		shopButton.Setup();
		tfConnectBtnLabel.text = LocalizationManager.Instance.GetLocaleString("options_connect");
		tfPromoBtnLabel.text = LocalizationManager.Instance.GetLocaleString("shop_bt_promo");

		UpdateBtnsForConnectionState();
		UpdateNewsfeedButton();

		startPageMenu.EnterStartPageMenu();
		UIBackgroundController.Instance.EnterGameModeMenu();

		Soccer.ObjPresenterManager.Instance.InitObject(Manager<Soccer.GameplayManager>.Get().GetStateData().playerShots.striker);

		// If the entering flag is still set (no hide since the last show), the animation and the
		// resets below are skipped. This includes pageToGo and exiting.
		if (anim.GetBool("entering"))
			return;

		// Play enter animation
		anim.SetBool("entering", true);

		// With NoEnterAnim, the enter state starts at normalized time 1, so IsPageEnterAnimDone
		// can be true right away.
		if (NoEnterAnim)
			anim.Play("MainPageEnter", 0, 1);
		else
			anim.Play("MainPageStart");

		pageToGo = string.Empty;

		exiting = false;

		ServerConnection.Instance.keepReconnectionOnShop = false;
		ServerConnection.Instance.keepReconnectionOnSpinAndWin = false;

		upTimer = -1;

		SetupFooterOfficialkits();

		Manager<soccer.PlayerCustomizationDataManager>.Get().UnloadNonEquippedItemsAssetBundles();

		if (SoccerAnalyticsEvents.Instance != null)
			SoccerAnalyticsEvents.Instance.OnUIMainPageEnter();
	}

	/// <summary>
	/// Event precedence: with no event, the badge is hidden. An active event in last chance with no
	/// lives left also hides it. Otherwise the badge is rebuilt if needed and shown. Offline mode
	/// always ends hidden. With update true, hiding goes through the badge's OnHide instead of
	/// deactivating it directly.
	/// </summary>
	public void ConfigureSpecialEventBadge(bool update = false)
	{
		if (!Manager<SpecialEventsManager>.Get().HasActiveEvent() && !Manager<SpecialEventsManager>.Get().HasVisibleEvent())
		{
			if (spEventBadge != null && spEventBadge.gameObject.activeSelf)
			{
				// AppStateManager.Back is called only when a badge that was actually visible is
				// being removed.
				Manager<AppStateManager>.Get().Back(false, false, false);
				spEventBadge.gameObject.SetActive(false);
			}
			return;
		}
		if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
		{
			ActiveEventState activeEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent();
			if (activeEvent != null && activeEvent.IsInLastChanceState())
			{
				// A missing currentProgress does not hide the badge. Only a known count of zero or
				// fewer lives does.
				if (activeEvent.currentProgress != null && activeEvent.currentProgress.lifesRemaining <= 0)
				{
					if (spEventBadge != null && spEventBadge.gameObject.activeSelf)
					{
						Manager<AppStateManager>.Get().Back(false, false, false);
						spEventBadge.gameObject.SetActive(false);
					}
					return;
				}
			}
			if (activeEvent != null && activeEvent.thisEvent != null)
				eventTag = activeEvent.thisEvent.customEventTag;
		}
		else if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
		{
			VisibleEventState visibleEvent = Manager<SpecialEventsManager>.Get().GetVisibleEvent();
			if (visibleEvent != null && visibleEvent.thisEvent != null)
				eventTag = visibleEvent.thisEvent.customEventTag;
		}

		// Compared by runtime type, so a different event template replaces the current instance,
		// and a missing template removes it.
		if (spEventBadge != null && (Manager<CustomViewManager>.Get().GetSpecialEventBadge(eventTag) == null || spEventBadge.GetType() != Manager<CustomViewManager>.Get().GetSpecialEventBadge(eventTag).GetType()))
		{
			UnityEngine.Object.Destroy(spEventBadge.gameObject);
			spEventBadge = null;
		}

		if (spEventBadge == null)
		{
			UISpecialEventBadgeBase specialEventBadgeBase = Manager<CustomViewManager>.Get().GetSpecialEventBadge(eventTag);
			// No template for the tag means no badge is created, and the method ends here.
			if (specialEventBadgeBase == null)
				return;

			GameObject spEventBadgeBaseGO = UnityEngine.Object.Instantiate(specialEventBadgeBase.gameObject);
			spEventBadgeBaseGO.GetComponent<RectTransform>().SetParent(spEventBadgePlaceHolder, false);
			spEventBadgeBaseGO.transform.localPosition = Vector3.zero;
			spEventBadgeBaseGO.transform.localRotation = Quaternion.identity;
			spEventBadgeBaseGO.transform.localScale = Vector3.one;
			spEventBadge = spEventBadgeBaseGO.GetComponent<UISpecialEventBadgeBase>();
		}

		if (spEventBadge != null)
		{
			// Acts only when the badge's active state disagrees with the event flags, or when the
			// login is in offline mode.
			if (Manager<SpecialEventsManager>.Get().HasActiveEvent() != spEventBadge.gameObject.activeSelf ||
				PlayerData.Instance.loginData.offlineMode ||
				Manager<SpecialEventsManager>.Get().HasVisibleEvent() != spEventBadge.gameObject.activeSelf)
			{
				bool specialEventCondition = (Manager<SpecialEventsManager>.Get().HasVisibleEvent() || Manager<SpecialEventsManager>.Get().HasActiveEvent()) && !PlayerData.Instance.loginData.offlineMode;

				if (specialEventCondition)
					spEventBadge.gameObject.SetActive(true);
				else
				{
					if (update)
					{
						Manager<AppStateManager>.Get().Back(false, false, false);
						spEventBadge.OnHide();
					}
					else
						spEventBadge.gameObject.SetActive(false);
				}
			}
		}

		// OnShow runs on every call while any event exists, so the badge content refreshes even if
		// it was already active.
		if (Manager<SpecialEventsManager>.Get().HasActiveEvent() || Manager<SpecialEventsManager>.Get().HasVisibleEvent())
		{
			if (spEventBadge != null)
			{
				spEventBadge.OnShow();
			}
		}

		// Checked last, so offline mode overrides the showing done above.
		if (PlayerData.Instance.loginData.offlineMode)
		{
			if (spEventBadge != null)
			{
				if (update)
					spEventBadge.OnHide();
				else
					spEventBadge.gameObject.SetActive(false);

				Manager<AppStateManager>.Get().Back(false, false, false);
			}
		}
	}

	/// <summary>
	/// Only refreshes the user panel while this page's object is active.
	/// </summary>
	private void Instance_OnAchievementLeveledUp(object sender, AchievementsManager.AchievementEventArgs e)
	{
		if (gameObject.activeSelf)
		{
			UpdateInterface();
		}
	}

	/// <summary>
	/// Clearing the entering flag lets the next Signal_OnShow replay the enter animation and reset
	/// exiting and pageToGo.
	/// </summary>
	private void Signal_OnHide(UIPage page)
	{
		anim.SetBool("entering", false);
		((FooterHandlerInterface)this).OnHide();
		UITimedBagButton.pressed = false;
		NoEnterAnim = false;

		startPageMenu.gameObject.SetActive(false);
		UIBackgroundController.Instance.HideGameModeMenu();
		UI3DManager.Get().HideScene();
		Soccer.ObjPresenterManager.Instance.Reset();
	}

	/// <summary>
	/// Unlike most handlers, this one has no newsfeed cooldown check.
	/// </summary>
	public void Signal_OnSpinAndWinRelease()
	{
		if (exiting)
			return;

		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		GameAudioManager.Instance.PlaySound("click");

		OnSpinWinClick();
	}

	/// <summary>
	/// Same guard sequence as the other buttons. The cooldown stops a tap that reaches through the
	/// just-opened newsfeed board.
	/// </summary>
	public void Signal_OnOptionsRelease()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("click");

		UIManager.Instance.PushPopup("OptionsPopup");
	}

	/// <summary>
	/// Has no exiting or cooldown check. It starts the cooldown window itself and disables the
	/// connection timeout while the board is shown.
	/// </summary>
	public void Signal_OnMailRelease()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		GameAudioManager.Instance.PlaySound("click");

		lastNewsClickTimer = TimeManager.time;
		ServerConnection.Instance.DisableConnectionTimeout();
		SoccerNewsfeed.Instance.ShowBoard();

		UpdateNewsfeedButton();
	}

	public void Signal_OnConnectOfflineRelease()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("click");
		LoginManager.Instance.PreloaderLogin("Signal_OnConnectOfflineRelease login");
	}

	/// <summary>
	/// Also refuses while the timed bag info panel is open. The flag marks the shop as opened from
	/// the footer.
	/// </summary>
	public void Signal_OnShopRelease()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		if (UIRoot.Instance.infoTimedBagPanel.activeInHierarchy)
			return;
		GameAudioManager.Instance.PlaySound("click");

		UIShopScrollerPage.shopOpenedFromFooter = true;
		UIManager.Instance.PushPopup("ShopScrollerPage");
	}

	/// <summary>
	/// Uses GameManager.PromoPackName as the default pack.
	/// </summary>
	public void Signal_OnPromotionsRelease()
	{
		Signal_OnPromotionsRelease(GameManager.PromoPackName);
	}

	public void Signal_OnPromotionsRelease(string name)
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("click");
		PromoManager.Instance.ShowPromoPanel(name);
	}

	public void Signal_OnFreeCoinsRelease()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("click");
		UIRoot.Instance.ShowFreeCashPopup();
	}

	/// <summary>
	/// Past the guards, this handler only plays the click sound.
	/// </summary>
	public void Signal_OnTimedBagsRelease()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("click");
	}

	public void Signal_OnCustomizeRelease()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;
		if (UIRoot.Instance.infoTimedBagPanel.activeInHierarchy)
			return;

		GameAudioManager.Instance.PlaySound("click");

		// Records the return page before the exit starts.
		UICustomizePage.prevPage = "MainPage";
		GoToPageInternal("HubPage");
	}

	public void ReSetupFooterBar()
	{
		((FooterHandlerInterface)this).Setup();
	}


	/// <summary>
	/// Refreshes every localized label. The event badge is reconfigured only if one exists.
	/// </summary>
	private void OnChangeLanguage()
	{
		tfConnectBtnLabel.text = LocalizationManager.Instance.GetLocaleString("options_connect");
		tfPromoBtnLabel.text = LocalizationManager.Instance.GetLocaleString("shop_bt_promo");

		startPageMenu.InitGameModeButtons();

		FooterManager.Instance.SetupLanguage();
		userPanel.SetupUserPanel();
		timedBagsBar.SetupTimedBagItems(true);
		shopButton.Setup();

		if (UIPromoSmallBadgeStateManager.Instance != null)
		{
			UIPromoSmallBadgeStateManager.Instance.OnChangeLanguage();
		}

		if (spEventBadge != null)
			ConfigureSpecialEventBadge();
	}

	/// <summary>
	/// Runs the same full show sequence as OnShow.
	/// </summary>
	public void OnConnectionToServerDone()
	{
		Signal_OnShow(GetComponent<UIPage>());
	}

	public void OnGiftReceived()
	{
	}

	/// <summary>
	/// Each covering panel increments the counter. Example: shop appears (1), big panel appears
	/// (2), big panel starts closing (1, nothing restored), shop starts closing (0, page restored).
	/// </summary>
	private void DisableElementsForFPS()
	{
		disableElementsCounter++;

		UI3DManager.Get().HideScene();
		Soccer.ObjPresenterManager.Instance.ResetRotInstant();

		UIBackgroundController.Instance.DisableElementsForFPS();
		startPageMenu.gameObject.SetActive(false);
		for (int i = 0, n = disactivablesElements.Count; i < n; i++)
			disactivablesElements[i].SetActive(false);
	}

	/// <summary>
	/// A forced call ignores any panels still counted. Otherwise the page is restored only when the
	/// count reaches zero or below, and the count is clamped back to zero.
	/// </summary>
	private void ReEnableElementsForFPS(bool forced = false)
	{
		if (forced)
			disableElementsCounter = 0;
		else
			disableElementsCounter--;

		if (disableElementsCounter <= 0)
		{
			startPageMenu.gameObject.SetActive(true);
			startPageMenu.StartMenuEnterAnim();
			UIBackgroundController.Instance.ReEnableElementsForFPS();
			UI3DManager.Get().ShowScene("MainPage_striker");

			for (int i = 0, n = disactivablesElements.Count; i < n; i++)
				disactivablesElements[i].SetActive(true);

			disableElementsCounter = 0;
		}

		// Runs on every call, even when panels are still counted and nothing was restored.
		UIRoot.Instance.RemoveContinuePlayPanel();
		SetupFooterOfficialkits();
	}

	/// <summary>
	/// In the first session, every kit id is marked as already shown, so none count as new. After
	/// OpenTimedBagsTutorial is done, the first kit that can be new and is unseen triggers the
	/// small badge.
	/// </summary>
	private void SetupFooterOfficialkits()
	{
		OfficialKitsManager offManager = Manager<OfficialKitsManager>.Get();
		UserPlayerPrefsHandler prefs = Manager<UserPlayerPrefsHandler>.Get();
		if (GameManager.Instance.FirstSession && offManager != null)
		{
			prefs.SetNewOfficialKitsIdsShown(offManager.GetOfficialKitsIds());
		}

		if (!Manager<TutorialManager>.Get().GetStateDone(typeof(OpenTimedBagsTutorial)))
			return;

		// Check if there are new kits
		int idKit = -1;
		List<int> ids = offManager.GetOfficialKitsIds();
		for (int i = 0; i < ids.Count; i++)
		{
			if (offManager.GetOfficialKitDescription(ids[i]).canBeNew && prefs.IsOfficialKitNew(ids[i]))
			{
				idKit = ids[i];
				break;
			}
		}
		// Launch badge
		if (idKit > 0)
		{
			UIPromoSmallBadgeStateManager.Instance.OnNewKitReceived(idKit);
		}
	}

	/// <summary>
	/// SendMessage with DontRequireReceiver forwards the event to the skills panel without raising
	/// an error if nothing handles it.
	/// </summary>
	private void OnShopPopupAppearing()
	{
		Manager<CurrencyBarManager>.Get().HideCurrencyBar();

		if (UIRoot.Instance.skillsPanel.activeSelf)
			UIRoot.Instance.skillsPanel.SendMessage("OnShopPopupAppearing", SendMessageOptions.DontRequireReceiver);
	}

	private void OnShopPopupAppeared()
	{
		DisableElementsForFPS();

		if (UIRoot.Instance.skillsPanel.activeSelf)
			UIRoot.Instance.skillsPanel.SendMessage("OnShopPopupAppeared", SendMessageOptions.DontRequireReceiver);
	}

	private void OnStartRemoveShopPopup()
	{
		ReEnableElementsForFPS();

		if (UIRoot.Instance.skillsPanel.activeSelf)
			UIRoot.Instance.skillsPanel.SendMessage("OnStartRemoveShopPopup", SendMessageOptions.DontRequireReceiver);
	}

	private void OnStartRemoveBigPanel()
	{
		ReEnableElementsForFPS();
	}

	private void OnBigPanelAppeared()
	{
		DisableElementsForFPS();
	}

	private void OnLeaderboardPopupAppeared()
	{
		UI3DManager.Get().HideScene();
	}

	/// <summary>
	/// Hides the menu and toggled elements without touching the disable counter.
	/// </summary>
	private void OnChangingPanelOnPage()
	{
		UIBackgroundController.Instance.background.SetActive(true);
		startPageMenu.gameObject.SetActive(false);
		for (int i = 0, n = disactivablesElements.Count; i < n; i++)
			disactivablesElements[i].SetActive(false);
	}

	private void OnShopPopupRemoved()
	{
		Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder).SetButtonActiveForBoth(true);
		shopButton.Setup();
		startPageMenu.UpdateMinigamesBadge();

		if (UIRoot.Instance.skillsPanel.activeSelf)
			UIRoot.Instance.skillsPanel.SendMessage("OnShopPopupRemoved", SendMessageOptions.DontRequireReceiver);
	}


	private void OnWheelPanelAppeared()
	{
		DisableElementsForFPS();
	}

	private void OnStartRemoveWheelPanel()
	{
		ReEnableElementsForFPS();
	}


	private void OnWheelPanelRemoved()
	{
		Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder);
	}
	/// <summary>
	/// Passes the credits panel events to the options popup's own disable and re-enable logic, when
	/// that popup is in front.
	/// </summary>
	private void OnStartRemoveCreditsPanel()
	{
		if (UIManager.Instance.FrontPopup != null)
		{
			var popup = UIManager.Instance.FrontPopup.gameObject.GetComponent<UIOptionsPopup>();
			if (popup != null)
				popup.ReEnableElementsForFPS();
		}
	}

	private void OnCreditsPanelAppeared()
	{
		if (UIManager.Instance.FrontPopup != null)
		{
			var popup = UIManager.Instance.FrontPopup.gameObject.GetComponent<UIOptionsPopup>();
			if (popup != null)
				popup.DisableElementsForFPS();
		}
	}

	private void OnMinigamesPanelAppearing()
	{
		Manager<CurrencyBarManager>.Get().HideCurrencyBar();
	}

	private void OnStartRemoveMinigamesPanel()
	{
		ReEnableElementsForFPS();
	}
	private void OnMinigamesPanelAppeared()
	{
		DisableElementsForFPS();
	}

	private void OnMinigamesPanelRemoved()
	{
		Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder);
	}

	private void UpdateBagBadges()
	{
		shopButton.Setup();
		startPageMenu.UpdateMinigamesBadge();
	}

	private void UpdateOnPromoPurchase()
	{
		shopButton.Setup();
		startPageMenu.UpdateMinigamesBadge();
	}

	private void OnUpdateUiForMcPromo()
	{
	}

	/// <summary>
	/// The user panel and currency bar refresh only if they exist. The level check then compares
	/// against the stored baseline.
	/// </summary>
	private void OnPlayerDataReceived()
	{
		if (userPanel != null)
			userPanel.SetupUserPanel();

		if (Manager<CurrencyBarManager>.Get().HasCurrencyBar)
			Manager<CurrencyBarManager>.Get().CurrencyBar.UpdateInterface();

		CheckPlayerLevelChanges(PlayerData.Instance.userData.level);
	}

	private void OnPlayerAvatarReceived()
	{
		if (userPanel != null)
			userPanel.SetupAvatar();
	}

	public void UpdateSounds()
	{
		GameAudioManager.Instance.PlayOffgameMusic();
	}

	public void UpdateInterface()
	{
		if (userPanel != null)
			userPanel.SetupUserPanel();
	}
	/// <summary>
	/// Only the exiting flag and the cooldown are checked here, not the input flags.
	/// </summary>
	private void OnSoftCurrencyPlusRelease()
	{
		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		UIManager.Instance.PushPopup("ShopScrollerPage");
	}

	private void OnHardCurrencyPlusRelease()
	{
		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;
		UIManager.Instance.PushPopup("ShopScrollerPage");
	}

	/// <summary>
	/// Four cases. With no newsfeed, the button is disabled. With news and unread items, the count
	/// is shown, but the badge and button are active only when connected. With news and nothing
	/// unread, the button is enabled with no badge. With no news, the button is disabled. Example:
	/// 3 unread while offline writes "3" but hides the badge and disables the button.
	/// </summary>
	private void UpdateNewsfeedButton()
	{
		GameObject badge = btMail.transform.Find("badge").gameObject;
		int totalNews = 0;
		int unreadNews = 0;
		bool badgesDisabled = false;

		badgesDisabled = SoccerNewsfeed.Instance == null;
		if (!badgesDisabled)
		{
			totalNews = SoccerNewsfeed.Instance.TotalNews;
			unreadNews = SoccerNewsfeed.Instance.UnreadNews;
		}

		bool connected = ServerConnection.Instance.IsConnected() &&
			!(Application.internetReachability == NetworkReachability.NotReachable);

		if (badgesDisabled)
		{
			btMail.interactable = false;
			badge.SetActive(false);
		}
		else if (totalNews > 0)
		{
			btMail.interactable = true;
			if (unreadNews > 0)
			{
				badge.SetActive(true);
				Text badgevalue = badge.transform.Find("tfValue").GetComponent<Text>();
				badgevalue.text = unreadNews.ToString();

				badge.SetActive(connected);
				btMail.interactable = connected;
			}
			else
			{
				badge.SetActive(false);
			}
		}
		else
		{
			btMail.interactable = false;
			badge.SetActive(false);
		}
	}

	/// <summary>
	/// Rating is unlocked first, then locked again only if a career unlock popup is queued.
	/// </summary>
	private void CheckPlayerLevelChanges(int newLevel)
	{
		SoccerRateIt.Instance.UiFlowLocksRate(false);

		// LEVEL UP
		if (newLevel > lastPlayerLevel && lastPlayerLevel > 0)
		{
			ServerConnection.Instance.SpecialEventStatusRequest();

			// Find the level up lower or equals newLevel
			for (int i = lastPlayerLevel + 1; i <= newLevel; i++)
			{
				if (i == CareerManager.CAREER_UNLOCK_LEVEL)
				{
					UIManager.Instance.PushPopup("CareerUnlockedPopup");
					GameManager.CanShowFreeSpinAvailable = false;
					SoccerRateIt.Instance.UiFlowLocksRate(true);
				}
			}
		}
		lastPlayerLevel = newLevel;
	}

	/// <summary>
	/// The first request wins, and later calls return until Update consumes pageToGo. Setting
	/// exiting blocks other buttons during the exit animation.
	/// </summary>
	private void GoToPageInternal(string pageName)
	{
		if (pageToGo != string.Empty)
			return;

		pageToGo = pageName;
		exiting = true;
		anim.SetBool("entering", false);

		startPageMenu.StartMenuExitAnim();

		Manager<TutorialManager>.Get().AnimateItems(true);

		UI3DManager.Get().HideScene();

		GameManager.Instance.OnChangingToPage(pageName);
	}

	public void OnSpinWinClick()
	{
		UIRoot.Instance.ShowWheelPanel();
	}

	/// <summary>
	/// Goes straight to OpenBagPage, bypassing pageToGo and the exit animation.
	/// </summary>
	public void GoToOpenBagPage(TimedBag slot)
	{
		UIShopPopup.SelectedBagCategory = slot.data.Category;
		UIOpenBagPage.TimedBagSlot = slot.slotId;
		UIManager.Instance.GoToPage("OpenBagPage");
		GameManager.Instance.OnChangingToPage("OpenBagPage");
	}

	public void ToggleLoading(bool value)
	{
		loadingBG.SetActive(value);
	}

	/// <summary>
	/// True only when no page change is pending, layer 0 is in the MainPageEnter state, and that
	/// state has played to normalized time 1 or beyond.
	/// </summary>
	public bool IsPageEnterAnimDone()
	{
		bool result = false;

		if (pageToGo == string.Empty)
		{
			if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageEnterId)
			{
				if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
				{
					result = true;
				}
			}
		}

		return result;
	}

	public void Signal_OnFacebookClick()
	{
	}

	/// <summary>
	/// Inputs stay disabled after this, with the wait panel shown while the Facebook login
	/// proceeds.
	/// </summary>
	public void LoginWithFacebookWithPrize()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (exiting)
			return;

		GameAudioManager.Instance.PlaySound("click");

		LoginManager.Instance.LoginWithFacebook(LoginManager.ConnectionSituation.FacebookPrize);
		UIRoot.InputsEnabled = false;
		UIRoot.Instance.ShowWaitConnectionPanel(false);
	}

	/// <summary>
	/// If not logged in through Facebook, the invite login panel opens. Without the user_friends
	/// permission, a request is made and the method returns, so a second tap is needed after
	/// granting it.
	/// </summary>
	public void PlayWithFriendsClick()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (!UIRoot.IsInputValid)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		if (UIRoot.Instance.infoTimedBagPanel.activeInHierarchy)
			return;

		GameAudioManager.Instance.PlaySound("click");

		bool hasFBConnection = PlayerData.Instance.loginData.realm == soccer.create_session.realm_enum.FACEBOOK;

		if (!hasFBConnection)
		{
			UIRoot.Instance.ShowFacebookInviteLoginPanel();
		}
		else
		{
			if (!SoccerFacebook.Instance.CheckPermission("user_friends"))
			{
				SoccerFacebook.Instance.RequestPermission(delegate { }, "user_friends");
				return;
			}
			GoToPageInternal("PlayWithFriendsPage");

			if (UIUserPanel.goingToGiftingPage)
			{
				// Opens the gift section only if the user panel asked for it and the inbox has
				// gifts. The request flag is always cleared.
				UIPlayWithFriendsPage.requestedSection = GiftingManager.Instance.GetInboxGiftsBadgeCount() > 0 ? UIPlayWithFriendsPage.Sections.GiftSection : UIPlayWithFriendsPage.Sections.playSection;
				UIUserPanel.goingToGiftingPage = false;
			}
			else
				UIPlayWithFriendsPage.requestedSection = UIPlayWithFriendsPage.Sections.playSection;
		}
	}

	public void PlayCareerClick()
	{
		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("click");

		StartCoroutine(LoadCareerCoroutine());
	}

	/// <summary>
	/// exiting is set right away so no other button acts during the 0.2 s wait before the career
	/// page is requested.
	/// </summary>
	private IEnumerator LoadCareerCoroutine()
	{
		exiting = true;

		Manager<UILoader>.Get().LoadingStart(false, false);

		yield return new WaitForSeconds(0.2f);

		UICareer3DPage.fromMain = true;
		UICareer3DPage.FromReward = false;
		GoToPageInternal("Career3DPage");
	}

	public void OnLuckyShot()
	{
		if (exiting)
			return;

		GameAudioManager.Instance.PlaySound("menu_click");
		Manager<LuckyShotManager>.Get().Setup();
	}

	/// <summary>
	/// Sets pageToGo directly, without setting exiting. Update waits for the stage to load and then
	/// starts a practice match. Until then, GoToPageInternal requests are ignored.
	/// </summary>
	public void PlayPracticeClick(int type = 0)
	{
		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("menu_click");

		// Practice Simulation
		GameManager.Instance.GameplayTypeForOffgame = GameManager.GameplayTypes.Practice;
		SoccerAnalyticsEvents.Instance.OnPracticeBegin();
		UIRoot.InputsEnabled = false;
		pageToGo = "PracticeFake";
		UIFader.FadeToBlack(0, 0);
		GameManager.Instance.CurrentTierId = 1;
		StageGraphicManager.Instance.LoadStage("Stage_02", true, true);
		GameManager.Instance.IsOffgame = false;
	}

	// Play multiplayer Free Kicks
	public void PlayMultiplayerFreeKicks()
	{
		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("menu_click");

		GameManager.Instance.GameplayTypeForOffgame = GameManager.GameplayTypes.Penaltykick;

		UIRoot.InputsEnabled = false;
		// tiersData is read by key here. Update iterates it as key/value pairs.
		TierData tierData = ConfigurationManager.Instance.tiersData[4];

		GameManager.Instance.CurrentTierId = tierData.id;
		bool isExternalServerStage = (tierData.package != StagePackage.Local);

		UIMatchMakingPage.StageToLoad = tierData.stageName;
		UIMatchMakingPage.StageIsExternal = isExternalServerStage;
		GoToPageInternal("TiersPage");
	}

	// Play multiplayer 1vs1 match
	public void PlayMultiplayer1VS1Click()
	{
		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("menu_click");

		GoToPageInternal("CharacterPage");
	}

	/// <summary>
	/// Same setup as PlayMultiplayerShootingRace, but without the offline fallback. The pricier
	/// tier is shown only outside the first session and only in the default tier-selection test
	/// mode.
	/// </summary>
	public void Signal_OnPlayCareer()
	{
		// Career AI
		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime )
			return;

		GameAudioManager.Instance.PlaySound("menu_click");

		GameManager.Instance.GameplayTypeForOffgame = GameManager.GameplayTypes.TargetRace;

		UIRoot.InputsEnabled = false;

		UITiersPage.ShowMoreExpensiveTier = !GameManager.Instance.FirstSession;
		if (!SoccerABTests.Instance.UseTierSelectionModeDefault)
		{
			UITiersPage.ShowMoreExpensiveTier = false;
		}

		TierData tierData = ConfigurationManager.Instance.tiersData[1];
		GameManager.Instance.CurrentTierId = tierData.id;
		bool isExternalServerStage = (tierData.package != StagePackage.Local);

		UIMatchMakingPage.StageToLoad = tierData.stageName;
		UIMatchMakingPage.StageIsExternal = isExternalServerStage;
		GoToPageInternal("TiersPage");
	}


	// Play multiplayer ShootinRace
	public void PlayMultiplayerShootingRace()
	{
		if (exiting)
			return;

		bool connected = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;


		// Offline play falls back to practice before the cooldown check. PlayPracticeClick applies
		// its own cooldown.
		if (!connected)
		{
			PlayPracticeClick();
			return;
		}

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("menu_click");

		// Race to target
		GameManager.Instance.GameplayTypeForOffgame = GameManager.GameplayTypes.TargetRace;

		UIRoot.InputsEnabled = false;
		UITiersPage.ShowMoreExpensiveTier = !GameManager.Instance.FirstSession;
		if (!SoccerABTests.Instance.UseTierSelectionModeDefault)
		{
			UITiersPage.ShowMoreExpensiveTier = false;
		}
		TierData tierData = ConfigurationManager.Instance.tiersData[1];
		GameManager.Instance.CurrentTierId = tierData.id;
		bool isExternalServerStage = (tierData.package != StagePackage.Local);

		UIMatchMakingPage.StageToLoad = tierData.stageName;
		UIMatchMakingPage.StageIsExternal = isExternalServerStage;
		GoToPageInternal("TiersPage");
	}

	public void OnGiftingRelease()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;
		GameAudioManager.Instance.PlaySound("menu_click");

		string permission = "user_friends";

		// Permission is requested only when the login realm is not Facebook. Facebook users get
		// just the click sound here.
		bool hasFBConnection = PlayerData.Instance.loginData.realm == soccer.create_session.realm_enum.FACEBOOK;
		if (!hasFBConnection)
		{
			SoccerFacebook.Instance.RequestPermission(delegate { }, permission);
		}
	}

	public void OnGiftingDisabledRelease()
	{
		if (!UIRoot.InputsEnabled)
			return;

		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;
		GameAudioManager.Instance.PlaySound("menu_click");

		// Only raises the flag. GameManager.CheckFacebookInviteLogin, polled in Update, acts on
		// it.
		GameManager.ShowFacebookInviteLogin = true;
	}

	public void PlayMinigamesClick()
	{
		if (exiting)
			return;

		if (TimeManager.time - lastNewsClickTimer < newsClickInputDisabledTime)
			return;

		GameAudioManager.Instance.PlaySound("menu_click");
		UIRoot.Instance.ShowMinigamesPanel();
	}

	// Do nothing
	private void IgnoreNewsFeedUrgent()
	{

	}

	// Urgent Notifications
	private bool CheckNewsFeedUrgent(bool checkUIElements)
	{
		if (exiting)
			return false;

		if (UIFader.IsActive() || UIRoot.Instance.PlayWithFriendsPage.gameObject.activeInHierarchy)
			if (checkUIElements)
				return false;
		if (UIRoot.Instance.IsPanelActive() && checkUIElements)
			return false;
		if (UIManager.Instance.FrontPopup != null && checkUIElements)
			return false;

		if (!Manager<TutorialManager>.Get().GetStateDone(typeof(OpenTimedBagsTutorial)))
			return false;

		if (SoccerNewsfeed.Instance != null)
		{
			if (SoccerNewsfeed.Instance.ParametersCheckIsAllowed())
			{
				UpdateNewsfeedButton();

				if (SoccerNewsfeed.Instance.AreThereShowableUrgents())
				{
					ServerConnection.Instance.DisableConnectionTimeout();
					SoccerNewsfeed.Instance.ShowUrgentBoard();
					if (BasketballPopupPriorityManager.Instance != null)
						BasketballPopupPriorityManager.Instance.IsShownHightPriorityPopup();
					return true;
				}
			}
			else
			{
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Called once from Signal_OnShow. It stores the baseline that CheckPlayerLevelChanges compares
	/// against.
	/// </summary>
	private void PageInitialize()
	{
		lastPlayerLevel = PlayerData.Instance.userData.level;

		pageInitialized = true;
	}

	/// <summary>
	/// Per frame: advance the FreeKicksUnlocked tutorial, then either carry out a pending
	/// navigation or run the throttled checks. While offline, the buttons are refreshed every
	/// frame.
	/// </summary>
	void Update()
	{
		if (Manager<TutorialManager>.Get().IsInState(typeof(FreeKicksUnlocked)))
		{
			Manager<TutorialManager>.Get().Step();
		}

		if (pageToGo != string.Empty)
		{
			if (pageToGo.Equals("PracticeFake"))
			{
				if (StageGraphicManager.Instance.IsLoaded)
				{
					pageToGo = string.Empty;

					// The foreach keeps overwriting the id, so the last tier with a matching
					// gameplay type is used.
					var typeToMatch = GameManager.UsePracticeSolo ? GameManager.GameplayTypes.Practice : GameManager.GameplayTypes.AlwaysSaveTiming;
					foreach (var pair in ConfigurationManager.Instance.tiersData)
						if (pair.Value.gameplayType == typeToMatch)
							GameManager.Instance.CurrentTierId = pair.Value.id;

					ServerConnection.Instance.CurrentState = ClientState.Playing;

					// The match starts from a fresh TierData marked Practice. The tier id chosen
					// above stays in GameManager.
					var data = new TierData();
					data.gameplayType = GameManager.GameplayTypes.Practice;
					GameManager.Instance.StartGameplay(data, 1);

					Manager<UIManager>.Get().GoToPage("IngamePage");
				}
			}
			else
			{
				// pageToGo is cleared before navigating, so the request is consumed once and new
				// requests can be made.
				string pageToMove = pageToGo;
				pageToGo = string.Empty;

				UIManager.Instance.GoToPage(pageToMove);
			}
		}
		else if (TimeManager.time - this.upTimer > 0.2f && !ConfigurationManager.IsUploadingConfig)
		{
			this.upTimer = TimeManager.time;

			GameManager.Instance.CheckFacebookLoginPrize();
			GameManager.Instance.CheckFacebookLoginName();
			SoccerPromotions.Instance.TriggerAbTestEvents();
			GameManager.Instance.CheckUpdateConfigNeeded();
			GameManager.Instance.CheckUpgradeGameInvite();
			GameManager.Instance.CheckUpgradeGamePrize();
			GameManager.Instance.CheckFirstSessionGift();
			GameManager.Instance.CheckCompetitionPrize();
			GameManager.Instance.CheckShowLastCompetitionLeagueResult();
			GameManager.Instance.CheckUpgradeInfoPanel();
			CheckNewsFeedUrgent(true);
			GameManager.Instance.CheckRewardedLinksPopup();
			GameManager.Instance.CheckPromotionPopup();

			GameManager.Instance.CheckFacebookInviteLogin();
			GameManager.Instance.CheckFacebookInvitePrize();

			if (ConfigurationManager.Instance.SpinAndWinIsEnabled())
				GameManager.Instance.CheckFreeSpin();

			GameManager.Instance.CheckRateIt();
		}

		if (isOffline)
			RefreshButtons();
	}

	void FooterHandlerInterface.Initialize()
	{

	}

	/// <summary>
	/// Does nothing if no FooterManager exists. Otherwise it attaches the footer in main mode and
	/// rebinds the three button fields to the footer's buttons.
	/// </summary>
	void FooterHandlerInterface.Setup()
	{
		if (FooterManager.Instance)
		{
			FooterManager.Instance.Setup(gameObject, FooterBar.FooterStatus.main);

			// Setup the Buttons.
			customizeButton = FooterManager.Instance.Footer.BtnCustomize;
			playWithFriendButton = FooterManager.Instance.Footer.BtnFriend;
			shopButton = FooterManager.Instance.Footer.shopButton;
		}
	}

	/// <summary>
	/// Hides the footer bar. Called from Signal_OnHide.
	/// </summary>
	void FooterHandlerInterface.OnHide()
	{
		FooterManager.Instance.HideBar();
	}

	void FooterHandlerInterface.OnHomeClick(object sender, EventArgs e)
	{

	}

	/// <summary>
	/// Footer clicks reuse the page's own handlers, so the same input, exiting and cooldown guards
	/// apply.
	/// </summary>
	void FooterHandlerInterface.OnFriendClick(object sender, EventArgs e)
	{
		PlayWithFriendsClick();
	}

	void FooterHandlerInterface.OnCustomizeClick(object sender, EventArgs e)
	{
		Signal_OnCustomizeRelease();
	}

	void FooterHandlerInterface.OnShopClick(object sender, EventArgs e)
	{
		Signal_OnShopRelease();
	}
}
