/*
 * Handles the client side of the server session: it stores unfinished bot and minigame results in
 * PlayerPrefs, applies the session state snapshot the server sends after login, and reacts to
 * disconnect messages. SetPendingMatch writes a comma-separated record before a result is sent.
 * CheckForPendingMatch replays any stored record to the server, and RemovePendingMatch clears it
 * once the connection is known to be healthy. SessionStateReceived sets sessionStateArrived, which
 * RemovePendingMatch requires, and only then calls CheckForPendingMatch for both kinds.
 * ClientDisconnectReceived resets the connection state, tells every registered listener whether a
 * re-login is required, and routes the user back to the login page.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Collections.Generic;
using System.Text;
using ProtoBuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using soccer;
using Soccer;
using SoccerNotification;

public partial class ServerConnection : MonoBehaviour
{
	#region PendingData


	/// <summary>
	/// Saves what is needed to resend a result if the app stops before the server confirms it;
	/// CheckForPendingMatch reads these records back on the next session.
	/// </summary>
	public void SetPendingMatch(ServerConnection.PendingMatch matchType)
	{
		switch (matchType)
		{
		case ServerConnection.PendingMatch.Bot:
		{
			// Stage id is -1 outside career mode. An active special event overrides it with the
			// event's current stage, so the replay charges that stage's fee.
			int currentStageId = ((!GameManager.isInCareerMode) ? -1 : GameManager.Instance.CurrentCareerStageData.ID);
			if (GameManager.isInSpecialEventMode && Manager<SpecialEventsManager>.Get().HasActiveEvent())
			{
				currentStageId = Manager<SpecialEventsManager>.Get().GetActiveEvent(false).currentProgress.currentStageId;
			}
			// Record layout is
			// playerHits,opponentHits,playerHitsForBest,opponentHitsForBest,tierId,stageId,botMatchId,
			// for example "3,2,3,2,1,-1,m42". CheckForPendingMatch parses the fields by these
			// positions, so the order must stay in step with it.
			string data = string.Concat(new object[]
			{
				UIRoot.Instance.IngamePage.PlayerHits,
				",",
				UIRoot.Instance.IngamePage.OpponentHits,
				",",
				UIRoot.Instance.IngamePage.PlayerHitsForBest,
				",",
				UIRoot.Instance.IngamePage.OpponentHitsForBest,
				",",
				GameManager.Instance.CurrentTierId,
				",",
				currentStageId,
				",",
				this.botMatchId
			});
			PlayerPrefs.SetString(this.botMatchDataId, data);
			break;
		}
		case ServerConnection.PendingMatch.Minigame:
			// Nothing is stored during a lucky-shot challenge or without career stage data; the
			// record is lastMinigameResult followed by the stage id, for example "5,12".
			if (!Manager<LuckyShotManager>.Get().ChallengeOnGoing && GameManager.Instance.CurrentCareerStageData != null)
			{
				string data2 = string.Concat(new object[]
				{
					Manager<Soccer.GameplayManager>.Get().lastMinigameResult,
					",",
					GameManager.Instance.CurrentCareerStageData.ID
				});
				PlayerPrefs.SetString(this.minigameDataId, data2);
			}
			break;
		}
	}

	/// <summary>
	/// Deletes the stored record only when the session state has arrived, the device reports
	/// reachability and no network problem is flagged. Otherwise the record stays for a later
	/// CheckForPendingMatch.
	/// </summary>
	public void RemovePendingMatch(ServerConnection.PendingMatch matchType)
	{
		if (this.sessionStateArrived && Application.internetReachability != NetworkReachability.NotReachable && !this.problemsWithNetwork)
		{
			switch (matchType)
			{
			case ServerConnection.PendingMatch.Bot:
				PlayerPrefs.DeleteKey(this.botMatchDataId);
				break;
			case ServerConnection.PendingMatch.Minigame:
				PlayerPrefs.DeleteKey(this.minigameDataId);
				break;
			}
		}
	}

	/// <summary>
	/// Replays a stored record. The key is deleted before sending, so a failure partway through
	/// does not replay the same record twice.
	/// </summary>
	public void CheckForPendingMatch(ServerConnection.PendingMatch matchType)
	{
		switch (matchType)
		{
		case ServerConnection.PendingMatch.Bot:
		{
			string @string = PlayerPrefs.GetString(this.botMatchDataId, string.Empty);
			if (@string != string.Empty)
			{
				PlayerPrefs.DeleteKey(this.botMatchDataId);
				string[] array = @string.Split(new char[]
				{
					','
				});
				// stageId stays -1 unless the split yields more than four fields; -1 means the
				// tier fee is used below.
				int stageId = -1;
				if (array.Length > 4)
				{
					stageId = int.Parse(array[5]);
				}
				if (GameManager.isInCareerMode)
				{
					// In career mode the current stage is reset to zero stars won, since the
					// replayed match is reported as not completed normally.
					GameManager.Instance.CurrentCareerStageData.starsWon = 0;
				}
				// The stored bot match id is restored before SendBotMatchEnded so the report
				// refers to the interrupted match.
				this.botMatchId = array[6];
				this.SendBotMatchEnded(0, int.Parse(array[0]), int.Parse(array[1]), int.Parse(array[2]), int.Parse(array[3]), true, int.Parse(array[4]), stageId, true);
				this.GetUserInfo();
				// The entry fee comes from the tier in field 4 unless a valid stage overrides it.
				// For "3,2,3,2,1,-1,m42" the stage is -1, so tiersData[1].entryFee is passed to
				// SpendSoftCurrency.
				int num = ConfigurationManager.Instance.tiersData[int.Parse(array[4])].entryFee;
				if (stageId > -1)
				{
					CareerStageData stageData = CareerManager.Instance.GetStageData(stageId);
					if (stageData != null)
					{
						num = stageData.entryFee;
					}
				}
				PlayerData.Instance.SpendSoftCurrency(num);
			}
			// Called even when nothing was stored, so the key is also cleared once the connection
			// checks pass.
			this.RemovePendingMatch(ServerConnection.PendingMatch.Bot);
			break;
		}
		case ServerConnection.PendingMatch.Minigame:
		{
			string string2 = PlayerPrefs.GetString(this.minigameDataId, string.Empty);
			if (string2 != string.Empty)
			{
				PlayerPrefs.DeleteKey(this.minigameDataId);
				string[] array2 = string2.Split(new char[]
				{
					','
				});
				// Fields are the minigame result and the career stage id, in the order
				// SetPendingMatch wrote them.
				this.SendCareerSPEnded(int.Parse(array2[0]), int.Parse(array2[1]));
			}
			this.RemovePendingMatch(ServerConnection.PendingMatch.Minigame);
			break;
		}
		}
	}
	#endregion
	
	#region SessionState
	/// <summary>
	/// Keeps the raw value in rndNumbReceived and an MD5 of the session id followed by that value
	/// in updatedStatData.
	/// </summary>
	private void UpdateStatData(string data) 
	{
		this.updatedStatData = GameUtils.Md5Sum(PlayerData.Instance.userData.session_id + string.Empty + data);
		this.rndNumbReceived = data;
	}

	/// <summary>
	/// Applies the full session snapshot from the server to every game subsystem. It is ignored
	/// while threadLooping is false. The order matters: PlayerData.Initialize runs before the
	/// managers that read player data, and sessionStateArrived is set before the pending-match
	/// checks near the end.
	/// </summary>
	private void SessionStateReceived(soccer.session_state data)
	{
		if (!this.threadLooping)
		{
			return;
		}
		Manager<DealsManager>.Get().SetupDeals(data.shop_card_data);
		if (!disableServerConnectionTimeout)
		{
			this.StopSessionStateCheck();
		}
		if (this.uiMng == null)
		{
			this.uiMng = UIManager.Instance;
		}
		this.sessionStateArrived = true;
		ServerConnection.resumeFromPause = false;
		// The alternate token is stored only when the server issued one and the session did not
		// log in with it.
		if (!data.using_alternate_token && !string.IsNullOrEmpty(data.alternate_token))
		{
			PlayerPrefs.SetString(ServerConnection.alternateTokenID, data.alternate_token);
		}
		// A Facebook login in progress restarts login with Facebook credentials and skips the rest
		// of the snapshot; a later session state is applied instead.
		if (LoginManager.Instance.isLoggingingFacebook)
		{
			ServerConnection.Instance.LoginWithCredentials(create_session.realm_enum.FB, true);
			return;
		}
		if (data.settings != null)
		{
			// Server setting values are inverted: a true bool_value turns the matching
			// online-status option off. The result is mirrored to PlayerPrefs.
			for (int i = 0; i < data.settings.Count; i++)
			{
				soccer.setting.setting_enum name = data.settings[i].name;
				if (name != soccer.setting.setting_enum.GIVE_ONLINE_STATUS)
				{
					if (name == soccer.setting.setting_enum.RECEIVE_ONLINE_STATUS)
					{
						GameManager.ReceiveFriendsOnlineStatusEnabled = !data.settings[i].value.bool_value;
						PlayerPrefs.SetInt("ReceiveFriendsOnlineStatus", GameManager.ReceiveFriendsOnlineStatusEnabled ? 1 : 0);
					}
				}
				else
				{
					GameManager.SendMyOnlineStatusEnabled = !data.settings[i].value.bool_value;
					PlayerPrefs.SetInt("SendMyOnlineStatus", GameManager.SendMyOnlineStatusEnabled ? 1 : 0);
				}
			}
		}
		// Cancels pending Invoke calls and restarts the round-trip-time loop, so only one ping
		// coroutine runs per session.
		base.CancelInvoke();
		if (this.ping_coroutine != null)
		{
			base.StopCoroutine(this.ping_coroutine);
		}
		this.ping_coroutine = base.StartCoroutine(this.ComputeRTTLoop());
		// isLoggingIn is captured here because it is cleared a few lines below. The promotion
		// login events near the end still need the original value.
		bool wasLoggingIn = this.isLoggingIn;
		GameManager.ResetUserInfoUpdateDelayed();

		// flag is true when the server's user id differs from the previous session's, which
		// includes the first login. firstTimeLoginToServer is true only when no user id was known
		// yet.
		bool flag = this.prevUserId != data.user_id;
		bool firstTimeLoginToServer = this.prevUserId == string.Empty;
		this.prevUserId = data.user_id;

		if (SoccerPromotions.Instance != null && flag)
		{
			SoccerPromotions.Instance.DeferPromotionEventsToInitializationEnd();
		}
		SoccerRateIt.Instance.SetRateIsEnabledOnServer(data.rate_it_enabled);
		if (this.isLoggingIn)
		{
			UIRoot.Instance.waitConnectionPanelGo.GetComponent<UIWaitConnectionPanel>().OnConnectionToServerDone();
			this.isLoggingIn = false;
			if (this.uiMng.FrontPopup != null)
			{
				this.uiMng.FrontPopup.SendMessage("LoginCallback", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (this.DownloadConfigFilesActive)
		{
			int usedConfigurationVersion = ConfigurationManager.Instance.GetUsedConfigurationVersion();
			if (data.latest_configuration > usedConfigurationVersion)
			{
				ConfigurationManager.Instance.CheckConfigurationFile();
			}
		}
		CareerManager.Instance.SetupEndlessInfiniteMatches();
		GameManager.ShowUpgradeInfoPanel = false;
		string versionString = PluginsUtils.GetVersionString();
		// Guest and Facebook logins track the first run of each app version with separate
		// PlayerPrefs keys. The upgrade info panel shows at most once per version, after the guest
		// tutorial is done or after a token change for Facebook.
		if (PlayerData.Instance.loginData.realm != create_session.realm_enum.FB)
		{
			bool @bool = PlayerPrefs.GetInt("first_time_guest_" + versionString, 1) == 1;
			if (@bool && Manager<TutorialManager>.Get().GetStateDone(typeof(ShootingRaceTutorial)))
			{
				if (ConfigurationManager.Instance.IsUpgradeInfoPopupEnabled() && PlayerPrefs.GetString("last_upgrade_info_shown", string.Empty) != versionString)
				{
					GameManager.ShowUpgradeInfoPanel = true;
				}
			}
			PlayerPrefs.SetInt("first_time_guest_" + versionString, 0);
		}
		else
		{
			bool bool2 = PlayerPrefs.GetInt("first_time_fb_" + versionString, 1) == 1;
			if (bool2 && this.tokenHasChanged)
			{
				if (ConfigurationManager.Instance.IsUpgradeInfoPopupEnabled() && PlayerPrefs.GetString("last_upgrade_info_shown", string.Empty) != versionString)
				{
					GameManager.ShowUpgradeInfoPanel = true;
				}
			}
			PlayerPrefs.SetInt("first_time_fb_" + versionString, 0);
		}
		// Set after the check above, so the Facebook branch sees a changed token only on sessions
		// after the first one in this run.
		this.tokenHasChanged = true;
		if (SoccerFacebook.Instance.IsLoggedIn)
		{
			SoccerFacebook.Instance.RefreshPermissionsDeclined();
		}
		this.freeCoinsBonusData = data.free_coins_bonus;
		freeCoinsBonusDataReceiveTime = PluginsUtils.GetNativeRealtimeSinceStartup();
		// Skills are reset and customization bundles resynced only on a reconnect, not on the
		// first login of this run.
		if (!firstTimeLoginToServer)
		{
			Soccer.SkillsManager.Instance.ResetSkills();
			CustomizationDownloadsManager.Get().SynchBundleIdsWithServer();
		}
		PlayerData.Instance.Initialize(data);
		if (SoccerAnalyticsEvents.Instance != null)
		{
			SoccerAnalyticsEvents.Instance.OnSessionStateReceived();
			SoccerAnalyticsEvents.Instance.OnPayingCustomerInfo(data.is_paying_customer);
		}
		cup_event_status_data eventStatus = null;
		cup_event_status_data nextEventStatus = null;
		if (data.cup_event_status_list != null)
		{
			// For "current", a later matching entry replaces an earlier one. For "next", only the
			// first matching entry is kept.
			for (int j = 0; j < data.cup_event_status_list.Count; j++)
			{
				if (data.cup_event_status_list[j].cup_event_type != null && data.cup_event_status_list[j].cup_event_type.Equals("current"))
				{
					eventStatus = data.cup_event_status_list[j].cup_event_status;
				}
				else if (nextEventStatus == null && data.cup_event_status_list[j].cup_event_type != null && data.cup_event_status_list[j].cup_event_type.Equals("next"))
				{
					nextEventStatus = data.cup_event_status_list[j].cup_event_status;
				}
			}
		}
		if (eventStatus != null)
		{
			List<int> ticket_winnings = eventStatus.winnings_count;
			// An empty winnings list is padded to three zeros before being passed to
			// SetActiveEvent.
			if (ticket_winnings.Count == 0)
			{
				ticket_winnings.Add(0);
				ticket_winnings.Add(0);
				ticket_winnings.Add(0);
			}
			Manager<SpecialEventsManager>.Get().SetActiveEvent(eventStatus.current_chapter_id, eventStatus.is_playing, eventStatus.current_stage_id, eventStatus.lives, eventStatus.secs_to_coming_soon, eventStatus.secs_to_start, eventStatus.secs_to_end, eventStatus.secs_to_end_session, eventStatus.secs_to_ui_end, eventStatus.secs_to_last_continue, eventStatus.free_ticket_available, eventStatus.allowed_tier_ids, eventStatus.custom_fee, eventStatus.custom_prize, eventStatus.max_stage_id, eventStatus.previous_stage_id, eventStatus.attempt_count, ticket_winnings, eventStatus.start_level, eventStatus.can_refill_life);
			SoccerAnalyticsEvents.Instance.OnCupEventServerUpdate();
		}
		else
		{
			Manager<SpecialEventsManager>.Get().UnsetActiveEvent();
		}
		if (nextEventStatus != null)
		{
			Manager<SpecialEventsManager>.Get().SetNextEvent(nextEventStatus.current_chapter_id, nextEventStatus.secs_to_coming_soon, nextEventStatus.secs_to_start, nextEventStatus.secs_to_end, nextEventStatus.secs_to_end_session, nextEventStatus.secs_to_ui_end, nextEventStatus.secs_to_last_continue);
		}
		else
		{
			Manager<SpecialEventsManager>.Get().UnsetNextEvent();
		}
		if (data.cup_event_visibility != null)
		{
			int visible_chapter_id = data.cup_event_visibility.visible_chapter_id;
			long secs_to_end_visibility = data.cup_event_visibility.secs_to_end_visibility;
			Manager<SpecialEventsManager>.Get().SetVisibleEvent(visible_chapter_id, secs_to_end_visibility);
		}
		else
		{
			Manager<SpecialEventsManager>.Get().UnsetVisibleEvent();
		}
		AchievementsManager.completedAchiesLevels = data.achievements;
		AchievementsManager.achiLevelsToCollect = data.achievements_to_collect;
		ConfigurationManager.Instance.InitializeCharacterCustomizationManager();
		Manager<soccer.PlayerCustomizationDataHolder>.Get().ReadPlayerDataFromServer(data);
		if (SoccerNewsfeed.Instance)
		{
			SoccerNewsfeed.Instance.SetPayingUser(data.is_paying_customer);
		}
		if (SoccerVideoAds.Instance != null)
		{
			SoccerVideoAds.Instance.OnDataFromSessionStateReceived(data.video_ads_status);
		}
		if (SoccerGDPR.Instance != null)
		{
			string empty = string.Empty;
			// Uses the first CONSENT token from the subsystem tokens, or an empty string when
			// there is none.
			foreach (subsystem_auth_token subsystem_auth_token_data in data.subsystem_auth_token_data)
			{
				if (subsystem_auth_token_data.type == subsystem_auth_token.subsystem_type.CONSENT)
				{
					empty = subsystem_auth_token_data.token;
					break;
				}
			}
			SoccerGDPR.Instance.Initialize(PlayerData.Instance.userData.id, data.country_code, empty);
		}
		if (SoccerInApps.Instance != null)
		{
			SoccerInApps.Instance.OnSessionStateReceived();
			SoccerInApps.Instance.SetIsPurchaserFlag(data.is_paying_customer);
		}
		SoccerABTests.Instance.TreatABTestData(data.user_abtests);
		if (Manager<KVMapHolderManager>.Get() != null)
		{
			Manager<KVMapHolderManager>.Get().RegisterKeyValues(data.user_kv_map);
		}
		CareerManager.Instance.SetupEndlessInfiniteMatches();
		ConfigurationManager.Instance.ParseABTestedTabs();
		Manager<ChatManager>.Get().RefreshActiveFlags();
		// With no timed bags from the server, the manager is initialized empty and the feature is
		// switched off.
		if (data.user_timed_bags.Count == 0)
		{
			Manager<TimedBagManager>.Get().Initialize();
			TimedBagManager.AreTimedBagsEnabled = false;
		}
		else
		{
			Manager<TimedBagManager>.Get().Initialize(data.user_timed_bags);
		}
		bool flag2 = PlayerData.Instance.loginData.realm == create_session.realm_enum.FB;
		// The Facebook bonus applies only to Facebook-realm logins with a positive amount. It
		// suppresses the first-session like and gifting popups and the welcome-back free-spin
		// prompt.
		if (flag2 && data.facebook_bonus != null && data.facebook_bonus.delta_amount > 0)
		{
			if (SoccerFacebook.Instance != null)
			{
				SoccerFacebook.Instance.DisableLikeForFirstSessionAfterFirstLogin();
			}
			if (GiftingManager.Instance != null)
			{
				GiftingManager.Instance.DisableGiftingPopupForFirstSessionAfterFirstLogin();
			}
			PlayerData.Instance.SpendHardCurrency(data.facebook_bonus.delta_amount);
			GameManager.FacebookLoginPrize = data.facebook_bonus.delta_amount;
			GameManager.FacebookLoginName = true;
			this.canShowWelcomeBackBonus = false;
		}
		if (data.upgrade_bonus != null)
		{
			PlayerData.Instance.SpendHardCurrency(data.upgrade_bonus.delta_amount);
			GameManager.UpgradeGamePrize = data.upgrade_bonus.delta_amount;
			this.canShowWelcomeBackBonus = false;
			if (ConfigurationManager.Instance.IsUpgradeInfoPopupEnabled())
			{
				GameManager.ShowUpgradeInfoPanel = true;
			}
		}
		if (data.is_client_update_available)
		{
			this.canShowWelcomeBackBonus = false;
			GameManager.UpgradeGameInvite = true;
		}
		OnServerPropsReceived(data.server_props);
		GameManager.CanShowFreeSpinAvailable = false;
		GameManager.FirstSessionGiftAvailable = false;
		GameManager.DailyBonusQuantity = data.daily_bonus_quantity;
		GameManager.DailyBonusType = data.daily_bonus_type;
		this.freeSpinDataReceiveTime = PluginsUtils.GetNativeRealtimeSinceStartup();
		this.freeSpinSecsUntilNext = (float)data.secs_until_next_free_bonus_spin;
		GameManager.FreeSpinAvailable = false;
		// secs_until_next_free_bonus_spin of -1 or 0 marks the free spin available. Only 0 may
		// also raise the welcome-back prompt, and only when no earlier bonus in this snapshot
		// cleared canShowWelcomeBackBonus and no tutorial is running.
		if (data.secs_until_next_free_bonus_spin == -1L)
		{
			GameManager.FirstSessionGiftAvailable = false;
			GameManager.FreeSpinAvailable = true;
		}
		else if (data.secs_until_next_free_bonus_spin == 0L)
		{
			GameManager.FreeSpinAvailable = true;
			if (this.canShowWelcomeBackBonus && !Manager<TutorialManager>.Get().IsInTutorial())
			{
				GameManager.CanShowFreeSpinAvailable = true;
				this.canShowWelcomeBackBonus = false;
			}
		}
		CareerManager.Instance.SetupCareerStatus(data.career_status);
		this.CompetitionId = data.competition_id;
		// Competition result fields are reset each session, so stale results from a previous login
		// are not shown.
		GameManager.LeaguePromoIdx = -1;
		GameManager.CompetitionResultInfo = null;
		GameManager.CompetitionAwardResultList = null;
		GameManager.ShowLastCompetitionLeagueResult = false;
		if (data.leaderboard_result_data != null)
		{
			bool flag3 = false;
			bool flag4 = data.leaderboard_result_data.winnings != 0UL;
			List<leaderboard_result> leaderboards = data.leaderboard_result_data.leaderboards;
			for (int l = 0; l < leaderboards.Count; l++)
			{
				leaderboard_result leaderboard_result = leaderboards[l];
				// Friends and world results count only when their leaderboard is enabled in
				// configuration. Every other result type is always considered.
				if (leaderboard_result != null && (leaderboard_result.type != leaderboard_result.result_type.FRIENDS || ConfigurationManager.Instance.IsLeaderboardFriendsEnabled()) && (leaderboard_result.type != leaderboard_result.result_type.WORLD || ConfigurationManager.Instance.IsLeaderboardWorldEnabled()))
				{
					leaderboard_award leaderboardAward = GameManager.GetLeaderboardAward(leaderboard_result);
					if (leaderboardAward != null && leaderboardAward.amount > 0u)
					{
						if (leaderboardAward.type == leaderboard_award.result_type.HARD_CURRENCY)
						{
							PlayerData.Instance.SpendHardCurrency((int)leaderboardAward.amount);
						}
						else
						{
							PlayerData.Instance.SpendSoftCurrency((int)leaderboardAward.amount);
						}
						if (GameManager.CompetitionAwardResultList == null)
						{
							GameManager.CompetitionAwardResultList = new List<leaderboard_result>();
						}
						GameManager.CompetitionAwardResultList.Add(leaderboard_result);
						flag3 = true;
					}
				}
			}
			// If the server reports winnings but no shown leaderboard produced an award, the last
			// league result is shown instead.
			if (flag4 && !flag3)
			{
				GameManager.ShowLastCompetitionLeagueResult = true;
			}
			GameManager.CompetitionResultInfo = data.leaderboard_result_data;
			PlayerData.Instance.SaveCompetitionResult(this.CompetitionId, GameManager.CompetitionResultInfo);
			// The highest league reached is stored per user id. LeaguePromoIdx is set only when
			// the new league exceeds it, for example stored 2 and received 3 sets 3, so each
			// promotion is shown once.
			if (data.current_league >= 1u)
			{
				int num = (int)data.current_league;
				int @int = PlayerPrefs.GetInt(PlayerData.Instance.userData.id + "_current_league", 0);
				if (num > @int)
				{
					PlayerPrefs.SetInt(PlayerData.Instance.userData.id + "_current_league", num);
					PlayerPrefs.Save();
					GameManager.LeaguePromoIdx = num;
				}
			}
		}
		// Marks the client connected and idle in menus before the promotion, UI and page changes
		// below read that state.
		this.CurrentState = ClientState.Offgame;
		this.tryingConnecting = false;
		this.connectedToServer = true;
		this.waitingForResults = false;
		Manager<TutorialManager>.Get().SessionStart(data.tutorial_data.index, data.tutorial_data.completed_states);
		SoccerPromotions instance = SoccerPromotions.Instance;
		if (instance != null && flag)
		{
			instance.OnSessionStateReceived(firstTimeLoginToServer);
			// Login promotion events fire only when the user changed and this snapshot completed a
			// login. The FB and GUEST realms each add one realm-specific event.
			if (wasLoggingIn)
			{
				instance.TriggerPromotionEvent("SESSION_STARTED");
				instance.TriggerPromotionEvent("USER_LOGGED_IN");
				if (PlayerData.Instance.loginData.realm == create_session.realm_enum.FB)
				{
					instance.TriggerPromotionEvent("USER_LOGGED_IN_AS_FACEBOOK");
				}
				else if (PlayerData.Instance.loginData.realm == create_session.realm_enum.GUEST)
				{
					instance.TriggerPromotionEvent("USER_LOGGED_IN_AS_GUEST");
				}
				this.waitingLoginCountryCode = true;
				instance.TriggerPromotionEvent(data.is_paying_customer ? "IS_PAYING_USER" : "IS_NONPAYING_USER");
			}
		}
		if (instance != null)
		{
			instance.OnAbTestData(data.user_abtests);
		}
		this.competitionDataReceiveTime = PluginsUtils.GetNativeRealtimeSinceStartup();
		this.competitionSecsUntilNext = (float)data.seconds_to_competition_end;
		// Schedules the competition notification for the first Monday at 19:00 on or after the
		// competition end. Example: an end on Wednesday gives (1-3+7)%7 = 5, so Monday 19:00 five
		// days later. An end on Monday at 20:00 gives 0 days and a non-positive hour gap, so 7
		// days are added. An end on Monday at 10:00 stays the same day.
		DayOfWeek dayOfWeek = DayOfWeek.Monday;
		int num2 = 19;
		DateTime dateTime = DateTime.Now.AddSeconds((double)this.competitionSecsUntilNext);
		DateTime competitionNotifDateTime;
		int num3 = ((int)dayOfWeek - (int)dateTime.DayOfWeek + 7) % 7;
		int num4 = num2 - dateTime.Hour;
		if (num3 == 0)
		{
			competitionNotifDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, num2, 0, 0);
			if (num4 <= 0)
			{
				competitionNotifDateTime = competitionNotifDateTime.AddDays(7.0);
			}
		}
		else
		{
			competitionNotifDateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, num2, 0, 0);
			competitionNotifDateTime = competitionNotifDateTime.AddDays((double)num3);
		}
		GameManager.CompetitionNotifDateTime = competitionNotifDateTime;
		UIRoot.Instance.RemoveNetworkErrorPanel();
		UIRoot.Instance.RemoveWaitingMiniPanel();
		UIRoot.Instance.RemoveFeedbackMessage();
		UIRoot.Instance.RemoveWatchVideoPanel();
		UIRoot.Instance.RemoveSendGiftsPanel();
		UIRoot.Instance.RemoveMatchScoreNotice();
		UIRoot.Instance.RemoveMatchScoreNotice();
		UIRoot.Instance.RemoveWatchVideoPanel();
		UIRoot.Instance.RemoveVideoAdsCareerRefillPanel();
		// When the user changed, the friends lists, friend challenge notifications and per-user
		// first-visit flags from the previous account are cleared.
		if (flag)
		{
			UITiersPage.FirstTimeInTiersPageShooting = true;
			UITiersPage.FirstTimeInTiersPageAttackerDefender = true;
			SoccerNotification.NotificationsManager.Instance.RemoveNotificationsOfType(NotificationType.FriendChallange);
			PlayWithFriendsManager.Instance.ClearFriendsList();
			PlayWithFriendsManager.Instance.ResetPlayWithFriendsData();
			CareerManager.Instance.OnUserChanged();
		}
		UIRoot.Instance.AchievementsPanel.InvalidateAchievementsUI();
		LoginManager.Instance.OnLogin();
		if (this.watingForMatching_coroutine != null)
		{
			base.StopCoroutine(this.watingForMatching_coroutine);
		}
		// While a guest upgrade is being retried or a guest is updating, the jump to MainPage is
		// skipped and the upgrade request is sent again after the pending matches are checked.
		bool flag5 = ServerConnection.retryUpgrade || this.isUpdatingGuest;
		// initPlayerDataArrived must be true and initSessionStateArrived false, so the move to
		// MainPage happens only for the first session state following player data.
		if (initPlayerDataArrived && !initSessionStateArrived && !flag5)
		{
			GameManager.Instance.OnChangingToPage("MainPage", false);
			this.uiMng.GoToPage("MainPage");
		}
		initSessionStateArrived = true;
		initPlayerDataArrived = false;
		// Runs after sessionStateArrived is set, so RemovePendingMatch inside these checks can
		// delete the records.
		ServerConnection.Instance.CheckForPendingMatch(ServerConnection.PendingMatch.Bot);
		ServerConnection.Instance.CheckForPendingMatch(ServerConnection.PendingMatch.Minigame);
		if (flag5)
		{
			this.SendUpgradeGuestRequest(this.retryFbToken);
		}
		else if (UIManager.Instance.ActivePage != null && UIManager.Instance.ActivePage.GetComponent<UIMainPage>() != null)
		{
			UIManager.Instance.ActivePage.GetComponent<UIMainPage>().RefreshButtons();
		}
		UIRoot.AvoidChallenges = false;
		GameManager.FacebookInviteRewardList = null;
		GameManager.ShowFacebookFriendsInvite = false;
		GameManager.ShowFacebookInviteLogin = false;
		GameManager.mustShowGiftIncentive = false;
		if (PlayerData.Instance.loginData.realm == create_session.realm_enum.FB)
		{
			PlayWithFriendsManager.Instance.SendFriendsRequest();
			SoccerNotification.NotificationsManager.Instance.RemoveNotificationsOfType(NotificationType.FriendChallange);
			GiftingManager.Instance.UpdateLastRequests(data);
			bool flag6 = ConfigurationManager.Instance.IsFacebookInvitePrizePopupEnabled();
			if (data.facebook_referral_rewards != null && flag6)
			{
				// Each referral reward's coins are passed to SpendSoftCurrency, but only when the
				// invite prize popup is enabled. The same list is kept for that popup, or null
				// when it is disabled.
				for (int m = data.facebook_referral_rewards.Count, num5 = 0; num5 < m; num5++)
				{
					PlayerData.Instance.SpendSoftCurrency(data.facebook_referral_rewards[num5].coins);
				}
			}
			GameManager.FacebookInviteRewardList = (flag6 ? data.facebook_referral_rewards : null);
		}
		SoccerRewardedLinks.Instance.OnSessionStateReceived();
		SoccerStoreChanges.Instance.RefreshReplacements();
		if (data.server_timestamp > 0UL)
		{
			PlayerData.Instance.SyncClientAndServerTime(data.server_timestamp);
		}
		// A matchmaking page still open after reconnecting leaves the game queue and returns to
		// MainPage.
		if (UIManager.Instance.ActivePage != null && UIManager.Instance.ActivePage.GetComponent<UIMatchMakingPage>() != null)
		{
			this.LeaveGameQueue("MainPage", true);
		}
		// The referee ball is looked up by tag once, cached, and hidden on every session.
		if (this.refereeBall == null)
		{
			this.refereeBall = GameObject.FindGameObjectWithTag("BallReferee");
		}
		this.refereeBall.SetActive(false);
		UIWCEndRewardPage.AwardConsumed = false;
		if (data.seasonal_leaderboard_registration_data != null)
		{
			Manager<WclManager>.Get().serverScoreboard = data.seasonal_leaderboard_registration_data.seasonal_leaderboard_id;
		}
		if (data.seasonal_leaderboard_result_data != null)
		{
			// Only hard and soft currency awards are passed to PlayerData; the leaderboard end is
			// reported to WclManager either way.
			if (data.seasonal_leaderboard_result_data.award != null)
			{
				if (data.seasonal_leaderboard_result_data.award.type == leaderboard_award.result_type.HARD_CURRENCY)
				{
					PlayerData.Instance.SpendHardCurrency((int)data.seasonal_leaderboard_result_data.award.amount);
				}
				else if (data.seasonal_leaderboard_result_data.award.type == leaderboard_award.result_type.SOFT_CURRENCY)
				{
					PlayerData.Instance.SpendSoftCurrency((int)data.seasonal_leaderboard_result_data.award.amount);
				}
			}
			Manager<WclManager>.Get().OnLeaderboardsEnded(data.seasonal_leaderboard_result_data);
		}
		Manager<LuckyShotManager>.Get().SetConfigurationData(data.lucky_shot_status);
	}

	public void OpponentLeaveReceived()
	{
		Manager<Soccer.GameplayManager>.Get().OnOpponentLeaveReceived();
	}

	/// <summary>
	/// Handles a server disconnect by reason. flag is true only for the re-login reasons and is
	/// passed to each connection listener. The bad-credentials path with a logged-in Facebook user
	/// returns early and skips the shared reset at the end.
	/// </summary>
	public void ClientDisconnectReceived(soccer.disconnect disconnectData)
	{
		this.StopSessionStateCheck();
		bool flag = false;
		// Multi-login and the raw reason 203 share this path: an ongoing match is ended first,
		// then the user is sent to the login page with a re-login message.
		if (disconnectData.reason == disconnect.reason_enum.AT_MULTILOGIN || (int)disconnectData.reason == 203)
		{
			if (this.CurrentState == ClientState.Playing)
			{
				req req = new req();
				req.type = req.type_enum.END_GAME;
				this.SendRequest(req, GameManager.BotEnabled, true);
			}
			flag = true;
			if (this.gameResultsDelayedCoroutine != null)
			{
				base.StopCoroutine(this.gameResultsDelayedCoroutine);
				this.gameResultsDelayedCoroutine = null;
			}
			GameManager.Instance.OnConnectionLost(true, false);
			if (Manager<Soccer.GameplayManager>.Get() != null)
			{
				Manager<Soccer.GameplayManager>.Get().OnDisconnected();
			}
			UILoginPage.forceHideAll = true;
			UIManager.Instance.GoToPage("LoginPage");
			GameManager.Instance.OnChangingToPage("LoginPage", false);
			UIRoot.Instance.RemovePanelsOfflineMode();
			UIRoot.Instance.ShowFeedbackMessage(LocalizationManager.Instance.GetLocaleString("feedback_relogin_title"), LocalizationManager.Instance.GetLocaleString("feedback_relogin_descr"), 0.9f, new System.Action(this.ReLoginCallback));
			if (this.watingForMatching_coroutine != null)
			{
				base.StopCoroutine(this.watingForMatching_coroutine);
			}
		}
		else if (disconnectData.reason == disconnect.reason_enum.AT_BAD_CREDENTIALS)
		{
			// With a live Facebook session, state checks stop and Facebook login restarts.
			// Otherwise the stored token and realm keys are deleted, so the preloader login does
			// not reuse the rejected credentials.
			if (PlayerData.Instance.loginData.realm == create_session.realm_enum.FB && SoccerFacebook.Instance.IsInitialized && SoccerFacebook.Instance.IsLoggedIn)
			{
				this.ForceStopStateChecks();
				SoccerFacebook.Instance.LogOut();
				UIRoot.Instance.ShowWaitConnectionPanel(true);
				LoginManager.Instance.LoginWithFacebook(LoginManager.ConnectionSituation.FacebookPrize);
				return;
			}
			if (PlayerData.Instance.loginData.realm == create_session.realm_enum.GUEST)
			{
				PlayerPrefs.DeleteKey(ServerConnection.tokenGuestID);
			}
			else
			{
				PlayerPrefs.DeleteKey(ServerConnection.tokenFBID);
				PlayerPrefs.DeleteKey(ServerConnection.alternateTokenID);
			}
			PlayerPrefs.DeleteKey(ServerConnection.realmID);
			LoginManager.Instance.PreloaderLogin("incorrect login", false);
		}
		else if (disconnectData.reason == disconnect.reason_enum.AT_USER_BANNED)
		{
			base.StopAllCoroutines();
			UIRoot.Instance.RemoveAllPanels();
			this.isWaitingForReconnection = false;
			string localeString = LocalizationManager.Instance.GetLocaleString("banned_text_with_id");
			// The "$" placeholder in the ban text becomes the server's display name, then the
			// local user name, and is removed when neither is set.
			if (!string.IsNullOrEmpty(disconnectData.display_name))
			{
				localeString = localeString.Replace("$", disconnectData.display_name);
			}
			else if (!string.IsNullOrEmpty(PlayerData.Instance.userData.user_name))
			{
				localeString = localeString.Replace("$", PlayerData.Instance.userData.user_name);
			}
			else
			{
				localeString = localeString.Replace("$", string.Empty);
			}
			UIRoot.Instance.ShowFeedbackMessage(LocalizationManager.Instance.GetLocaleString("banned_title"), localeString, 1f, new System.Action(this.BannedCallback));
		}
		else if (disconnectData.reason == disconnect.reason_enum.AT_CLIENT_NOT_READY)
		{
			GameManager.Instance.OnConnectionLost(true, false);
			base.StopAllCoroutines();
		}
		else
		{
			// Any other reason: an ongoing match is ended, the SSL stream is closed and the
			// no-network error shows over the login page.
			if (this.CurrentState == ClientState.Playing)
			{
				req req2 = new req();
				req2.type = req.type_enum.END_GAME;
				this.SendRequest(req2, GameManager.BotEnabled, true);
			}
			if (this.gameResultsDelayedCoroutine != null)
			{
				base.StopCoroutine(this.gameResultsDelayedCoroutine);
				this.gameResultsDelayedCoroutine = null;
			}
			if (Manager<Soccer.GameplayManager>.Get() != null)
			{
				Manager<Soccer.GameplayManager>.Get().OnDisconnected();
			}
			GameManager.Instance.OnConnectionLost(true, false);
			if (this.watingForMatching_coroutine != null)
			{
				base.StopCoroutine(this.watingForMatching_coroutine);
			}
			this.CloseSSLStream();
			UIRoot.Instance.ShowNetworkError(UINetworkError.NetworkErrorTypes.NO_NETWORK);
			UIManager.Instance.GoToPage("LoginPage");
			GameManager.Instance.OnChangingToPage("LoginPage", false);
		}
		// Shared tail for every path that did not return early: match flags are cleared, the
		// client goes Offline, and the player data, listeners, gameplay and wait panel are
		// notified.
		this.multiplayerMatchActive = false;
		this.multiplayerMatchWillStart = false;
		this.CurrentState = ClientState.Offline;
		PlayerData.Instance.OnClientDisconnectReceived(disconnectData);
		if (this.gameResultsDelayedCoroutine != null)
		{
			base.StopCoroutine(this.gameResultsDelayedCoroutine);
			this.gameResultsDelayedCoroutine = null;
		}
		for (int i = 0; i < this.allConnectionStateListener.Count; i++)
		{
			this.allConnectionStateListener[i].OnConnectionLost(flag);
		}
		if (Manager<Soccer.GameplayManager>.Get() != null)
		{
			Manager<Soccer.GameplayManager>.Get().OnDisconnected();
		}
		UIRoot.Instance.waitConnectionPanelGo.GetComponent<UIWaitConnectionPanel>().OnClientDisconnectReceived(disconnectData.reason);
	}

	/// <summary>
	/// Runs when the re-login feedback message from the multi-login path finishes: every panel is
	/// closed and the login page is shown.
	/// </summary>
	private void ReLoginCallback()
	{
		UIRoot.Instance.RemoveAllPanels();
		UIManager.Instance.GoToPage("LoginPage");
		GameManager.Instance.OnChangingToPage("LoginPage", false);
	}
	#endregion
	
	
}
