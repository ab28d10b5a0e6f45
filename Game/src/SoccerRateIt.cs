/*
 * Decides when to ask the player to rate the game, adding game rules on top of the base rate
 * manager. Wins are counted and stored per app version. Unless forced in a development build,
 * asking needs enough game days since the last popup, enough wins, a win in the last match and the
 * timed-bags tutorial done. When the intermediate popup is enabled and the player has not yet said
 * they like the game, that popup comes first, and a yes leads on to the rate popup.
 */
using UnityEngine;
using Mit_McServices.Rate;
using Mit_McServices.Rate.ManagerDelegate;
using Mit_McServices.Rate.Settings;
using System;

public class SoccerRateIt : RateManager 
{	
	/// <summary>
	/// Every key here has the version string appended, so stored values start over with each app
	/// version.
	/// </summary>
	private const string keyVictoriesCounter = "rate_victories_counters";
    private const string keyDayOfGameOfLastPopup = "rate_day_of_game_last_popup";
    private const string keyCanSkipIntermediatePopup = "rate_can_skip_intermediate";
	private bool lastMatchWasWon;
	private int victoriesCounter;
	private bool forcedCondition;
	private bool rateIsEnabledOnServer;
    private int dayOfGameToday;
    private int dayOfGameOfLastPopup;
    /// <summary>
    /// Stays 7 until OnConfigDataParsed reads it from config.
    /// </summary>
    private int daysIntervalBeforeAskingAgain = 7;

    public new static SoccerRateIt Instance 
	{
        get { return (SoccerRateIt)RateManager.instance; }
    }

    public bool IsShowingNativePopup
    {
        get
        {
            // Uses the same native condition as WillUseNativePopup in GetSettings.
            return base.IsShowingPopup && (PluginsUtils.IsIos11orNewer() || IntermediatePopupIsEnabled);
        }
    }
    
    private bool ElapsedEnoughDaysSinceLastPopup
    {
        get 
        {
            if (!hasEverSeenOnePopup)
            {
                return true;
            }

            // For example, a last popup on game day 10 with an interval of 7 allows asking again
            // from day 17.
            return dayOfGameToday >= dayOfGameOfLastPopup + daysIntervalBeforeAskingAgain;
        }
    }

    private bool IntermediatePopupIsEnabled
    {
        get
        {
            if (ConfigurationManager.Instance == null)
            {
                return false;
            }

            return ConfigurationManager.Instance.GetRateIntermediatePopupIsEnabledAndroid();
        }
    }

    void Awake () 
	{
        base.Awake();

		lastMatchWasWon = false;

		// Loads only the victory counter; the last-popup day is loaded in OnConnectedToServer.
		LoadData();
	}

    public void OnConfigDataParsed()
    {
        daysIntervalBeforeAskingAgain = ConfigurationManager.Instance.GetRateDaysIntervalBeforeAskingAgain();

        // Base initialization runs only after the interval has been read from config.
        base.Initialize();
    }

    public void SetDaysSinceFirstSession(int numDaysSinceFirstSession)
    {
        dayOfGameToday = numDaysSinceFirstSession;
    }

	public void SetRateIsEnabledOnServer(bool isEnabled)
    {
        rateIsEnabledOnServer = isEnabled;
    }

	public void OnConnectedToServer()
    {
        // With nothing stored, this defaults to today, so SetDaysSinceFirstSession must already
        // have run.
        dayOfGameOfLastPopup = PlayerPrefs.GetInt(keyDayOfGameOfLastPopup + PluginsUtils.GetVersionString(), dayOfGameToday);
    }

	private void SaveData()
    {
        PlayerPrefs.SetInt(keyVictoriesCounter + PluginsUtils.GetVersionString(), victoriesCounter);
        PlayerPrefs.Save();
    }

    private void LoadData()
    {
        victoriesCounter = PlayerPrefs.GetInt(keyVictoriesCounter + PluginsUtils.GetVersionString(), 0);
    }

