/*
 * Shows the connection-error popup, whose texts and buttons depend on the static NetworkErrorType
 * set before showing. OnShow waits, through a coroutine, for the server-down info to load if it is
 * missing, then ShowInternal switches the app to CannotConnect, fills texts, buttons and a
 * countdown, and plays the enter animation. Retry logs in again, Continue rechecks reachability,
 * and Practice Offline builds a guest offline login. Disabling the popup resets the type to NONE.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class UINetworkError : MonoBehaviour
{
	/// <summary>
	/// Static, so callers set it before showing. ShowInternal and the back key read it, and
	/// OnDisable resets it to NONE.
	/// </summary>
	public static NetworkErrorTypes NetworkErrorType;

	public Text tfTitle;
	public Text tfDescr;
	public Text tfRetryLabel;
	public Text tfPracticeOfflineLabel;
	public Text tfContinueLabel;
	public CountdownShower countDown;

	public Button btRetry;
	public Button btPracticeOffline;
	public Button btContinue;

	public Animator anim;

	bool exiting;

	public enum NetworkErrorTypes
	{
		NONE = 0,
		NO_NETWORK,
		SERVER_PROBLEMS,
		NETWORK_NOT_REACHABLE,
		MANUAL_DISCONNECT
	}
	
	#region monoevents
	public void OnShow()
	{
		if (ConfigurationManager.Instance.serverDownInfo != null)
		{
			ShowInternal();
		}
		else
		{
			// The animator object stays hidden until the info has loaded and ShowInternal turns it
			// on.
			anim.gameObject.SetActive(false);
			this.StartCoroutine(DelayedShow());
		}
	}

	IEnumerator DelayedShow()
	{
		// Yielding the loader makes the coroutine resume only after loading finishes, so
		// serverDownInfo is read afterwards.
		yield return ConfigurationManager.Instance.LoadServerDownInfoFile();
		ShowInternal();
	}

	private void ShowInternal()
	{
        // The overriding state is removed first, then the parenthesis is cleared before the change
        // to CannotConnect.
        Manager<StateManagement.AppStateManager>.Get().RemoveOverridingState();
        Manager<StateManagement.AppStateManager>.Get().ClearParenthesis().ChangeState(StateManagement.State.CannotConnect, null);
        

        anim.gameObject.SetActive(true);

		ConfigurationManager.ServerDownInfo serverDownInfo = ConfigurationManager.Instance.serverDownInfo;

        // A manual disconnect uses local texts; every other type shows the server-provided title
        // and subtitle.
        if (NetworkErrorType == NetworkErrorTypes.MANUAL_DISCONNECT)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("network_error_title");
            tfDescr.text = LocalizationManager.Instance.GetLocaleString("network_error_descr");
        }
        else
        {
            tfTitle.text = serverDownInfo.title;
            tfDescr.text = serverDownInfo.subtitle;
        }

        // A manual disconnect turns on both retry and continue, whatever the server info says.
        bool canRetry = serverDownInfo.canRetry || NetworkErrorType == NetworkErrorTypes.MANUAL_DISCONNECT;
        bool canContinue = serverDownInfo.canContinue || NetworkErrorType == NetworkErrorTypes.MANUAL_DISCONNECT;

		tfPracticeOfflineLabel.text = LocalizationManager.Instance.GetLocaleString("network_error_practice_offline");
		tfRetryLabel.text = LocalizationManager.Instance.GetLocaleString("network_error_retry");
		tfContinueLabel.text = LocalizationManager.Instance.GetLocaleString("menu_continue");
		// NETWORK_NOT_REACHABLE shows only Continue, and only if allowed. Other types show
		// Practice Offline, plus Retry if allowed. Example: SERVER_PROBLEMS with canRetry false
		// shows only Practice Offline.
		btRetry.gameObject.SetActive(NetworkErrorType != NetworkErrorTypes.NETWORK_NOT_REACHABLE && canRetry);
		btContinue.gameObject.SetActive(NetworkErrorType == NetworkErrorTypes.NETWORK_NOT_REACHABLE && canContinue);
		btPracticeOffline.gameObject.SetActive(NetworkErrorType != NetworkErrorTypes.NETWORK_NOT_REACHABLE);

		// The countdown shows only with a positive end timestamp and no manual disconnect. Its
		// remaining seconds are set either way: an end 90 seconds after now gives 90.
		countDown.transform.parent.gameObject.SetActive(serverDownInfo.endTimestamp > 0 && NetworkErrorType != NetworkErrorTypes.MANUAL_DISCONNECT);
		countDown.SetRemainigTime((float)(GameUtils.GetDateTimeFromUnixTimestamp(serverDownInfo.endTimestamp) - DateTime.Now).TotalSeconds, null);


		anim.Play("PopupStart");
		anim.SetBool("entering", true);
		exiting = false;
	}
	
	protected void OnBackButtonAction()
	{
		// The back key retries, except for NETWORK_NOT_REACHABLE, which continues instead.
		if (NetworkErrorType != NetworkErrorTypes.NETWORK_NOT_REACHABLE)
		{
			Signal_OnRetryRelease();
		}
		else
		{
			Signal_OnContinueRelease();
		}
	}
	#endregion
	
	#region public interface
	
	public void Signal_OnRetryRelease()
	{
		if (!UIRoot.IsInputValid) return;
		GameAudioManager.Instance.PlaySound("click");
		// The popup is closed before logging in again. A pending Facebook login is cleared and
		// retried with Facebook credentials; otherwise the preloader login runs.
		this.ClosePopupInternal();
		if (LoginManager.Instance.isLoggingingFacebook)
		{
			LoginManager.Instance.isLoggingingFacebook = false;
			ServerConnection.Instance.LoginWithCredentials(soccer.create_session.realm_enum.FACEBOOK, true);
		}
		else
		{
			LoginManager.Instance.PreloaderLogin("Signal_OnRetryRelease", true);
		}
	}

	public void Signal_OnContinueRelease()
	{
		if (!UIRoot.IsInputValid) return;
		GameAudioManager.Instance.PlaySound("click");
		this.ClosePopupInternal();
		// If the device still has no internet, the popup opens again with NO_NETWORK.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			UIRoot.Instance.ShowNetworkError(NetworkErrorTypes.NO_NETWORK);
		}
	}
	
	public void Signal_OnPracticeOfflineRelease()
	{
		if (!UIRoot.IsInputValid) return;
		LoginManager.Instance.isLoggingingFacebook = false;
		GameAudioManager.Instance.PlaySound("click");
		// On the login page the page's own offline handler runs. Anywhere else a guest offline
		// login is built here, and the player goes to MainPage. In both cases the popup is closed
		// at the end.
		UILoginPage uiloginPage = UIManager.Instance.ActivePage.GetComponent<UILoginPage>();
		if (uiloginPage != null)
		{
			uiloginPage.OnBtOfflineRelease();
		}
		else
		{
			// Offline
			string guid = PlayerPrefs.GetString(ServerConnection.tokenGuestID, string.Empty); 

			PlayerData.Instance.loginData = new PlayerData.LoginData();
			PlayerData.Instance.loginData.realm = soccer.create_session.realm_enum.GUEST;
			PlayerData.Instance.loginData.push_notification_token = PluginsUtils.GetRemoteNotificationToken();
			PlayerData.Instance.loginData.authentication_token = guid;
			PlayerData.Instance.loginData.username = string.Empty;
			PlayerData.Instance.loginData.password = string.Empty;
			PlayerData.Instance.loginData.offlineMode = true;
			PlayerData.Instance.initializeForOffline();
			ConfigurationManager.Instance.InitializeCharacterCustomizationManager();
			Manager<soccer.PlayerCustomizationDataHolder>.Get().ReadPlayerDataFromPrefs(true);

			UIRoot.Instance.RemovePanelsOfflineMode();
			UIManager.Instance.PopPopup(); // pop login popup... no action can be shown after this!!
			UIRoot.Instance.ActivateAlphaBG(false);

			GameAudioManager.Instance.PlaySound("click");

			GameManager.Instance.OnChangingToPage("MainPage", false);
			UIManager.Instance.GoToPage("MainPage");
		}
		this.ClosePopupInternal();
		
	}
	#endregion
	
	#region private methods
	
	private void ClosePopupInternal()
	{
		// Removes the panel at once, with no exit animation.
		UIRoot.Instance.RemoveNetworkErrorPanel();
	}
	
	#endregion

	#region monobehaviour methods
	void OnDisable()
	{
		NetworkErrorType = NetworkErrorTypes.NONE;
	}

	static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");
	void Update()
	{
		// While exiting, the panel is removed once the animator is back in PopupStart.
		if (this.exiting)
		{
			if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
			{
				UIRoot.Instance.RemoveNetworkErrorPanel();
			}
		}
	}
	#endregion
}
