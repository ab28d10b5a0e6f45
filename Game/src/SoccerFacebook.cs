/*
 * Extends the Facebook manager for the game. It suspends the server connection timeout while
 * Facebook login, a feed post or the like button is in front, and turns it back on afterwards. A
 * successful login is passed on to the game server, and a like prompt is gated behind counters and
 * configured limits. A login caller can pass a callback that is kept in loginAction, and the
 * success and failure handlers call it once and then clear it. The limits start at defaults until
 * OnConfigDataParsed replaces them. The counters are raised by IncrementNumberOfMatches and
 * UpdateLikePopupConditions and read by ConditionsAreMet.
 */
using UnityEngine;
using System;
using Mit_Facebook;
using System.Linq;
using soccer;

public class SoccerFacebook : FacebookManager
{
	/// <summary>
	/// PlayerPrefs keys for the like prompt state, written by UpdateLikePopupConditions and
	/// FacebookLikeButtonClicked.
	/// </summary>
	private const string keyNumShownInVersion = "fb_like_num_shown_version_";
	private const string keyDaysToPass = "fb_like_days_to_pass";
	private const string keyDay = "fb_like_day";
	private const string keyBtnClicked = "fb_like_clicked";
	private string feedPageLink = string.Empty;
	private string feedLinkName = "Football Strike";
	private string feedPictureLink = string.Empty;

	#region configuration properties
	/// <summary>
	/// ReachedDismissDaysLimit treats any negative value as enough days passed, so the starting -2
	/// passes that check.
	/// </summary>
	private int elapsedEnoghtDayFromLastPopup = -2;

	/// <summary>
	/// Callback for the login in progress, set by the LogIn overloads and cleared after the success
	/// or fail handler runs it.
	/// </summary>
	private Action<bool> loginAction;

	private string loginPermission = string.Empty;

	private bool facebookLikeIsEnabled = true;
	/// <summary>
	/// Defaults used until OnConfigDataParsed runs; the same numbers are passed there as fallbacks
	/// for missing parameters.
	/// </summary>
	private int facebookLikeGamesLimit = 3;
	private int facebookLikeDismissLimit = 2;
	private int facebookLikeDismissDaysLimit = 3;
	private int facebookLikeDailyLimit = 1;
	private int facebookLikeLevelRequirement = 7;
	#endregion

	private int numberOfMatches;
	private int numPopupsShownInCurrentVersion;
	private int numPopupsShownInCurrentDay;
	private bool alreadyClicked;
	private bool likeIsVisible;
	private bool isFirstSessionAfterFirstLogin;



	public static SoccerFacebook Instance
	{
		get {
			return (SoccerFacebook) instance;
		}
	}
	