	public override RateSettings GetSettings()
	{
        string rateDescr = LocalizationManager.Instance.GetLocaleString("rateit_descr");
        string rateInvite = LocalizationManager.Instance.GetLocaleString("rateit_invite");
        string rateLater = LocalizationManager.Instance.GetLocaleString("rateit_later");
        string rateOk = LocalizationManager.Instance.GetLocaleString("rateit_ok");
        RateTexts settTexts = new RateTexts(rateDescr, rateInvite, rateLater, rateOk);

		RateSettings settings = new RateSettings
		{
            WillUseNativePopup = PluginsUtils.IsIos11orNewer() || IntermediatePopupIsEnabled,
			Texts = settTexts,
			MinimumActiveTimePerSession = GetMinimumActiveTimePerSession (),
			QuestionLimitPerVersion = GetQuestionLimitPerVersion (),
			MinimumSessionStarts = GetNumMinimumSessionStarts (),
			MinimumDaysInterval = 0, // managed by us remotely in the config sheet
			MinimumPositiveExperiences = 0, // managed by us remotely in the config sheet
			ShouldUseIOSNativePopup = true
		};

		return settings;
	}

    #region Custom rate popup management

    protected override void CustomRatePopupBehaviour(Action rateBehaviour, Action cancelBehaviour)
    {
        Manager<UIManager>.Get().GetPopup("UserRatePopup").GetComponent<UIUserRatePopup>().Setup(rateBehaviour, cancelBehaviour);
        Manager<UIManager>.Get().PushPopup("UserRatePopup");
    }

    #endregion
    #region Configuration data

	private float GetMinimumActiveTimePerSession ()
	{
		// Without config, the fallbacks are 20 seconds of activity, 3 popups per version and 2
		// session starts.
		if (ConfigurationManager.Instance != null) 
		{
			return ConfigurationManager.Instance.GetRateMinConnectionTimeSeconds();
		} 
		else 
		{
			return 20; 
		}
	}

	private int GetQuestionLimitPerVersion ()
	{
		if (ConfigurationManager.Instance != null) 
		{
			return ConfigurationManager.Instance.GetRateMaxPopupsPerVersion();
		} 
		else 
		{
			return 3; 
		}
	}

	private int GetNumMinimumSessionStarts ()
	{
		if (ConfigurationManager.Instance != null) 
		{
			return ConfigurationManager.Instance.GetRateNumMinimumSessionStarts();
		} 
		else 
		{
			return 2; 
		}
	}

    #endregion

    #region Overriden methods from RateManager

	protected override bool RateIsEnabled ()
	{
		// Both the server flag and config must allow rating. ConfigurationManager.Instance must be
		// set here.
		return rateIsEnabledOnServer && ConfigurationManager.Instance.GetRateIsEnabled();	
	}

	protected override string GetVersionString ()
	{
		return PluginsUtils.GetVersionString();
	}

	protected void OnIntermediatePopupShown()
	{
		InvalidateRateFlags ();
	}

	protected override void OnPopupShown()
	{
		// Resetting the win count to 0 makes the since-last-popup threshold count from this point.
		UpdateDayOfGameOfLastPopup();
		InvalidateRateFlags ();
		ResetVictoriesCounter ();
	}

	private void InvalidateRateFlags()
	{
		if (BasketballPopupPriorityManager.Instance != null)
        {
            BasketballPopupPriorityManager.Instance.IsShowLowPriorityPopup();
        }

		forcedCondition = false;

		lastMatchWasWon = false;
	}

	private void ResetVictoriesCounter ()
	{
		victoriesCounter = 0;
		SaveData ();
	}

	protected override void OnPopupDismissed ()
	{
		Log ("OnPopupDismissed");
	}

	protected override bool ConditionsAreMet()
	{
		if (forcedCondition) 
			return true;
		// Unless forced, all four must hold: enough game days, enough wins, the last match won and
		// the timed-bags tutorial done.
		return ElapsedEnoughDaysSinceLastPopup && victoriesCounter >= GetGamesWonThreshold () && lastMatchWasWon && Manager<TutorialManager>.Get().GetStateDone(typeof(OpenTimedBagsTutorial));
	}

