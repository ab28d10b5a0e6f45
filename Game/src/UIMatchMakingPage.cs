/*
 * Runs the matchmaking screen from the moment it opens until the match starts. When the page is
 * shown, Signal_OnShow resets the round state, fills in the player's side and sets up the tier fee
 * and logo. The server's game_starting message reaches OnOpponentChoosen, which fills in the
 * opponent, spends the entry fee and requests the opponent's avatar. Update then works through a
 * chain of timestamp fields, each set to -1 while idle: avatar timeout, opponent reveal, stadium
 * load, fee-to-jackpot coin animation, and finally StartMatch once the stage is loaded. Static
 * flags such as isRematching, BackToCareer and StageToLoad are set or read by other screens, and
 * the back button leaves the queue after a delay based on round-trip time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using StateManagement;
using Soccer;
using DALTETEC.Core;

public class UIMatchMakingPage : MonoBehaviour
{
	/// <summary>
	/// Passed to CurrencyBarManager on show so the shared currency bar is placed inside this page.
	/// </summary>
	public RectTransform								currencyBarPlaceholder;

    public GameObject                                   userPanelPrefab;
    public RectTransform                                userPanelPlaceholder;
    [HideInInspector]
    public UIUserPanel                                  userPanel;
	
    //content root
    public GameObject 									tierPanelRoot;
    public Image                                        tierImageName;
    public RawImage                                     tierImageCareer;
    public Image 	                                    tierImageBgLeft;
    public Image 	                                    tierImageBgRight;
    public Animator                                     anim;
    public Text                                         tfPlayerName;
    public GameObject                                   PlayerStar;
    public Text                                         tfPlayerLevel;
    public Text                                         tfOpponentName;
    public GameObject                                   OpponentStar;
    public Text                                         tfOpponentLevel;
    public Image 		                                avatarImage;
    public Image 		                                avatarImageOpponent;
    public Animation 	                                opponentPanelAnim;

    public UIFloatingImageController                    playerCoinsAnim;
    public UIFloatingImageController                    opponentCoinsAnim;
    public Animation                                    jackpotCoinsAnim;

	public Text 										tfError;
    public Text                                         tfJackpot;
    public Text                                         tfPlayerFee;
    public Text                                         tfOpponentFee;
    public Text                                         tfEligibleForLeaderboardWinnings;

    public Button                                       backButton;

    public Image                                        officialKitLogoPlayer;
    public Image                                        officialKitLogoOpponent;

    /// <summary>
    /// When true on show, the opponent is copied from TurnManager, no avatar is requested, and
    /// Update starts the fee sequence once the enter animation ends; it is cleared on hide and on
    /// abort.
    /// </summary>
    public static bool                                  isRematching    = false;
    public static bool                                  justExitFromMatchMaking = false;
    /// <summary>
    /// Makes the back button return to Career3DPage even outside career mode; it is cleared on
    /// hide.
    /// </summary>
    public static bool                                  BackToCareer    = false;

    /// <summary>
    /// Set only by AbortMatching and cleared on both show and hide, so it is true only while an
    /// aborted round is still on screen.
    /// </summary>
    public static bool                                  MatchingAborted = false;

    /// <summary>
    /// Compared with fullPathHash of Animator layer 0 in Update, so it must match the state path in
    /// the controller exactly or the rematch fee step never starts.
    /// </summary>
    public static int                                   pageEnterId = Animator.StringToHash("Base Layer.MatchMakingEnter");
    /// <summary>
    /// Same check for the fee state; coins spawn only after this state has played through once.
    /// </summary>
    public static int                                   pageFeeId = Animator.StringToHash("Base Layer.MatchMakingFee");

    public UISpecialEventProgressPanel                  specialProgressPanel;

    /// <summary>
    /// Kept out of serialization so the Inspector never persists it; it sends the back button to
    /// MainPage and is cleared after each back press and on hide.
    /// </summary>
    [System.NonSerialized]
    public bool                                         BackButton_GoToMainPage = false;   

    /// <summary>
    /// Gate for the opponent reveal in Update: false while the opponent slot is spinning, true once
    /// the reveal has run, so the reveal fires once per round.
    /// </summary>
    public static bool                                  matchedOpponent = false;

    /// <summary>
    /// Preloaded on show, and loaded instead of the tier stage when a special event is active.
    /// </summary>
    public static string                                StageToLoad = string.Empty; 
    public static bool                                  StageIsExternal = false;



    [Header("Events section")]
    public GameObject                                   tierPanelForEventsRoot;
    public Image                                        eventImageLogo;
    public Image                                        eventImageBgLeft;
    public Image                                        eventImageBgRight;
    public Canvas                                       eventImageCanvas;
    public Transform                                    particleEventPlaceholder;
    public Sprite                                       wcSprite;

    /// <summary>
    /// Set when the fee sequence should run, either after the reveal or after the rematch enter
    /// animation; Update then waits for the fee Animator state.
    /// </summary>
    private bool								        feeStart = false;
    private bool 								        coinsAnimStarted = false;
    /// <summary>
    /// Soft currency read on show, before OnOpponentChoosen spends the fee, so the bar can count
    /// down from this value by the fee amount.
    /// </summary>
    private OuLong                                      coinsOnEnter;
    /// <summary>
    /// Time the coin animation began, or -1 while no coin animation runs; AbortMatching uses it to
    /// know whether there is anything to stop.
    /// </summary>
    private float								        coinsAnimStartTime = -1;
    /// <summary>
    /// Time the opponent's data or avatar first arrived, or -1; it starts the reveal timer in
    /// Update and is only written when still negative.
    /// </summary>
    private float                                       opponentDataReceivedTime = -1;
    /// <summary>
    /// Absolute time at which StartMatch may run, or -1; Update also waits for the stage to be
    /// loaded.
    /// </summary>
    private float                                       startMatchTimer = -1;

    /// <summary>
    /// Read from ServerConnection on the first match found and reused afterwards; opponent names
    /// starting with it get the default avatar.
    /// </summary>
    private string                                      guestUserPrefix = string.Empty;
    /// <summary>
    /// Fetched lazily on the first back press and used as the upper bound on the leave delay.
    /// </summary>
    private float                                       maxWaitExitTime = -1.0f;
    /// <summary>
    /// Time the opponent avatar was requested, or -1; if it stays set longer than
    /// MaxOpponentAvatarRequestTime, Update falls back to the built-in default avatar.
    /// </summary>
    private float                                       opponentAvatarRequestTime = -1.0f;
    private float                                       MaxOpponentAvatarRequestTime = 2.0f;
    /// <summary>
    /// Seconds left before the stage is loaded, counted down with deltaTime; -1 means no load is
    /// pending.
    /// </summary>
    private float                                       loadStadiumCountdown = -1;
    private TierData                                    tierData = null;

    /// <summary>
    /// Tier id taken from the server's game metadata; Update uses it to pick the stage name outside
    /// special events.
    /// </summary>
    private int                                         pendingTierId = -1;

    /// <summary>
    /// Time of the last SetupTierLogo retry; starting at -1 means the first Update check fires at
    /// once.
    /// </summary>
    private float                                       imagesReadyTime = -1.0f;
    /// <summary>
    /// False until SetupTierLogo finds a logo image, and Update retries every 0.2 s while it stays
    /// false.
    /// </summary>
    private bool                                        imagesReady = false;
    /// <summary>
    /// Upper limit on waiting for the opponent's equipped items to load before the reveal; replaced
    /// on show by the configured value if that is positive.
    /// </summary>
    private float                                       maxTimeToWaitForLoadInRamOfItems = 4f;

    /// <summary>
    /// Particle effect spawned under particleEventPlaceholder for a special event logo;
    /// HideEventParticles destroys it.
    /// </summary>
    private ParticleSystem                              eventParticleEffect = null;

    /// <summary>
    /// Shows the error label in the given colour and text, and hides the leaderboard-eligibility
    /// line.
    /// </summary>
    public void SetErrorText(string text, Color textColor, bool loadingVisible = true)
    {
        tfError.gameObject.SetActive(true);
        tfError.color = textColor;
        tfError.text = text;

		tfEligibleForLeaderboardWinnings.gameObject.SetActive (false);
    }

    public void IsEligibleForLeaderboardWinnings(bool value)
    {
    }

    /// <summary>
    /// Handles the server's game_starting message. It moves the app state to OpponentFound, clears
    /// matchedOpponent so Update runs the reveal, fills in the opponent's name, perceived level and
    /// kit logo, and hides the back button. The avatar is requested only when not rematching and
    /// the device has a network; guests get the default avatar URL in the permanent cache category.
    /// If no request is made, the data time is stamped at once so the reveal can go ahead, and with
    /// no network the bot is enabled. If the server picked a different tier, the page is rebound to
    /// it, and then the career-stage or tier entry fee is spent.
    /// </summary>
    public void OnOpponentChoosen(global::soccer.game_starting data)
    {
        AppStateManager.Get().ChangeState(State.MatchMakingPage, "OpponentFound");

        UIMatchMakingPage.matchedOpponent = false;

        // Raise match making end event
        SoccerAnalyticsEvents.Instance.OnMatchMakingEnd("success", data.match_id);

        if (guestUserPrefix == string.Empty)
        {
            guestUserPrefix = ServerConnection.Instance.guestPrefix;
        }

        SetupOpponentName(data.opponent_display_name);
        SetupOpponentLevel(data.opponent_id, data.opponent_level);
        SetupOpponentOfficialKitLogo();

        backButton.gameObject.SetActive(false);
        string statsImageCategory = SpriteCacheManager.TEMPORARY_CATEGORY;
        string statsAvatarUrl = ServerConnection.Instance.GetAvatarUrl(data.opponent_id, ServerConnection.AvatarUrlSizeTier.Default);
        // Guest names share the default avatar, so it is fetched from the default URL and kept in
        // the permanent category rather than the temporary one.
        if (data.opponent_display_name.StartsWith(guestUserPrefix))
        {
            statsImageCategory = SpriteCacheManager.PERMANENT_CATEGORY;
            statsAvatarUrl = ServerConnection.Instance.GetDefaultAvatarUrl();
        }

        // Rematches already have the avatar from the previous match in TurnManager, so no request
        // is made then.
        if (!isRematching && Application.internetReachability != NetworkReachability.NotReachable)
        {
            opponentAvatarRequestTime = TimeManager.time;
            SpriteCacheManager.Instance.GetSpriteFromCache(statsAvatarUrl, statsImageCategory, OnOpponentImageReceived, OnOpponentImageFailedReceived);
        }
        else
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                GameManager.BotEnabled = true;
            }

            // With no request to wait for, stamping now lets Update start the reveal timer right
            // away.
            opponentDataReceivedTime = TimeManager.time;
        }
        
        // The server can match into another tier than the one chosen; AdjustPageForDifferentTier
        // replaces tierData and the fee labels before the fee is read below.
        if (data.game_metadata.tier_id != tierData.id)
        {
            AdjustPageForDifferentTier(data.game_metadata.tier_id);
        }
        
		// The fee is spent here, before any animation; the coin animation in Update only shows
		// this already-made deduction, counting down from coinsOnEnter.
		int tierFee = GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.entryFee : tierData.entryFee;
        PlayerData.Instance.SpendSoftCurrency(tierFee);
        // Cancels any pending stage load; the reveal in Update sets the countdown to 0.25 s.
        loadStadiumCountdown = -1;

        if (data != null && data.game_metadata != null)
        {
            // Kept for Update, which turns it into a stage name when the load countdown ends.
            pendingTierId = data.game_metadata.tier_id;
        }
    }

    /// <summary>
    /// Makes the given tier current in GameManager, reloads tierData from configuration, writes the
    /// tier's entry fee to both fee labels and refreshes the tier logo.
    /// </summary>
    private void AdjustPageForDifferentTier(int tierId)
    {
        GameManager.Instance.CurrentTierId = tierId;
        tierData = ConfigurationManager.Instance.tiersData[GameManager.Instance.CurrentTierId];

        tfPlayerFee.text = StringUtils.FormatGroupSeparator(tierData.entryFee);
        tfOpponentFee.text = StringUtils.FormatGroupSeparator(tierData.entryFee);

        SetupTierLogo();
    }

    /// <summary>
    /// Wraps the downloaded texture in a sprite that covers the whole image with a centred pivot,
    /// shows it, and stores it in TurnManager, where a later rematch reads it on show. Clearing the
    /// request time stops the Update timeout from replacing it.
    /// </summary>
    private void OnOpponentImageReceived(Texture2D tex, string requestedUrl)
    {
        Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        SetupOpponentAvatarImage(spr);

        TurnManager.Instance.OpponentAvatarSprite = spr;

        // Only the first arrival of opponent data starts the reveal timer, so a later avatar does
        // not push the reveal back.
        if (opponentDataReceivedTime < 0)
        {
            opponentDataReceivedTime = TimeManager.time;
        }

        opponentAvatarRequestTime = -1.0f;
    }

    /// <summary>
    /// Sprite variant of the same handler; the Update timeout calls it directly with the built-in
    /// default avatar sprite.
    /// </summary>
    private void OnOpponentImageReceived(Sprite sprite, string requestedUrl)
    {
        SetupOpponentAvatarImage(sprite);

        TurnManager.Instance.OpponentAvatarSprite = sprite;

        if (opponentDataReceivedTime < 0)
        {
            opponentDataReceivedTime = TimeManager.time;
        }

        opponentAvatarRequestTime = -1.0f;
    }

    /// <summary>
    /// On failure it asks for the default avatar. If that also fails it asks no more, and the
    /// 2 s timeout in Update shows the built-in default avatar.
    /// </summary>
    private void OnOpponentImageFailedReceived(string requestedUrl)
    {
        if (requestedUrl == ServerConnection.Instance.GetDefaultAvatarUrl())
        {
            return;
        }

        SpriteCacheManager.Instance.GetSpriteFromCache(ServerConnection.Instance.GetDefaultAvatarUrl(), SpriteCacheManager.PERMANENT_CATEGORY, OnOpponentImageReceived, OnOpponentImageFailedReceived);
    }

    /// <summary>
    /// Fills the opponent side from a full user record, avatar included; unlike the image handlers
    /// it leaves the avatar request timer running.
    /// </summary>
    public void OnOpponentDataReceived(PlayerData.UserData data)
    {
        SetupOpponentAvatarImage(data.avatar);
        SetupOpponentName(data.diplay_name);
        SetupOpponentLevel(data.id, data.level);
        SetupOpponentOfficialKitLogo();

        if (opponentDataReceivedTime < 0)
        {
            opponentDataReceivedTime = TimeManager.time;
        }
    }

	/// <summary>
	/// Prepares a fresh matchmaking round each time the page opens. It sets the app state, clears
	/// panels, popups and the running game, shows the 3D matchmaking scene and a non-interactive
	/// currency bar, and records the coin balance. It fills in the player's side, either copies the
	/// rematch opponent or starts the spinning opponent slot, and resets every fee, reveal and load
	/// timer to -1. Finally it reads the current tier, sets fee labels and the objective title,
	/// swaps in the event panel in special-event mode, restarts the Animator from the enter state
	/// and preloads StageToLoad.
	/// </summary>
	void Signal_OnShow(UIPage page)
    {
        AppStateManager.Get().ChangeState(State.MatchMakingPage, "WaitingForOpponent");

        float configuredMaxTimeToWait = ConfigurationManager.Instance.GetMaxTimeToWaitForLoadInRamOfItems();

        // A configured value of zero or less keeps the current wait limit, which starts at 4 s.
        if (configuredMaxTimeToWait > 0)
        {
            maxTimeToWaitForLoadInRamOfItems = configuredMaxTimeToWait;
        }

		tierPanelRoot.SetActive (true);
		tierPanelForEventsRoot.SetActive (false);

        UIBackgroundController.Instance.ResumeRendering();

        UIRoot.Instance.RemoveAllPanels();
        UIManager.Instance.ClearPopups();

        officialKitLogoOpponent.transform.parent.gameObject.SetActive(false);

		// A friend challenge drops career and special-event mode; wasInCareerModeBefore records
		// that career mode was left for the challenge.
		if (PlayWithFriendsManager.Instance.ChallengeActive) 
		{
			if (GameManager.isInCareerMode) 
			{
				GameManager.wasInCareerModeBefore = true;
				GameManager.isInCareerMode = false;
			}

			GameManager.isInSpecialEventMode = false;
		}

        GameplayManager.Get().QuitGame(false);
        UIMatchMakingPage.justExitFromMatchMaking = false;

        MatchingAborted = false;

        GameManager.Instance.SetupForOffgame();

        UI3DManager.Get().ShowScene("MatchMaking", true);

        tfEligibleForLeaderboardWinnings.text = LocalizationManager.Instance.GetLocaleString("matchmaking_eligible_for_leaderboards");
        tfEligibleForLeaderboardWinnings.gameObject.SetActive(false);

        CurrencyBarManager.Get().ShowCurrencyBar(currencyBarPlaceholder, false);
        CurrencyBarManager.Get().SetLerpingActiveForBoth(false);
        CurrencyBarManager.Get().CurrencyBar.UpdateInterface();

        CurrencyBarManager.Get().SetButtonActiveForBoth(false);
        
        // Read before the fee is spent in OnOpponentChoosen, so this is the balance before the
        // fee.
        coinsOnEnter = (OuLong) PlayerData.Instance.userData.softCurrency.Value;

        backButton.gameObject.SetActive(true);
        tfError.gameObject.SetActive(false);

        SetupLevelVisibility(ConfigurationManager.Instance.ShowPlayerLevelInMatchMaking());

        // Until player data is ready, dash placeholders are shown.
        if (PlayerData.Instance.dataPlayerReady)
        {
            tfPlayerName.text = PlayerData.Instance.userData.diplay_name;
            tfPlayerLevel.text = PlayerData.Instance.userData.level.ToString();

            SetupPlayerOfficialKitLogo();
        }
        else
        {
            tfPlayerName.text = "---";
            tfPlayerLevel.text = "-";
        }

        if (PlayerData.Instance.avatarReceived)
        {
            // Avatar data was already received

            SetupAvatarImage(PlayerData.Instance.userData.avatar);
        }
        else
        {
            // Ops data was not yet received, so just put a placeholder at this moment
            SetupAvatarImage(UIData.Get().DefaultAvatarSprite);
        }

        feeStart = false;
        coinsAnimStarted = false;
        coinsAnimStartTime = -1;

        opponentAvatarRequestTime = -1f;
        loadStadiumCountdown = -1;
        
        matchedOpponent = false;

        // A rematch shows the previous opponent at once; otherwise the slot animation restarts
        // from frame 0 at triple speed with a looping sound, and Update slows it down during the
        // reveal.
        if (isRematching)
        {
            tfOpponentName.text = TurnManager.Instance.OpponentName;
            tfOpponentLevel.text = TurnManager.Instance.VisibleOpponentLevel.ToString();
            avatarImageOpponent.sprite = TurnManager.Instance.OpponentAvatarSprite;
        }
        else
        {
            tfOpponentName.text = "---";
            tfOpponentLevel.text = "-";
            opponentPanelAnim["match_making_opponent_loop"].normalizedTime = 0f;
            opponentPanelAnim["match_making_opponent_loop"].speed = 3f;
            opponentPanelAnim.Sample();
            opponentPanelAnim.Play("match_making_opponent_loop");

            GameAudioManager.Instance.PlaySound("menu_slot_opponent", 1.0f, true);
        }

        // Must be set before the fee and logo code below; OnOpponentChoosen and Update also read
        // this field.
        tierData = GameManager.Instance.CurrentTierData;
        
		// Career stages have their own entry fee; every other mode uses the tier's fee.
		int tierFee = GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.entryFee : tierData.entryFee;

        GameObject matchmakingElementsGO = UIBackgroundController.Instance.matchmakingElementsGO;

        matchmakingElementsGO.SetActive(true);

        // TargetRace tiers show the shooting-race title, and every other gameplay type shows the
        // free-kicks title.
        string objectiveTitleKey = tierData.gameplayType == GameManager.GameplayTypes.TargetRace ? "menu_shooting_race" : "menu_free_kicks";
        matchmakingElementsGO.transform.Find("title/tfTitle").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString(objectiveTitleKey);

		tfJackpot.text = "0";
		tfPlayerFee.text = StringUtils.FormatGroupSeparator(tierFee);
		tfOpponentFee.text = StringUtils.FormatGroupSeparator(tierFee);

        // Special events show the progress panel and the event logo panel instead of the tier
        // panel, and save remaining lives on entry.
        if (GameManager.isInSpecialEventMode)
        {
            specialProgressPanel.gameObject.SetActive(true);
            specialProgressPanel.Setup(false);
            Manager<SpecialEventsManager>.Get().SaveRemainingLifes();

			tierPanelRoot.SetActive (false);
			tierPanelForEventsRoot.SetActive (true);
        }
        else
        {
            specialProgressPanel.gameObject.SetActive(false);
        }

		// Fees of five or more digits use the smaller font: 10000 gets size 32, while 9999 keeps
		// size 50.
		if (tierFee >= 10000)
		{
			tfPlayerFee.fontSize = 32;
			tfOpponentFee.fontSize = 32;
		}
		else
		{
			tfPlayerFee.fontSize = 50;
			tfOpponentFee.fontSize = 50;
		}

		jackpotCoinsAnim.Stop();

        // Restarts the Animator from the enter state with both flags false, so the fee state is
        // reached only when Update sets matchMade.
        anim.Play("MatchMakingEnter");
        anim.SetBool("matchMade", false);
        anim.SetBool("feeDone", false);

        opponentDataReceivedTime = -1;
        startMatchTimer = -1;

		// If no logo image is available yet, imagesReady stays false and Update keeps calling this
		// every 0.2 s.
		SetupTierLogo ();

        StageGraphicManager.Instance.PreloadStageIfNeverLoaded(StageToLoad);
    }
    
    /// <summary>
    /// Only removes the event particle effect; the rest of the page state is left as it is.
    /// </summary>
    public void ForceClose()
    {
        HideEventParticles();
    }

	/// <summary>
	/// Clears the one-shot back and rematch flags, stops both looping sounds, hides the 3D scene
	/// and matchmaking elements, and removes event particles.
	/// </summary>
	void Signal_OnHide(UIPage page)
	{
        BackToCareer = false;
        BackButton_GoToMainPage = false;

        isRematching = false;

        GameAudioManager.Instance.StopSound("menu_slot_opponent");
        GameAudioManager.Instance.StopSound("menu_money_out");

        GameObject matchmakingElementsGO = UIBackgroundController.Instance.matchmakingElementsGO;

        matchmakingElementsGO.SetActive(false);

        UI3DManager.Get().HideScene();

        tierPanelRoot.SetActive(false);
		tierPanelForEventsRoot.SetActive (false);
        HideEventParticles();

		MatchingAborted = false;
	}

    /// <summary>
    /// Stops, clears and destroys the spawned effect. Unity's bool check on the field turns false
    /// once the object is destroyed, so later calls do nothing.
    /// </summary>
    private void HideEventParticles()
    {
        if (eventParticleEffect) {
            eventParticleEffect.Stop();
            eventParticleEffect.Clear();
            Destroy(eventParticleEffect.gameObject);
        }
    }

    /// <summary>
    /// Starts leaving the queue. The delay is the round-trip time converted from milliseconds to
    /// seconds and capped by the configured exit time; for example, an RTT of 180 ms gives 0.18 s,
    /// while 5000 ms with a 2 s cap gives 2 s. The back button is hidden so it cannot be pressed
    /// again, the leave request is sent, and the page switch is done by the coroutine.
    /// </summary>
    public void Signal_OnBackRelease()
    {
        if (maxWaitExitTime < 0)
        {
            maxWaitExitTime = ConfigurationManager.Instance.GetMaxExitTierTime();
        }

        float waitForRTT = Mathf.Min(ServerConnection.Instance.GetRTT() * 0.001f, maxWaitExitTime);

        backButton.gameObject.SetActive(false);

        GameAudioManager.Instance.PlaySound("click", false);
        ServerConnection.Instance.SendLeaveGameQueue();

        // Raise match making end event
        if (SoccerAnalyticsEvents.Instance != null)
            SoccerAnalyticsEvents.Instance.OnMatchMakingEnd("back_button", string.Empty);

        StartCoroutine(Signal_OnBackReleaseDelayed(waitForRTT));
    }

    /// <summary>
    /// After the delay, checks whether the server has already moved the client into Playing; if so,
    /// the match goes ahead and nothing here runs. Otherwise it picks where to go, in this order:
    /// career, the active special event's page, MainPage for challenges and bot tutorials, and
    /// TiersPage otherwise.
    /// </summary>
    private IEnumerator Signal_OnBackReleaseDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);

        bool alreadyEnteredInGame = ServerConnection.Instance.CurrentState == ClientState.Playing;

        if (!alreadyEnteredInGame)
        {
            bool wasChallengeActive = false;

            // Leaving during a friend challenge closes the challenge and sends the player to
            // MainPage, unless the career check below applies first.
            if (PlayWithFriendsManager.Instance.ChallengeActive)
			{
				wasChallengeActive = true;
				BackButton_GoToMainPage = true;
				PlayWithFriendsManager.Instance.OnMatchAcceptedOrDeclined ();
				PlayWithFriendsManager.Instance.ChallengeActive = false;
			}

            if (TutorialManager.Get().IsInState(typeof(MatchWithBotShootingRace)) ||
                TutorialManager.Get().IsInState(typeof(MatchWithBotFreeKicks)))
            {
                BackButton_GoToMainPage = true;
            }

            if (GameManager.isInCareerMode ||  BackToCareer)
            {
                // The loading screen is shown only when a challenge is left back into career.
                if (wasChallengeActive)
                {
                    UILoader.Get().LoadingStart(false, true);
                }

                ServerConnection.Instance.LeaveGameQueue("Career3DPage");
            }
            else if (GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent())
            {
                UISpecialEventProgressPage.AnimateEntrance = false;
                var customEventTag = Manager<SpecialEventsManager>.Get().GetActiveEvent(false).thisEvent.customEventTag;
                string leavePage = null;
				// An ongoing event returns to its progress page and an event in its UI-ended state
				// returns to its buffer reward page; with neither, or no page name, the player
				// goes to MainPage.
				if (Manager<SpecialEventsManager>.Get().GetActiveEvent(false).IsInOngoingState()) 
                {
                    leavePage = Manager<CustomViewManager>.Get().GetSpecialEventProgressPageName(customEventTag);
                } 
                else if (Manager<SpecialEventsManager>.Get().GetActiveEvent(false).IsInUIEndedState()) 
                {
                    leavePage = Manager<CustomViewManager>.Get().GetSpecialEventBufferRewardPageName(customEventTag);
                }

                if (string.IsNullOrEmpty(leavePage))
                    leavePage = "MainPage";

                ServerConnection.Instance.LeaveGameQueue(leavePage);

            }
            else if (BackButton_GoToMainPage)
            {
                ServerConnection.Instance.LeaveGameQueue("MainPage");
            }
            else
            {
                ServerConnection.Instance.LeaveGameQueue("TiersPage");
            }

            HideEventParticles();

            BackButton_GoToMainPage = false;
        }
    }

    /// <summary>
    /// Refreshes the player's avatar once it arrives after the page was shown with the placeholder.
    /// </summary>
    private void OnPlayerAvatarReceived()
    {
        SetupAvatarImage(PlayerData.Instance.userData.avatar);
    }



    /// <summary>
    /// Both currency plus buttons open the same shop popup.
    /// </summary>
    private void OnSoftCurrencyPlusRelease()
    {
        UIManager.Instance.PushPopup("ShopScrollerPage");
    }

    private void OnHardCurrencyPlusRelease()
    {
        UIManager.Instance.PushPopup("ShopScrollerPage");
    }
    
    /// <summary>
    /// Ends the round when the opponent leaves during matchmaking. It records a 0-0 result and sets
    /// the bar to the balance after the fee, because the fee was already spent; for example, 5000
    /// coins on entry with a 500 fee shows 4500. It shows the opponent-left message, whose callback
    /// leaves the queue, stops any running coin animation, and sets every timer back to -1 so
    /// Update does nothing more this round.
    /// </summary>
    private void AbortMatching()
    {
        ServerConnection.Instance.CurrentEndGameStatus.SetMatchWon(0, 0);
        GameManager.Instance.PlayerHits = 0;
        GameManager.Instance.OpponentHits = 0;
		
		int tierFee = GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.entryFee : tierData.entryFee;

        CurrencyBarManager.Get().CurrencyBar.SetSoftCurrencyValue(coinsOnEnter.Value - (ulong) tierFee);

        UIRoot.AvoidChallenges = true;
        UIRoot.Instance.ShowFeedbackMessage(LocalizationManager.Instance.GetLocaleString("gameend_opponent_left_title"), LocalizationManager.Instance.GetLocaleString("gameend_opponent_left_descr"), 0.58f, AbortMatchingCallback);
        
        ServerConnection.Instance.OpponentDisconnect = true;

        MatchingAborted = true;

        if (coinsAnimStartTime > 0.0f)
        {
            GameAudioManager.Instance.StopSound("menu_money_out");
            playerCoinsAnim.StopSpawn();
            opponentCoinsAnim.StopSpawn();
            jackpotCoinsAnim.Stop();
            coinsAnimStartTime = -1;
        }

        opponentDataReceivedTime = -1;
        opponentAvatarRequestTime = -1;
        loadStadiumCountdown = -1;

        isRematching = false;

        feeStart = false;
        startMatchTimer = -1;
    }

    /// <summary>
    /// Runs when the opponent-left message closes: allows challenges again and leaves the queue for
    /// RewardPage.
    /// </summary>
    private void AbortMatchingCallback()
    {
        UIRoot.AvoidChallenges = false;
        ServerConnection.Instance.LeaveGameQueue("RewardPage", false);
    }

    /*************************************************************************/
    // SETUP UI
    private void SetupAvatarImage(Sprite sprite)
    {
		avatarImage.sprite = sprite;
    }

    /// <summary>
    /// Shows the player's official kit logo when an official kit is equipped for index 2, using the
    /// first equipped item's sprite at its native size; otherwise it hides the logo's parent.
    /// </summary>
    private void SetupPlayerOfficialKitLogo()
    {
        if (global::soccer.PlayerCustomizationDataManager.Get().HasOfficialKit(2))
        {
            officialKitLogoPlayer.transform.parent.gameObject.SetActive(true);
            officialKitLogoPlayer.sprite = CharacterCustomizationManager.Get().GetCustomizationItem(global::soccer.PlayerCustomizationDataManager.Get().GetOfficialKitEquippedItems(2)[0]).model.officialKitSprite;
            officialKitLogoPlayer.SetNativeSize();
        }
        else
        {
            officialKitLogoPlayer.transform.parent.gameObject.SetActive(false);
        }
    }



    private void SetupOpponentAvatarImage(Sprite sprite)
    {
		avatarImageOpponent.sprite = sprite;
    }

    /// <summary>
    /// Shows or hides both level stars, changing each one only when its state differs and skipping
    /// any star that is not assigned.
    /// </summary>
    private void SetupLevelVisibility(bool visibility)
    {
        if (visibility)
        {
            if (PlayerStar != null && !PlayerStar.activeSelf)
            {
                PlayerStar.SetActive(true);
            }

            if (OpponentStar != null && !OpponentStar.activeSelf)
            {
                OpponentStar.SetActive(true);
            }
        }
        else
        {
            if (PlayerStar != null && PlayerStar.activeSelf)
            {
                PlayerStar.SetActive(false);
            }

            if (OpponentStar != null && OpponentStar.activeSelf)
            {
                OpponentStar.SetActive(false);
            }
        }
    }

    private void SetupOpponentName(string value)
    {
        tfOpponentName.text = value;
    }

    /// <summary>
    /// The label shows the level LevelPerceptionManager returns for this id and raw level, not the
    /// raw level itself.
    /// </summary>
    private void SetupOpponentLevel(string id, int level)
    {
        int showedLevel = LevelPerceptionManager.Get().GetVisiblePlayerLevel(id, level);
        tfOpponentLevel.text = showedLevel.ToString();
    }

    /// <summary>
    /// Same as the player kit logo, but uses the opponent's customization data.
    /// </summary>
    private void SetupOpponentOfficialKitLogo()
    {
        if (global::soccer.OpponentCustomizationDataManager.Get().HasOfficialKit(2))
        {
            officialKitLogoOpponent.transform.parent.gameObject.SetActive(true);
            officialKitLogoOpponent.sprite = CharacterCustomizationManager.Get().GetCustomizationItem(global::soccer.OpponentCustomizationDataManager.Get().GetOfficialKitEquippedItems(2)[0]).model.officialKitSprite;
            officialKitLogoOpponent.SetNativeSize();
        }
        else
        {
            officialKitLogoOpponent.transform.parent.gameObject.SetActive(false);
        }
    }