	private void Awake() 
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);

		likeIsVisible = false;

		SetFeedOptions(feedPageLink, feedLinkName, feedPictureLink);
	}

	public void Initialize()
	{
		InitFacebook(0, 0, 0);
	}

	public void LogIn()
	{
		// The timeout stays off while the Facebook login runs, and the success and fail handlers
		// turn it back on.
		ServerConnection.Instance.DisableConnectionTimeout();
		base.LogIn();
	}

	public void LogIn(Action<bool> callback)
	{
		// A null callback leaves any earlier stored callback in place rather than clearing it.
		if (callback != null)
		{
			loginAction = callback;
		}

		ServerConnection.Instance.DisableConnectionTimeout();
		base.LogIn();
	}

	public void LogIn(Action<bool> callback, string permission)
	{
		if (callback != null)
		{
			loginAction = callback;
		}

		ServerConnection.Instance.DisableConnectionTimeout();
		base.LogIn(permission);
	}

	public void LogOut()
	{
		base.LogOut();
	}

	public static void SafeFeed(string feedMessage, Action<bool> callback)
	{
		if (Instance == null)
		{
			return;
		}
		// When not logged in, this does nothing and the callback is never called.
		if (Instance.IsLoggedIn)
		{
			ServerConnection.Instance.DisableConnectionTimeout();
			Instance.Feed(feedMessage, delegate(bool success)
			{
				// The timeout is restored before the caller's callback runs.
				ServerConnection.Instance.EnableConnectionTimeout();
				callback(success);
			});
		}
	}

	protected override void Game_OnInitializationWithSuccessfulLoginCompleted ()
	{
	}
	protected override void Game_OnInitalizationWithoutLoginCompleted ()
	{
	}
	protected override void Game_OnLogInSuccess ()
	{
		ServerConnection.Instance.EnableConnectionTimeout();

		// With a live server connection the Facebook credentials are sent at once; when
		// disconnected, only LoginManager's isLoggingingFacebook flag is set.
		if (ServerConnection.Instance.CurrentState != ServerConnection.ConnectionState.Disconnected)
		{
			ServerConnection.Instance.LoginWithCredentials(create_session.realm_enum.FACEBOOK, true);
		}
		else
		{
			LoginManager.Instance.isLoggingingFacebook = true;
		}

		if (SoccerAnalyticsEvents.Instance != null)
		{
			SoccerAnalyticsEvents.Instance.OnFacebookLogin();
		}

		if (loginAction != null)
		{
			loginAction(true);
		}

		// Cleared so that a later login without a callback cannot fire this one again.
		loginAction = null;
	}
	protected override void Game_OnLogInFail ()
	{
		ServerConnection.Instance.EnableConnectionTimeout();

		UIRoot.Instance.waitConnectionPanelGo.GetComponent<UIWaitConnectionPanel>().OnFacebookLoginError();

		// Both fail overloads do the same work: turn the timeout back on, report the error to the
		// wait panel, set initSessionStateArrived, clear the Facebook-login flag and answer the
		// callback with false.
		ServerConnection.initSessionStateArrived = true;
		LoginManager.Instance.isLoggingingFacebook = false;

		if (loginAction != null)
		{
			loginAction(false);
		}

		loginAction = null;
	}
	
	protected override void Game_OnLogInFail (string error)
	{
		ServerConnection.Instance.EnableConnectionTimeout();

		UIRoot.Instance.waitConnectionPanelGo.GetComponent<UIWaitConnectionPanel>().OnFacebookLoginError();

		ServerConnection.initSessionStateArrived = true;
		LoginManager.Instance.isLoggingingFacebook = false;

		if (loginAction != null)
		{
			loginAction(false);
		}

		loginAction = null;
	}

	protected override void Game_OnInvitableFriendsParsingFinished ()
	{
		if ( SoccerAnalyticsEvents.Instance != null && IsLoggedIn )
		{
			SoccerAnalyticsEvents.Instance.OnFacebookInvitableUpdate( InvitableFriendsById.Count );
		}

	}

	public void OnConfigDataParsed ()
	{
		facebookLikeIsEnabled = ConfigurationManager.Instance.FacebookLike_GetAreEnabled();
		facebookLikeGamesLimit = ConfigurationManager.Instance.GetSocialParameter("facebookLikeGamesLimit", 3);
		facebookLikeDismissLimit = ConfigurationManager.Instance.GetSocialParameter("facebookLikeDismissLimit", 2);
		facebookLikeDismissDaysLimit = ConfigurationManager.Instance.GetSocialParameter("facebookLikeDismissDaysLimit", 3);
		facebookLikeDailyLimit = ConfigurationManager.Instance.GetSocialParameter("facebookLikeDailyLimit", 1);
		facebookLikeLevelRequirement = ConfigurationManager.Instance.GetSocialParameter("facebookLikeLevelRequirement", 7);
	}

	#region request permission

	private Action callbackrequestPermission;

	public void RequestPermission(Action callback, string permissionRequest)
	{
		loginPermission = permissionRequest;
		callbackrequestPermission = callback;
		// The alert's title and buttons come from this class's own GetQuit helpers, which return
		// the Facebook permission strings.
		AlertViewBindings.AlertBox(GetQuitConfirmTitle(), GetQuitConfirmText(), GetQuitNoText(), new string[]{ GetQuitYesText() }, false);

		// The listener is registered after the alert is shown and removed on the first click in
		// onConfirmPopupClicked.
		NativeDispatcher.Instance.RegisterEvent("alertButtonClicked", onConfirmPopupClicked);
	}

	private void onConfirmPopupClicked(string clickedButton)
	{
		NativeDispatcher.Instance.RemoveEvent("alertButtonClicked");
		// Only a click matching the localized yes label logs in, using the stored permission; any
		// other button just closes. After that login, the permission callback runs and is cleared
		// whatever the result.
		if (clickedButton.Equals(GetQuitYesText()))
		{
			LogIn((success) =>
			{
				if (callbackrequestPermission != null)
				{
					callbackrequestPermission();
					callbackrequestPermission = null;
				}
				loginPermission = string.Empty;
	
			}, loginPermission);
		}
	}


	protected string GetQuitConfirmTitle()
	{
		return LocalizationManager.Instance.GetLocaleString("facebook_friends_permission_popup_title");
	}
	
	protected string GetQuitConfirmText()
	{
		return LocalizationManager.Instance.GetLocaleString("facebook_friends_permission_popup_text");
	}
	
	protected string GetQuitNoText()
	{
		return LocalizationManager.Instance.GetLocaleString("facebook_friends_permission_popup_cancel");
	}
	
	protected string GetQuitYesText()
	{
		return LocalizationManager.Instance.GetLocaleString("facebook_friends_permission_popup_ok");
	}
	#endregion

	public bool LikeIsVisible
	{
		get
		{
			return this.likeIsVisible;
		}
	}
	
	protected bool FacebookLikeIsEnabled
	{
		get
		{
			return facebookLikeIsEnabled;
		}
	}
	
	protected bool ReachedMatchesThreshold
	{
		get
		{
			// For example, 3 matches with a limit of 3 is true, and 2 is false.
			return this.numberOfMatches >= this.facebookLikeGamesLimit;
		}
	}
	
	protected bool ReachedDismissLimit
	{
		get
		{
			return this.numPopupsShownInCurrentVersion >= this.facebookLikeDismissLimit;
		}
	}
	
	protected bool ReachedDismissDaysLimit
	{
		get
		{
			return (this.elapsedEnoghtDayFromLastPopup < 0 || this.elapsedEnoghtDayFromLastPopup >= this.facebookLikeDismissDaysLimit);
		}
	}
	
	protected bool ReachedDailyLimit
	{
		get
		{
			// True while fewer prompts were shown today than the cap: with a cap of 1, 0 shown is
			// true and 1 shown is false.
			return this.numPopupsShownInCurrentDay < this.facebookLikeDailyLimit;
		}
	}
	
	protected bool ReachedMinLevel
	{
		get
		{
			return PlayerData.Instance.userData.level >= facebookLikeLevelRequirement;
		}
	}
	
	public bool ConditionsAreMet()
	{
		// Every condition must hold. The prompt is also held back while the rate-it popup would
		// show, after a like click, and during the first session after first login.
		return ( IsLoggedIn && FacebookLikeIsEnabled && ReachedMinLevel && ReachedMatchesThreshold && ReachedDailyLimit && !ReachedDismissLimit && ReachedDismissDaysLimit && !SoccerRateIt.Instance.RateItWouldBeShow() && !alreadyClicked && !isFirstSessionAfterFirstLogin );
	}
	
	public void UpdateLikePopupConditions()
	{
		if ( BasketballPopupPriorityManager.Instance != null )
		{
			// Called only for its side effect; the returned bool is discarded.
			BasketballPopupPriorityManager.Instance.IsShowLowPriorityPopup();//Fake for update popup
		}

		// Showing the prompt restarts the match count, raises both shown counters and saves them,
		// with days-to-pass stored as 0.
		this.numberOfMatches = 0;
		this.numPopupsShownInCurrentVersion ++;
		this.numPopupsShownInCurrentDay ++;

		PlayerPrefs.SetInt( keyDay, numPopupsShownInCurrentDay);
		PlayerPrefs.SetInt( keyDaysToPass, 0);
		PlayerPrefs.SetInt( keyNumShownInVersion, numPopupsShownInCurrentVersion);
		PlayerPrefs.Save();
	}

	public void DisableLikeForFirstSessionAfterFirstLogin()
	{
		isFirstSessionAfterFirstLogin = true;
	}

	public void IncrementNumberOfMatches()
	{
		this.numberOfMatches++;
	}
	
	public void HideFBLikeButton()
	{
		// Guarded so the timeout changes only when visibility actually changes, keeping each
		// disable paired with one enable.
		if (likeIsVisible)
		{
			likeIsVisible = false;
			ServerConnection.Instance.EnableConnectionTimeout();
		}
	}
	
	public void ShowFBLikeButton()
	{
		if (!likeIsVisible)
		{
			likeIsVisible = true;
			ServerConnection.Instance.DisableConnectionTimeout();
		}
	}
	
	public void FacebookLikeButtonClicked(string str)
	{
		// Both the in-memory and the saved flag are set; ConditionsAreMet reads the in-memory one.
		alreadyClicked = true;
		PlayerPrefs.SetInt(keyBtnClicked, 1);
	}

	/// <summary>
	/// new hides the base class's Log, and the Conditional attributes remove its calls unless a
	/// listed symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("MIT_DEBUG")]
	new static void Log(string logStr)
	{
	}

	public void LoginAndShare()
	{
		string shareMssg = "shareMessage";
		// When logged out, the share is prepared before login and cancelled if the login reports
		// failure.
		if (!Instance.IsLoggedIn)
		{
			UIRoot.Instance.PrepareShareForFacebookAcquisition(true, shareMssg, "level_up");
			LoginManager.Instance.LoginWithFacebook(LoginManager.ConnectionSituation.FacebookFromShare, (success) =>
		        {
					if(!success)
						UIRoot.Instance.PrepareShareForFacebookAcquisition(false, string.Empty, "level_up");
		        });

            //We need to continue the flow after we have facebook info after login
            UIRoot.Instance.ShowWaitConnectionPanel(false);
		}
		else
		{
            // When already logged in, the post goes straight out with an empty callback.
            SafeFeed(shareMssg, (succes) =>
            {

            });
		}
	}
}