	private void LogConditions()
	{
    }

	private int GetGamesWonThreshold()
	{
        // Before any popup in this version, wins since the start count; after one, wins since the
        // last popup count.
        if (numPopupsShownInCurrentVersion == 0)
		{
			return ConfigurationManager.Instance.GetRateMinGamesWonSinceStart();
        }
		else
		{
			return ConfigurationManager.Instance.GetRateMinGamesWonSinceLastPopup();
        }
	}
	
	public bool RateItWouldBeShow()
	{
		return ConditionsAreMet() && RateIsEnabled();
	}

	public void OnNewMatchStarted ()
	{
		lastMatchWasWon = false;
	}

	public void OnMatchFinished (bool matchWasWonWithoutOpponentDisconnection)
	{
		lastMatchWasWon = matchWasWonWithoutOpponentDisconnection;

		if (lastMatchWasWon) 
		{
			victoriesCounter ++;
		}
		// Saved after every match, so a loss also stores the unchanged count.
		SaveData ();
	}

	public void ForceCondition()
	{
        // Has an effect only in development builds.
        if (PluginsUtils.IsDevelopmentBuild())
        {
            forcedCondition = true;
        }
    }

    protected override bool ShouldTriggerIntermediatePopup()
    {
        // The skip flag is 1 only after the player answered that they like the game.
        bool userCanSkipIntermediatePopup = PlayerPrefs.GetInt(keyCanSkipIntermediatePopup + PluginsUtils.GetVersionString(), 0) == 1;
        bool mustShowIntermediatePopup = IntermediatePopupIsEnabled && !userCanSkipIntermediatePopup;

        return mustShowIntermediatePopup;
    }

    protected override void TriggerIntermediatePopup()
    {
        // The day and the seen flag are recorded before the popup is pushed, so the day interval
        // applies whatever the answer.
        UpdateDayOfGameOfLastPopup();

        SetPopupWasSeenFlag();

        Manager<UIManager>.Get().GetPopup("RateIntermediatePopup").GetComponent<UIRateIntermediatePopup>().Setup(
            () => { OnIntermediatePopupCallback(true); },
            () => { OnIntermediatePopupCallback(false); }
        );

        Manager<UIManager>.Get().PushPopup("RateIntermediatePopup");
    }

    private void OnIntermediatePopupCallback(bool likesTheGame)
    {
        PlayerPrefs.SetInt(keyCanSkipIntermediatePopup + PluginsUtils.GetVersionString(), likesTheGame ? 1 : 0);
        PlayerPrefs.Save();

        // A yes goes on to the real rate popup. A no only clears the flags and leaves the win
        // counter as it is.
        if (likesTheGame)
        {
            TriggerRatePopup();
        }
        else
        {
            OnIntermediatePopupShown();
        }
    }

    private void UpdateDayOfGameOfLastPopup()
    {
        dayOfGameOfLastPopup = dayOfGameToday;

        PlayerPrefs.SetInt(keyDayOfGameOfLastPopup + PluginsUtils.GetVersionString(), dayOfGameOfLastPopup);
        PlayerPrefs.Save();
    }

    public void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Clearing the win on pause stops a win from before backgrounding from meeting the
            // last-match condition later.
            lastMatchWasWon = false;
        }
    }

    /// <summary>
    /// This and the next three methods forward UI popup events to the base's delegate hooks through
    /// an interface cast.
    /// </summary>
    public void OnPopupAppears()
    {
        ((RateManagerDeleagate)this).PopupWillAppearBehaviour();
    }

    public void OnPopupAppeared()
    {
        ((RateManagerDeleagate)this).PopupDidAppearBehaviour();
    }

    public void OnPopupDisappears()
    {
        ((RateManagerDeleagate)this).PopupWillDisappearBehaviour();
    }

    public void OnPopupDisappeared()
    {
        ((RateManagerDeleagate)this).PopupDidDisappearBehaviour();
    }

    #endregion

    #region Logging

	private static void Log(string logStr)
	{
	}

	
    #endregion
}
