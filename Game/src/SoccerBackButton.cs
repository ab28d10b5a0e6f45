/*
 * Routes the device back key to whatever screen is in front, and supplies the prompt strings,
 * input toggling and quit action that the base back-button manager calls. HandleBackKeyPressed
 * picks one target in a fixed order. An open newsfeed board comes first, then the top one of an
 * active panel and the front popup, then the front popup alone, and last the active page, chosen
 * by its name. Most targets are reached through SendMessage with a method name, so nothing ties
 * these calls to a typed method.
 */
using UnityEngine;

public class SoccerBackButton : BackButtonManager
{	
	/// <summary>
	/// Returns the base class's shared instance cast to this subclass; a null instance gives null.
	/// </summary>
	public static SoccerBackButton Instance
	{
		get {
			return (SoccerBackButton) instance;
		}
	}
	 
	void Awake() 
	{
		base.Awake();
		// Keeps the handler alive across scene loads, so the back key is handled in every scene.
		DontDestroyOnLoad(gameObject);
	}

	protected override void HandleBackKeyPressed ()
	{
		// An open newsfeed takes the press, and the return stops any popup or page from also
		// reacting to it.
		if ( SoccerNewsfeed.Instance != null && SoccerNewsfeed.Instance.IsShowingNewsfeed )
		{
			SoccerNewsfeed.Instance.DismissBoard();
			return;
		}

		if ( UIManager.Instance == null )
		{
			return;
		}

		// Get the front popup and active popup name
		UIPopup frontPopup = UIManager.Instance.FrontPopup;
		// Unity's bool conversion is false for a null or destroyed popup, so the name falls back
		// to empty and the popup branch is skipped.
		string frontPopupName = ( frontPopup ) ? frontPopup.name : string.Empty;
		string activePageName = UIManager.Instance.ActivePageName;
		string panelName = string.Empty;
		UIPanel panel = null;

		// Register back action for active popup or page
		if ( UIRoot.Instance == null )
		{
			return;
		}
		// panelName is filled only when UIRoot reports an active panel; otherwise it stays empty
		// and the panel branch below is skipped.
		if ( UIRoot.Instance.IsPanelActive() )
		{
			panel = UIRoot.Instance.GetFrontPanel(true);
			if ( panel != null )
			{
				panelName = panel.name;
			}
		}

		if ( !string.IsNullOrEmpty(panelName) && null != panel )
		{
			// When both a panel and a popup exist, the one with the higher sibling index gets the
			// back action, because it draws later. For example, a popup at index 5 over a panel at
			// index 3 gets the message, while an equal or lower index sends it to the panel.
			if ( null != UIManager.Instance.FrontPopup && UIManager.Instance.FrontPopup.transform.GetSiblingIndex() > panel.transform.GetSiblingIndex() )
			{
				frontPopup.SendMessage( "OnBackButtonAction", SendMessageOptions.DontRequireReceiver );
			}
			else
			{
				panel.SendMessage( "OnBackButtonAction", SendMessageOptions.DontRequireReceiver );
			}
		}
		else if ( !string.IsNullOrEmpty(frontPopupName) )
		{
			frontPopup.SendMessage( "OnBackButtonAction", SendMessageOptions.DontRequireReceiver );
		}
		else if ( !string.IsNullOrEmpty(activePageName) )
		{
			// Page names not listed here fall through the switch, so the key does nothing on those
			// pages.
			switch( activePageName )
			{
			case "IngamePage":
				UIIngamePage ingamePage = UIManager.Instance.ActivePage.GetComponent<UIIngamePage> ();
				// Pausing is signalled only while the pause button is active, so presses at other
				// moments of the match are ignored.
				if( ingamePage.isPauseButtonActive() ) 
				{
					ingamePage.gameObject.SendMessage( "Signal_BtPauseRelease" );
				}
				break;

			case "TutorialInGamePage":
				if( UIManager.Instance.ActivePage.GetComponent<UITutorialIngamePage>() != null )
				{
					QuitGame();
				}
				break;

			case "MatchMakingPage":
				UIMatchMakingPage matchMakingPage = UIManager.Instance.ActivePage.GetComponent<UIMatchMakingPage> ();
				if( matchMakingPage.backButton.IsActive() ) 
				{
					UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				}
				break;
			
			case "wcBufferRewardPage":
				UIWCBufferRewardPage wcgbufferRewardPage = UIManager.Instance.ActivePage.GetComponent<UIWCBufferRewardPage> ();
				if( wcgbufferRewardPage != null ) 
				{
					UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				}
				break;

			case "Career3DPage":
				UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				break;

			case "OpenBagPage":
				UIOpenBagPage bagPage = UIManager.Instance.ActivePage.GetComponent<UIOpenBagPage>();

				// While the waiting panel is showing, the press is dropped entirely.
				if( UIRoot.Instance.waitingPanelGo.activeSelf) return;
				// These are three separate ifs checked in order, not else-ifs. They reveal the
				// cards once they are ready, open the bag unless the zip animation is already
				// playing, and leave the page once a card is open and the back button shows.
				if ( bagPage.isBagOpened() && bagPage.isBagCardsReady() && !bagPage.isBagCardOpen() )
				{
					bagPage.TapCards();
				}

				if ( !bagPage.isBagOpened() && bagPage.tfOpenBag.IsActive() )
				{
					if (!bagPage.BagAnim.GetCurrentAnimatorStateInfo(0).IsName("ZipOpenAnim") )
					{
						UIManager.Instance.ActivePage.gameObject.SendMessage("OpenBag");
					}
				}
				
				if ( bagPage.isBagOpened() && bagPage.isBagCardOpen() && bagPage.backButton.IsActive() )
				{
					UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				}

				break;

			case "TiersPage":
				UITiersPage tiersPage = UIManager.Instance.ActivePage.GetComponent<UITiersPage>();

				// An open tiers info overlay is closed first, so a second press is needed to leave
				// the page.
				if ( tiersPage.ActualTiersInfoIsActive() )
				{
					tiersPage.GetActualTiers().Signal_OnCloseInfoPressed();
				}
				else
				{
					UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				}
			break;

			case "ChallengeTiersPage":
				UIChallengeTiersPage challengeTiersPage = UIManager.Instance.ActivePage.GetComponent<UIChallengeTiersPage>();

				if ( challengeTiersPage.ActualTiersInfoIsActive() )
				{
					challengeTiersPage.GetActualTiers().Signal_OnCloseInfoPressed();
				}
				else
				{
					UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				}
				break;

			case "CustomizePage":
				UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				break;

			case "RewardPage":
				// The return keeps QuitGame from running when the reward page component is
				// present.
				if( UIManager.Instance.ActivePage.gameObject.GetComponent<UIRewardPage>() != null )
				{
					UIManager.Instance.ActivePage.gameObject.SendMessage("Signal_OnBackRelease");
					return;
				}
				QuitGame();
				break;
			
			case "MainPage": 
				// Quitting from the main page needs inputs enabled and the enter animation
				// finished, so presses during the transition do nothing.
				if( UIRoot.InputsEnabled )
				{
					UIMainPage mainPage = UIManager.Instance.ActivePage.GetComponent<UIMainPage> ();
					if ( mainPage.IsPageEnterAnimDone() )
					{
						QuitGame();			
					}
				}
				break;

			case "PlayWithFriendsPage":
			case "HubPage":
			{
				// These two pages get the home signal rather than the back signal.
				UIManager.Instance.ActivePage.gameObject.SendMessage("Signal_OnHomeRelease");
			}	break;
			
		case "SpecialEventProgressPage":
				UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				break;
			
			case "wcEndedPage":
				UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				break;

			case "WCLProgressPage":
				UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				break;

			case "wcEnterPage":
				UIManager.Instance.ActivePage.gameObject.SendMessage( "Signal_OnBackRelease" );
				break;

			case "SpecialEventCupRewardPage":
				UISpecialEventCupRewardPage eventBadge = UIManager.Instance.ActivePage.GetComponent<UISpecialEventCupRewardPage>();
				// Early presses reveal the remaining cards; the page only closes once the cards
				// have arrived and all of them are shown.
				if ( eventBadge.CardsArrived() && !eventBadge.ShownAllCards() )
				{
					eventBadge.TapCards();
				}

				if (eventBadge.CardsArrived() && eventBadge.ShownAllCards())
				{
					UIManager.Instance.ActivePage.gameObject.SendMessage("Signal_OnBackRelease");
				}

				break;

			case "LoginPage":
				QuitGame();
				break;
			}
		}
	}