//UI manager Redirect
    private void GoToPageInternal(string pageName)
    {
        GameManager.Instance.OnChangingToPage(pageName);
        UIManager.Instance.GoToPage(pageName);
    }
	
	/// <summary>
	/// Sets the logo for the current mode and sets imagesReady only when an image was found, so
	/// Update retries otherwise. Career shows the chapter's stadium flag texture and UV rect, with
	/// the flag child shown only for single stages. Special events show the event logo, with the
	/// world group and final phases using wcSprite and world_cup using the per-mode cup icon when
	/// there is one, and spawn the event's particle effect. Other modes use the tier logo and title
	/// colour.
	/// </summary>
	private void SetupTierLogo()
	{
		if(GameManager.isInCareerMode)
		{
            tierImageName.gameObject.SetActive(false);
            tierImageCareer.transform.Find("flag").gameObject.SetActive(GameManager.Instance.CurrentCareerStageData.stageType == CareerManager.CareerStageTypes.single);

            tierImageCareer.texture = null;
			var chapterUiData = CareerManager.Instance.GetChapterUIData (GameManager.Instance.CurrentCareerStageData.chapterID);
            if (chapterUiData != null) {
                var config = Manager<StadiumPersonalization>.Get().GetStadiumConfiguration(chapterUiData.configurationId);
                if (config != null) {
                    tierImageCareer.texture = config.smallFlagTexture;
                    tierImageCareer.uvRect = config.flagUiUv;
                }
            }

            // A missing chapter or stadium configuration leaves the texture null, which hides the
            // image and keeps imagesReady false.
            bool hasTexture = tierImageCareer.texture != null;
            tierImageCareer.gameObject.SetActive(hasTexture);

            if (hasTexture)
            {
                var career = CareerManager.Instance.GetChapterUIData(GameManager.Instance.CurrentCareerStageData.chapterID);
                tierImageBgLeft.color = tierImageBgRight.color = career.tierLogoColor;
            }

            imagesReady = hasTexture;
		}
		else if(GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent())
		{
            var ram = Manager<SpecialEventsManager>.Get().GetEventRamData<SpecialEventDataSO>(Manager<SpecialEventsManager>.Get().GetActiveEvent(false).thisEventId);

            // If the event's data is not loaded into memory yet, nothing is set and Update tries
            // again 0.2 s later.
            if(ram != null && ram.data != null)
            {
                var sprite = ram.data.Logo;

                if (particleEventPlaceholder != null && ram.data.eventUIEffect != null)
                {
                    this.eventParticleEffect = Instantiate(ram.data.eventUIEffect, particleEventPlaceholder).GetComponent<ParticleSystem>();
                    this.eventParticleEffect.Play();
                }
                
                if(Manager<SpecialEventsManager>.Get().GetActiveEvent(false).thisEvent.customEventTag == "world_group_phase" || Manager<SpecialEventsManager>.Get().GetActiveEvent(false).thisEvent.customEventTag == "world_final_phase"){
                    sprite = wcSprite;
                }else if (Manager<SpecialEventsManager>.Get().GetActiveEvent(false).thisEvent.customEventTag == "world_cup"){
                    var cupIconPerMode = Manager<UIData>.Get().GetSpecialEventCupIcon();
                    if (cupIconPerMode != null) 
                    {
                        sprite = cupIconPerMode;
                    }
                }

                eventImageLogo.gameObject.SetActive(sprite != null);
				eventImageLogo.sprite = sprite;
                eventImageBgLeft.color = eventImageBgRight.color = ram.data.LogoBgColor;

                imagesReady = true;
            }            
		}
		else if(UIData.Get() != null)
		{
            var sprite = UIData.Get().GetTierLogoSprite(tierData);
            tierImageName.gameObject.SetActive(sprite != null);
			tierImageCareer.gameObject.SetActive(false);

            if (sprite != null)
            {
                tierImageName.sprite = sprite;
                tierImageBgLeft.color = tierImageBgRight.color = UIData.Get().GetTierTitleColor(tierData);
            }

            imagesReady = sprite != null;
		}
	}

    /// <summary>
    /// Drives the timed steps of the page each frame. Each step is switched on by a field holding a
    /// time or countdown and switched off by setting it to -1, so the steps run once and in order:
    /// logo retries, avatar timeout, opponent reveal, stadium load, the fee and coin animation, and
    /// the match start.
    /// </summary>
    private void Update()
    {
        if (!imagesReady && TimeManager.time - imagesReadyTime > 0.2f)
        {
            SetupTierLogo();
            imagesReadyTime = TimeManager.time;
        }

        // After 2 s without an avatar, a non-rematch shows the built-in default avatar through the
        // normal handler, which also starts the reveal timer; a rematch just starts the reveal
        // timer.
        if (opponentAvatarRequestTime > 0 && TimeManager.time - opponentAvatarRequestTime > MaxOpponentAvatarRequestTime)
        {
            opponentAvatarRequestTime = -1;

            if (!isRematching)
            {
                OnOpponentImageReceived(UIData.Get().DefaultAvatarSprite, ServerConnection.Instance.GetDefaultAvatarUrl());
            }
            else
            {
                opponentDataReceivedTime = TimeManager.time;
            }
        }

        if (!matchedOpponent)
        {
            // The reveal begins once opponent data has arrived and the opponent's equipped items
            // are loaded, or the item wait limit has passed.
            if (opponentDataReceivedTime > 0
                && (global::soccer.OpponentCustomizationDataManager.Get().AreAllEquippedItemsLoaded()
                || (TimeManager.time - opponentDataReceivedTime) > maxTimeToWaitForLoadInRamOfItems))
            {
                // t reaches 1 after 2/3 s; for example, 0.4 s gives t = 0.6 and a slot speed of 3
                // − 1.2 = 1.8, so the spin slows from 3 to 1 before the flash.
                float t = (TimeManager.time - opponentDataReceivedTime) * 1.5f;

                if (t > 1)
                {
                    matchedOpponent = true;
                    t = 1;
                    opponentDataReceivedTime = -1;

                    GameAudioManager.Instance.StopSound("menu_slot_opponent");
                    GameAudioManager.Instance.PlaySound("menu_selected_opponent", false);
                    opponentPanelAnim.Play("match_making_opponent_flash");

                    SetupOpponentOfficialKitLogo();

                    UI3DManager.Get().PlayAnimation("otherstriker_enter", false);

					// A non-zero fee starts the fee animation through the Animator; a zero fee in
					// special-event mode schedules the start 3.6 s later instead.
					if(tierData.entryFee != 0)
					{
						feeStart = true;
						coinsAnimStarted = false;
	                    anim.SetBool("matchMade", true);
					}
                    else if (GameManager.isInSpecialEventMode)
                    {
                        startMatchTimer = TimeManager.time + 3.6f;
                    }

                    // The stage load starts 0.25 s after the reveal.
                    loadStadiumCountdown = 0.25f;
                }

                opponentPanelAnim["match_making_opponent_loop"].speed = 3 - t * 2;
            }
        }

        if (loadStadiumCountdown > 0)
        {
            loadStadiumCountdown -= TimeManager.deltaTime;

            if (loadStadiumCountdown <= 0)
            {
                loadStadiumCountdown = -1f;

                // Special events load StageToLoad; other modes load the stage named for the tier
                // the server chose.
                if(GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent())
                {
                    StageGraphicManager.Instance.LoadStage(StageToLoad, false, false, true);
                }
                else
                {
                    StageGraphicManager.Instance.LoadStage(ConfigurationManager.Instance.GetTierName(pendingTierId), false, false, true);
                }
            }
        }

        // In a rematch, the fee step starts as soon as the enter state has played once through,
        // checked with pageEnterId on layer 0; the feeStart guard makes this fire only once.
        if (isRematching && !feeStart)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageEnterId)
            {
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                {
					if(tierData.entryFee != 0)
					{
						feeStart = true;
						coinsAnimStarted = false;
	                    anim.SetBool("matchMade", true);
					}
                    else if (GameManager.isInSpecialEventMode)
                    {
                        startMatchTimer = TimeManager.time + 3.6f;
                    }
                }
            }
        }

        // Coins start spawning only after the fee Animator state has played once through.
        if (feeStart && !coinsAnimStarted)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageFeeId)
            {
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                {
                    coinsAnimStarted = true;
                    coinsAnimStartTime = TimeManager.time;

                    GameAudioManager.Instance.PlaySound("menu_money_out", 1.0f, true);
                    playerCoinsAnim.StartSpawn();
                    opponentCoinsAnim.StartSpawn();
                }
            }
        }
        else if (coinsAnimStartTime > 0.0f)
        {
			// The jackpot animation starts 0.5 s into the coin animation.
			if(!jackpotCoinsAnim.isPlaying && TimeManager.time - coinsAnimStartTime > 0.5f)
			{
				jackpotCoinsAnim.Play();
			}

            // Positions are read from the icon transforms every frame, so spawned coins follow the
            // icons as they move.
            playerCoinsAnim.startPos = transform.Find("content/FeePlayer/coinIco").transform.position;
            playerCoinsAnim.endPos = transform.Find("content/Jackpot/coinsIco").transform.position;

            opponentCoinsAnim.startPos = transform.Find("content/FeeOpponent/coinIco").transform.position;
            opponentCoinsAnim.endPos = playerCoinsAnim.endPos;

            int entryFee = GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.entryFee : tierData.entryFee;

            int tierPrize = GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.winPrize : tierData.GetTierPrizeWithTaxes();

            // t stays 0 for 0.25 s, then rises linearly to 1 at 1.5 s. For example, at 0.875 s
            // with a prize of 900 and a fee of 500, t = 0.5, so the jackpot shows 450, each fee
            // shows 250 and the bar shows coinsOnEnter − 250.
            float t = Mathf.Clamp01((TimeManager.time - coinsAnimStartTime - 0.25f) / 1.25f);
            tfJackpot.text = StringUtils.FormatGroupSeparator((int)(t * tierPrize));
            tfPlayerFee.text = StringUtils.FormatGroupSeparator((int)((1.0f - t) * entryFee));
            tfOpponentFee.text = tfPlayerFee.text;
            CurrencyBarManager.Get().CurrencyBar.SetSoftCurrencyValue((ulong)(coinsOnEnter.Value - t * entryFee));

            // After 1.5 s, the animation stops, the bar is set to its exact final value, and the
            // match is allowed to start 1.6 s later.
            if (TimeManager.time - coinsAnimStartTime > 1.5f)
            {
                coinsAnimStartTime = -1;
                anim.SetBool("feeDone", true);
                playerCoinsAnim.StopSpawn();
                opponentCoinsAnim.StopSpawn();
				jackpotCoinsAnim.Stop();
                GameAudioManager.Instance.StopSound("menu_money_out");
                CurrencyBarManager.Get().CurrencyBar.SetSoftCurrencyValue(coinsOnEnter.Value - (ulong) entryFee);
                startMatchTimer = TimeManager.time + 1.6f;
            }
        }

        // The start waits both for the timer and for the stage to finish loading, checked again
        // every frame.
        if (startMatchTimer > 0 && TimeManager.time > startMatchTimer && StageGraphicManager.Instance.IsLoaded)
        {
            startMatchTimer = -1;
            StartMatch();
        }
    }

    /// <summary>
    /// Caches experience data, then tells the server the match routine is ready; bot matches and
    /// the first match after the tutorial send the request with two arguments, and matches against
    /// players pass true as a third argument.
    /// </summary>
    private void StartMatch()
    {
        PlayerData.Instance.CacheExpData();
        
        if (GameManager.BotEnabled || FakeServer.Instance.firstMatchAfterTutorial)
        {
            global::soccer.req req = new global::soccer.req();
            req.type = global::soccer.req.type_enum.match_routine_ready;
            ServerConnection.Instance.SendRequest(req,false);
        }
        else
        {
            // Playing with players
            global::soccer.req req = new global::soccer.req();
            req.type = global::soccer.req.type_enum.match_routine_ready;
            
            ServerConnection.Instance.SendRequest(req,false,true);
		}
    }
}