	protected override bool InputAreDisabled ()
	{
		// Input is reported as disabled exactly when UIRoot's global flag is off.
		return !UIRoot.InputsEnabled;
	}

	protected override bool ShouldSkipUpdate ()
	{
		return UIManager.Instance != null;
	}

	protected override void SetInputDisabled (bool isDisabled)
	{
		// Stored inverted: disabling sets UIRoot.InputsEnabled to false.
		UIRoot.InputsEnabled = !isDisabled;
	}

	protected override string GetQuitConfirmText ()
	{
		return LocalizationManager.Instance.GetLocaleString("feedback_backbutton_quit_confirm");
	}

	protected override string GetQuitNoText ()
	{
		return LocalizationManager.Instance.GetLocaleString("menu_no");
	}

	protected override string GetQuitYesText ()
	{
		return LocalizationManager.Instance.GetLocaleString("menu_yes");		
	}

	protected override void OnQuitChosen ()
	{
		// Choosing quit in the confirm dialog stops the SoccerGoliath manager.
		SoccerGoliath.Instance.GoliathStop();
	}

	/// <summary>
	/// The Conditional attributes remove calls to this empty method unless UNITY_EDITOR or
	/// MIT_DEBUG is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("MIT_DEBUG")]
	static void Log(string logStr)
	{
	}
}
