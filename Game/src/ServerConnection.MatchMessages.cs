/*
 * Handles the server messages for one multiplayer match on the shared ServerConnection component,
 * from entering the queue to the end of the game, and also handles rematch, friend-invite and
 * purchase replies. GameStartingReceived stores the opponent, the random seed and the match
 * duration. GameStartedReceived then works out a sync delay and starts GameStartedReceivedDelayed,
 * which starts local play and the turn timer. Each turn, SendEndTurn sends one TURN_END, guarded
 * by TurnEnded or AITurnEnded, and sets minWaitTime. StartTurnReceived reads that value and runs
 * StartTurnReceivedDelayed, which fades, swaps or keeps roles and clears TurnEnded. A GAME_END
 * outcome records the result, and GameEndedReceived later clears the match flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Soccer;
using ProtoBuf;
using Ionic.Zlib;
using UnityEngine;
using UnityEngine.UI;
using Soccer.Targets;

public partial class ServerConnection : MonoBehaviour {
	/// <summary>
	/// Both the UI manager and GameManager are told about the move to the login page, the same
	/// pairing used for every page change in this class.
	/// </summary>
	private void BannedCallback()
	{
		UIRoot.Instance.RemoveWaitConnectionPanel();
		UIManager.Instance.GoToPage("LoginPage");
		GameManager.Instance.OnChangingToPage("LoginPage");
	}
	#region match_manager
	/// <summary>
	/// Runs on every queue reply, whether or not it succeeded: all targets are freed and the
	/// matching coroutine is stopped. A result other than SUCCESS starts OnExitGameQueue on
	/// GameManager rather than on this component, so that coroutine is tied to GameManager's
	/// object.
	/// </summary>
	public void EnterGameQueueResultReceived(soccer.enter_game_queue_result result, string rttLevel){
		Manager<TargetsManager>.Get().freeAllTarget(true);
		if (watingForMatching_coroutine != null)
		{
			StopCoroutine(watingForMatching_coroutine);
		}
		if (result.result != soccer.enter_game_queue_result.result_enum.SUCCESS)
		{
			GameManager.Instance.StartCoroutine(OnExitGameQueue("ERROR: " + result.result));
		}
	}

	/// <summary>
	/// Stores match setup ahead of the game_started message. The gameplay state written before the
	/// justExitFromMatchMaking check (positioning, weather, feints, seed, player ids) is set even
	/// when the method returns early there. The UI, turn state and opponent identity are only set
	/// past that check.
	/// </summary>
	public void GameStartingReceived(soccer.game_starting data)
	{
		multiplayerMatchWillStart = true;
		pooledShot = null;
		opponentConnectionState = OpponentConnectionState.Connected;
		Manager<Soccer.GameplayManager>.Get().GetStateData().positioningType = (Soccer.Player.PlayerShots.PositioningType)data.position_pattern;
		Manager<Soccer.GameplayManager>.Get().nextGameWeather = data.game_metadata.weather_condition;
		// int.Parse throws a FormatException if the opponent version string is not a plain
		// integer.
		Manager<Soccer.GameplayManager>.Get().opponentAppVersion = int.Parse(data.opponent_client_version);
		if (data.tricks_list.Count > 0)
		{
			UIRoot.Instance.IngamePage.PrepareFeints(data.tricks_list);
		}
		Manager<Soccer.GameplayManager>.Get().GetStateData().randomSeed = data.random_seed;
		// The generator is seeded with the server's value, so any use of it with that same seed
		// gives the same sequence.
		Manager<Soccer.GameplayManager>.Get().GetStateData().universalRandom = new System.Random(data.random_seed);
		Manager<Soccer.GameplayManager>.Get().GetStateData().playerShots.playerId = data.user_id;
		// Maps the ids 0 and 1 to each other: user_id 0 gives (0+1)%2 = 1, and user_id 1 gives
		// (1+1)%2 = 0.
		Manager<Soccer.GameplayManager>.Get().GetStateData().otherPlayerShots.playerId = ((data.user_id + 1) % 2);
		// Returning here leaves currentTurn, CurrentState and the opponent fields as they were.
		if (UIMatchMakingPage.justExitFromMatchMaking)
		{
			return;
		}

		PlayWithFriendsManager.Instance.CheckIfMatchedForChallenge(data.opponent_id);
		PlayWithFriendsManager.Instance.OnMatchAcceptedOrDeclined();

		var promotions = SoccerPromotions.Instance;
		if (promotions != null)
		{
			promotions.TriggerPromotionEvent("MATCH_STARTING");
		}

		currentTurn = 0;
		CurrentState = ClientState.Playing;
		isTimeOut = false;

		firstTimeWalls = true;

		string oppName = data.opponent_display_name;
		// Names that start with guestPrefix are kept whole. Other names are cut before the last
		// occurrence of the configured characters, and the cut value is written back into the
		// message, which is what TurnManager receives.
		if (!data.opponent_display_name.StartsWith(guestPrefix))
		{
			String limitCharacters = ConfigurationManager.Instance.GetUsernameLimitCharacters();
			data.opponent_display_name = GameUtils.GetSubstringBeforeLastOcurrenceOf(oppName, limitCharacters);
		}
		// The opponent is registered with the level perception manager before
		// GetVisiblePlayerLevel is asked about that same opponent id.
		Manager<LevelPerceptionManager>.Get().OnMatchWithPlayer(data.opponent_id, (int) data.opponent_level, PlayerData.Instance.userData.level);
		TurnManager.Instance.OpponentName = data.opponent_display_name;
		TurnManager.Instance.OpponentId = data.opponent_id;
		TurnManager.Instance.OpponentLevel = (int) data.opponent_level;
		TurnManager.Instance.VisibleOpponentLevel = Manager<LevelPerceptionManager>.Get().GetVisiblePlayerLevel(data.opponent_id, (int) data.opponent_level);
		TurnManager.Instance.SetOpponentClientVersion(data.opponent_client_version);

		// The Guid constructor throws if opponent_id is not in a GUID string format.
		oppGuid = new Guid(data.opponent_id);
		// Kept until GameStartedReceivedDelayed, which adds the countdown to it to get the total
		// match duration.
		matchDuration = data.match_duration;
		
		shotsTimeoutArrivedPlayer = false;
		shotsTimeoutArrivedOpponent = false;

		if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace)
		{
			Soccer.Soccer.comboDiminishingMultiplyer = (float)data.game_metadata.fireball_decrease_multiplier;
		}

		// A rematch clears both negotiation flags, marks the matchmaking page as rematching and
		// always navigates to it. A regular match only navigates when the page is not already
		// active. In both paths the opponent customization is read before OnOpponentChoosen.
		if (rematchNegotiationRequested || rematchNegotiationReceived)
		{
			rematchNegotiationRequested = rematchNegotiationReceived = false;
			CurrentState = ClientState.Playing;
			UIMatchMakingPage.isRematching = true;
			UIMatchMakingPage.matchedOpponent = false;
			uiMng.GoToPage("MatchMakingPage");
			GameManager.Instance.OnChangingToPage("MatchMakingPage");
			LevelManager.Instance.ResetPositions();
			Manager<soccer.PlayerCustomizationDataHolder>.Get().ReadOpponentDataFromServer(data.opponent_customization, data.opponent_back_writing);
			uiMatchMakingPage.OnOpponentChoosen(data);
		}
		else
		{
			if (uiMng.ActivePageName != "MatchMakingPage")
			{
				uiMng.GoToPage("MatchMakingPage");
				GameManager.Instance.OnChangingToPage("MatchMakingPage");
				LevelManager.Instance.ResetPositions();
			}
			Manager<soccer.PlayerCustomizationDataHolder>.Get().ReadOpponentDataFromServer(data.opponent_customization, data.opponent_back_writing);
			uiMatchMakingPage.OnOpponentChoosen(data);
		}

		// Runs after either branch, so the leaderboard flag is applied for both rematches and
		// regular matches.
		uiMatchMakingPage.IsEligibleForLeaderboardWinnings(data.game_metadata.eligible_for_leaderboard_winnings);
	}

	/// <summary>
	/// Resets per-match flags and both ball bonuses, and aligns the client clock when the server
	/// sent a positive timestamp. It then computes one wait time, which is used for the UI
	/// countdown, the game timer and the delayed start coroutine.
	/// </summary>
	public void GameStartedReceived(soccer.game_started data)
	{
		matchEnded = false;
		ignoreNextExtraTimeMessage = false;

		Manager<Soccer.GameplayManager>.Get().GetStateData().ballBonus.ResetParams();
		Manager<Soccer.GameplayManager>.Get().GetStateData().otherBallBonus.ResetParams();

		if (data.server_timestamp > 0)
		{
			PlayerData.Instance.SyncClientAndServerTime(data.server_timestamp);
		}

		Manager<Soccer.Targets.TargetsManager>.Get().currentTargetWindowTime = (float)data.target_window;

		float rawWaitTime = 1f;
		lastOpponentRTT_Raw = (float)data.opponent_rtt;
		// The smoothed RTT starts equal to the opponent's raw RTT, so the first Lerp in
		// OpponentShotOutcome blends from this value.
		lastOpponentRTT_LERP = (float)data.opponent_rtt;
		// SendEndTurn later overwrites this value for each end-turn reason, and StartTurnReceived
		// reads it.
		minWaitTime = 0.5f;
		float waitTime = ComputeSyncWaitTime(rawWaitTime);
		UIRoot.Instance.IngamePage.SecondsToWait = waitTime;
		// The game timer starts from the current server timestamp plus the same wait that the
		// delayed start uses.
		Manager<Soccer.GameplayManager>.Get().GetStateData().StartGameTimer(PlayerData.Instance.currentServerUnixTimestamp, waitTime);

		// The server sends the timeout in milliseconds; 15000 becomes 15 seconds.
		turnTime = data.turn_timeout / 1000f;
		if (levelManager == null)
		{
			levelManager = LevelManager.Instance;
		}
		StartCoroutine(GameStartedReceivedDelayed(data, waitTime));

		var promotions = SoccerPromotions.Instance;
		if (promotions != null)
		{
			promotions.TriggerPromotionEvent("MATCH_STARTED");

			// Promotion $GameMode_$TierID_Started
			var _tierData = ConfigurationManager.Instance.tiersData[GameManager.Instance.CurrentTierId];
			string _promotionEvent = "MATCH_STARTED_$";
			_promotionEvent = _promotionEvent.Replace("$", _tierData.id.ToString());
			promotions.TriggerPromotionEvent(_promotionEvent);

			// Penalty kick and target race tiers also fire AD_ and SH_ prefixed events in generic
			// and per-tier forms. Other gameplay types fire only the generic events.
			if (_tierData.gameplayType == GameManager.GameplayTypes.Penaltykick)
			{
				promotions.TriggerPromotionEvent("AD_MATCH_STARTED");
				_promotionEvent = "AD_MATCH_STARTED_$";
				_promotionEvent = _promotionEvent.Replace("$", _tierData.id.ToString());
				promotions.TriggerPromotionEvent(_promotionEvent);
			}
			else if (_tierData.gameplayType == GameManager.GameplayTypes.TargetRace)
			{
				promotions.TriggerPromotionEvent("SH_MATCH_STARTED");
				_promotionEvent = "SH_MATCH_STARTED_$";
				_promotionEvent = _promotionEvent.Replace("$", _tierData.id.ToString());
				promotions.TriggerPromotionEvent(_promotionEvent);
			}
		}
	}

	/// <summary>
	/// Timestamps here are in milliseconds and are polled every 0.1 s. Callers pass
	/// extra_time_start minus 3000. For extra_time_start 100000, the countdown appears at server
	/// time 97000, the notice is hidden at 100000, and TriggerInnerExtraTime receives 97000.
	/// </summary>
	IEnumerator GameExtraTimeStartDelayed(double startTime)
	{
		while (PlayerData.Instance.currentServerUnixTimestamp < startTime)
		{
			yield return new WaitForSeconds(0.1f);
		}
		UIRoot.Instance.IngamePage.ShowTimeCountdownForExtraTime(startTime);
		while (PlayerData.Instance.currentServerUnixTimestamp < startTime + 3000)
		{
			yield return new WaitForSeconds(0.1f);
		}

		UIRoot.Instance.IngamePage.HideExtraTimeNotice();
		TriggerInnerExtraTime(startTime);
	}

	/// <summary>
	/// Waits the computed sync delay so that local play begins at the moment given to the game
	/// timer, then starts the match locally.
	/// </summary>
	IEnumerator GameStartedReceivedDelayed(soccer.game_started data, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		UIRoot.Instance.IngamePage.ShowTimeCountdown();

		//start game locally
		bool isStartingPlayer = data.starting_player_id != TurnManager.Instance.OpponentId;
		// The matching coroutine is stopped again, as in EnterGameQueueResultReceived, in case it
		// is still running at the actual start.
		if (watingForMatching_coroutine != null)
		{
			StopCoroutine(watingForMatching_coroutine);
		}
		multiplayerMatchActive = true;
		multiplayerMatchWillStart = false;
		uiMng.PopPopup();

		TurnEnded = false;
		AITurnEnded = false;
		// The countdown is added to the stored duration, so 90 plus a countdown of 3 gives 93 in
		// the same units.
		TurnManager.Instance.MatchDuration = matchDuration + data.countdown;
		GameManager.Instance.StartMultiplayerGameplayConfirm(GameManager.Instance.CurrentGameplay, isStartingPlayer);
		// Runs after StartMultiplayerGameplayConfirm and reads the attacker/defender role as it
		// stands at that point.
		StartTurnTimer();
		FakeServer.Instance.ActivateBot(false);

		// Walls are built only for penalty kick matches that carry wall data, and they are placed
		// only when no bot is enabled.
		if (data.walls != null && GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick)
		{
			Soccer.Wall.WallData wallData = new Soccer.Wall.WallData();
			wallData.spawnTime = data.walls.spawn_time;
			wallData.position = (WallManager.WallPosition)data.walls.position;
			wallData.configuration = data.walls.configuration;
			wallData.speed = (float)data.walls.speed;
			wallData.displacement = (float)data.walls.displacement;

			if (!GameManager.BotEnabled)
			{
				SetupWalls(wallData);
			}
		}
	}

	/// <summary>
	/// Handles the server's end-of-game notice. Timed bag info and career status are updated on any
	/// page, but the match teardown and result handling below run only while the in-game page is
	/// active.
	/// </summary>
	public void GameEndedReceived(soccer.game_ended data)
	{
		opponentConnectionState = OpponentConnectionState.Connected;
		if (TimedBagManager.AreTimedBagsEnabled && data.timed_bag_info != null)
		{
			Manager<TimedBagManager>.Get().WhouldWonTimedBag = data.timed_bag_info.would_have_won_timed_bag;
			Manager<TimedBagManager>.Get().HaveWonTimedBag = false;
			Manager<TimedBagManager>.Get().lastBagWon = null;
			if (data.timed_bag_info.new_user_timed_bag != null)
			{
				// HaveWonTimedBag becomes true only when the new bag actually fits into a slot.
				if (Manager<TimedBagManager>.Get().AddBagInSlot((int)data.timed_bag_info.new_user_timed_bag.id))
				{
					Manager<TimedBagManager>.Get().HaveWonTimedBag = true;
				}
			}
		}

		if (GameManager.isInCareerMode)
		{
			CareerManager.Instance.WaitingUpdateStatus = true;
		}

		RemoveMinimizePanel();

		// in the case the player left the match. (not opponent)
		if (uiMng.ActivePageName == ("MatchMakingPage"))
		{
			uiMng.ActivePage.SendMessage("AbortMatching");
		}

		// Any page other than IngamePage returns here, which also skips the analytics event at the
		// end.
		if (uiMng.ActivePageName != ("IngamePage"))
		{
			return;
		}
		multiplayerMatchActive = false;
		multiplayerMatchWillStart = false;

		TurnManager.Instance.ResetTurn();
		isTimeOut = false;
		// Closing a front popup also restores Time.timeScale to 1, so a popup that slowed time
		// does not leave the game slowed.
		if((uiMng.FrontPopup) != null) {
			uiMng.PopPopup();
			Time.timeScale = 1f;
		}

		TurnEnded = false;
		AITurnEnded = false;

		// An opponent leaving is treated as a normal end while ToTheBitterEndOngoing is set,
		// because that flag sends the flow to GameResults instead.
		if (data.type == soccer.game_ended.type_enum.LEFT_GAME && !Manager<Soccer.GameplayManager>.Get().ToTheBitterEndOngoing)
		{
			UIRoot.Instance.RemoveWaitingPanel();
			UIRoot.Instance.RemoveWaitingMiniPanel();
			UIRoot.AvoidChallenges = true;
			UIRoot.Instance.ShowFeedbackMessage(LocalizationManager.Instance.GetLocaleString("gameend_opponent_left_title"), LocalizationManager.Instance.GetLocaleString("gameend_opponent_left_descr"), 0.58f, AbortSession);
			OpponentDisconnect = true;
		}
		else if (data.type == soccer.game_ended.type_enum.ENDED || Manager<Soccer.GameplayManager>.Get().ToTheBitterEndOngoing)
		{
			GameResults();
		}

		// OpponentDisconnect is a field, so a value set before this call also leads to QuitGame
		// here.
		if (OpponentDisconnect)
		{
			Manager<Soccer.GameplayManager>.Get().QuitGame(false);
		}
		SoccerAnalyticsEvents.Instance.OnMatchEnded(data.type);
	}

	/// <summary>
	/// Forwards the opponent's shot to gameplay and mirrors its fireball and lucky-ball flags onto
	/// the opponent's ball bonus.
	/// </summary>
	void OpponentShot(soccer.shot_taken data, float rttOpp)
	{
		Manager<Soccer.GameplayManager>.Get().OnOpponentShot(data);
		Manager<Soccer.GameplayManager>.Get().GetStateData().otherBallBonus.SetThunderBonus(data.fireball_active);
		Manager<Soccer.GameplayManager>.Get().GetStateData().otherBallBonus.SetGoldBonus(data.luckyball_active);
	}

	/// <summary>
	/// The plunge coroutine is started on this component, so its lifetime follows ServerConnection,
	/// not GameplayManager.
	/// </summary>
	public void OpponentPlunge(soccer.goalkeeper_outcome data)
	{
		StartCoroutine(Manager<Soccer.GameplayManager>.Get().OnOpponentPlunge(data));
	}

	/// <summary>
	/// Queues a future gold bonus on the player's or the opponent's ball bonus, depending on the
	/// flag.
	/// </summary>
	public void LuckyBallEventReceived(bool isForPlayer)
	{
		if(isForPlayer)
			Manager<Soccer.GameplayManager>.Get().GetStateData().ballBonus.ActivateFutureGoldBonus();
		else
			Manager<Soccer.GameplayManager>.Get().GetStateData().otherBallBonus.ActivateFutureGoldBonus();
	}
	/// <summary>
	/// Handles three outcome types. TURN_END updates RTT and ends the opponent's turn, but only
	/// while matchEnded is false. GAME_END records the final scores and the winner. EXTRA_TURN
	/// schedules the extra-time countdown.
	/// </summary>
	public void OpponentShotOutcome(soccer.shot_outcome outcome, float rttOpp)
	{
		if (outcome.type == soccer.shot_outcome.type_enum.TURN_END && !matchEnded)
		{
			lastOpponentRTT_Raw = rttOpp;
			// Smooths the RTT: with a stored value of 100, a new rtt of 200 and a factor of 0.2,
			// the result is 120.
			lastOpponentRTT_LERP = Mathf.Lerp(lastOpponentRTT_LERP, rttOpp, lerpRTTFactor);
			Manager<Soccer.GameplayManager>.Get().GetStateData().otherBallBonus.SetThunderProgress((int)outcome.fireball_percentage);
			// A scoring_player_id of "1" is handled as a score. Any other value ends the turn as
			// Out. In target race no end-turn request is sent here.
			if (outcome.scoring_player_id == "1")
			{
				Manager<Soccer.GameplayManager>.Get().OnOpponentShotOutcome(outcome);
				if (GameManager.Instance.CurrentGameplay != GameManager.GameplayTypes.TargetRace)
				{
					Instance.SendEndTurn(GameManager.EndTurnReason.Score, GameManager.PlayerRole.Opponent);
				}
			}
			else
			{
				if (GameManager.Instance.CurrentGameplay != GameManager.GameplayTypes.TargetRace)
				{
					Instance.SendEndTurn(GameManager.EndTurnReason.Out, GameManager.PlayerRole.Opponent);
				}
			}
		}
		else if (outcome.type == soccer.shot_outcome.type_enum.GAME_END)
		{
			// Outcomes that arrive while neither the in-game page nor the matchmaking page is
			// active are ignored, and matchEnded stays unchanged.
			if (uiMng.ActivePageName != "IngamePage" && uiMng.ActivePageName != "MatchMakingPage")
			{
				return;
			}
			// Setting this blocks any TURN_END outcome that arrives afterwards.
			matchEnded = true;
			Manager<Soccer.GameplayManager>.Get().ToggleTouchSpeed(false);
			Manager<Soccer.GameplayManager>.Get().ToggleTouchSpeed(false, true);
			if (!GameManager.BotEnabled)
			{
				Manager<Soccer.GameplayManager>.Get().OnOpponentShotOutcome(outcome);

				// Have to save the final hit counters for missed penalty kick shots
				// These counters are updated immediately after in the OnSetGameResult_Coroutine. (Plus one)
				CurrentEndGameStatus.SetScores( outcome.final_player_points, outcome.final_opponent_points );
				UIRoot.Instance.IngamePage.PlayerHits = outcome.final_player_points;
				UIRoot.Instance.IngamePage.OpponentHits = outcome.final_opponent_points;
				if (UIRoot.Instance.IngamePage.gameObject.activeInHierarchy)
				{
					UIRoot.Instance.IngamePage.UpdateTexts();
				}
			}
			// The winner id is compared with the local user id; the literal "draw" marks a draw,
			// and any other id counts as a loss.
			if (outcome.winner_id == PlayerData.Instance.userData.id)
			{
				CurrentEndGameStatus.SetMatchWon();

				if (GameManager.isInCareerMode)
				{
					//Calcular estrelas
					int stars = 0;
					int parameterNumberG = outcome.final_player_points;
					// Stars are counted from the player's final points, except in the PenaltyKicks
					// game type, where the opponent's final points are used.
					if (Manager<Soccer.GameplayManager>.Get().GetStateData().gameType == Soccer.GameplayManager.GameType.PenaltyKicks)
					{
						parameterNumberG = outcome.final_opponent_points;
					}
					stars = Manager<Soccer.GameplayManager>.Get().checkStars(parameterNumberG);
					GameManager.Instance.CurrentCareerStageData.starsWon = stars;
				}
			}
			else if (outcome.winner_id == "draw")
			{
				CurrentEndGameStatus.SetMatchDraw();
			}
			else
			{
				CurrentEndGameStatus.SetMatchLost();
			}
			waitingForResults = true;
		}
		else if (outcome.type == soccer.shot_outcome.type_enum.EXTRA_TURN)
		{
			extraTimeWindow = true;
			isInExtraTime = true;
			if (outcome.extra_time_start > 0)
			{
				Manager<Soccer.GameplayManager>.Get().GetStateData().playerInputs.DisableInputs();
				ignoreNextExtraTimeMessage = true;
				UIRoot.Instance.IngamePage.ShowExtraTimeNotice();
				// Converts the gap to seconds: a start 10000 ms ahead gives 10 s, which goes to
				// the delayed path and shows the countdown at start minus 3000. A gap of 2 s shows
				// the countdown at once, with a start time that has already passed.
				float timeToStart = (float)(outcome.extra_time_start - PlayerData.Instance.currentServerUnixTimestamp);
				timeToStart /= 1000f;
				// If we have a bigger delay, it means we want to wait for certain amount of seconds before we show the countdown
				if (timeToStart >= 3f) {
					StartCoroutine(GameExtraTimeStartDelayed(outcome.extra_time_start - 3000));
				} else {
					// Otherwise, we just show the animation and start the timer
					UIRoot.Instance.IngamePage.ShowTimeCountdownForExtraTime(outcome.extra_time_start - 3000);
					TriggerInnerExtraTime(outcome.extra_time_start - 3000);
				}
			}
			// Runs for every EXTRA_TURN, including those with no start time.
			UIRoot.Instance.RemoveWaitingMiniPanel(LocalizationManager.Instance.GetLocaleString("ingame_waiting_opponent"));
		}

		// @Patch: remove unused data on "matchEnded"
		outcome.final_player_points = 0;
		outcome.final_opponent_points = 0;
		outcome.total_points = 0;
	}

	/// <summary>
	/// The turn data is not read here. It can be null when called from StartTurnReceivedDelayed.
	/// </summary>
	public void OpponentPositionAlternative(soccer.turn_start data)
	{
		if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick && (GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Attacker))
		{
			//Opponent will receive a position data only when we're defenders in a penalty kick match
			return;
		}
		FindReferences();
		if (GameManager.BotEnabled)
		{
			// Resetting AITurnEnded lets the bot's next target-race end turn through the guard in
			// SendEndTurn.
			Instance.AITurnEnded = false;
		}
	}

	/// <summary>
	/// A rematch request is accepted only when the active page has a UIRewardPage; on any other
	/// page it is dropped.
	/// </summary>
	void MatchRequestReceived(soccer.match_request data)
	{
		if (data.is_rematch)
		{
			//Rematch negotiation
			var uiRewardPage = uiMng.ActivePage.GetComponent<UIRewardPage>();
			if (uiRewardPage != null)
			{
				rematchNegotiationReceived = true;
				CurrentState = ClientState.Rematching;
				uiRewardPage.OnRematchOpponentRequested();
			}
		}
		else
		{
			//Regular matchmaking request to play with a friend.
			PlayWithFriendsManager.Instance.PlayWithFriendReceived(data);
		}
	}

	/// <summary>
	/// A refusal reaching the reward page closes the rematch negotiation whatever is_rematch says.
	/// Rematch refusals on other pages are ignored.
	/// </summary>
	void RematchDeclinedReceived(soccer.match_request_declined data)
	{
		if (uiMng == null)
		{
			return;
		}

		if (uiMng.ActivePage == null)
		{
			return;
		}

		var uiRewardPage = uiMng.ActivePage.GetComponent<UIRewardPage>();

		if (uiRewardPage != null)
		{
			uiRewardPage.OnRematchOpponentRefused();
			CurrentState = ClientState.Offgame;
			rematchNegotiationRequested = false;
		}
		else if (!data.is_rematch)
		{
			var uiMatchApage = uiMng.ActivePage.GetComponent<UIMatchMakingPage>();
			if (uiMatchApage != null)
			{
				PlayWithFriendsManager.Instance.DeclineInviteReceived(data);
				// When the active challenge is against the opponent who declined, the player
				// leaves the queue and returns to the main page.
				if (PlayWithFriendsManager.Instance.ChallengeActive && PlayWithFriendsManager.Instance.IsCurrentOpponent(data.opponent_id))
				{
					LeaveGameQueue("MainPage", false);

				}
			}
			else
			{
				PlayWithFriendsManager.Instance.DeclineInviteReceived(data);
			}
		}
	}

	/// <summary>
	/// Purchases that are not deals apply each update's final amount under purchase_id. Deal
	/// purchases key each update by its own product_id, and GameManager is notified in both cases.
	/// </summary>
	void PurchaseProductResponse(soccer.purchase_product_result data)
	{
		if (!Manager<DealsManager>.Get().IsDealBought(data))
		{
			for (int i = 0; i < data.product_updates.Count; i++)
			{
				soccer.user_info_update update = data.product_updates[i];
				PlayerData.Instance.UpdateProduct(data.purchase_id, update.type, (int)update.final_amount);
			}
		}
		else
		{
			for (int i = 0; i < data.product_updates.Count; i++)
			{
				soccer.user_info_update update = data.product_updates[i];
				if (update.type == soccer.user_info_update.type_enum.BALLS)
				{
					// Balls from a deal add delta_amount rather than the final amount, and each
					// one also raises the ball-collected achievement event.
					PlayerData.Instance.UpdateProduct(data.product_updates[i].product_id.ToString(), update.type, (int)update.delta_amount);
					UIOpenBagPage.SendBallCollectedAchievementEvent(Manager<BallsManager>.Get().GetBallByQuantityId(data.product_updates[i].product_id));
				}
				else
				{
					PlayerData.Instance.UpdateProduct(data.product_updates[i].product_id.ToString(), update.type, (int)update.final_amount);
				}
			}
			Manager<DealsManager>.Get().BoughtResult(data);
		}
		GameManager.Instance.OnPurchaseProductResponse(data, data.product_updates);
	}

	/// <summary>
	/// purchase_id is parsed as an int for each check, so a non-numeric id throws. The two checks
	/// are independent, so an id that is both a skill and a ball goes to both handlers.
	/// </summary>
	void PurchaseOtherResponse(soccer.purchase_other_result data)
	{
		if (PlayerData.ProductIsSkill(int.Parse(data.purchase_id)))
		{
			Soccer.SkillsManager.Instance.OnUpgradeSkillResults(data);
		}
		if (PlayerData.ProductIsBall(int.Parse(data.purchase_id)))
		{
			Manager<BallsManager>.Get().OnUpgradeBallResults(data);
		}
	}

	/// <summary>
	/// Marks the deal bought before applying updates. The updates come from the products argument,
	/// not from data.product_updates, and are keyed by purchase_id.
	/// </summary>
	public void PurchaseProductResponseEnterprise(soccer.purchase_product_result data, List<soccer.user_info_update> products) {
		Manager<DealsManager>.Get().BoughtResult(data);

		for (int i = 0; i < products.Count; i++)
		{
			soccer.user_info_update update = products[i];
			PlayerData.Instance.UpdateProduct(data.purchase_id, update.type, (int) update.final_amount);
		}
		GameManager.Instance.OnPurchaseProductResponse(data, products);
	}
	#endregion

	#region game_manager
	/// <summary>
	/// Overload for bot-driven end turns; the role is always Buddie.
	/// </summary>
	public void SendEndTurn(GameManager.EndTurnReason reason, bool isBot)
	{
		SendEndTurn(reason, GameManager.PlayerRole.Buddie, isBot);
	}

	/// <summary>
	/// Picks the turn_end type and the minWaitTime that StartTurnReceived later waits. Score gives
	/// 1 s (0.65 s in target race), Out gives 0.5 s (0 s in target race) and Timeout gives 1.5 s.
	/// Any other reason keeps CLEAR and leaves minWaitTime unchanged.
	/// </summary>
	public void SendEndTurn(GameManager.EndTurnReason reason, GameManager.PlayerRole role = GameManager.PlayerRole.Buddie, bool isBot = false)
	{
		soccer.turn_end.turn_end_type turnType = soccer.turn_end.turn_end_type.CLEAR;
		switch (reason)
		{
			case GameManager.EndTurnReason.Score:
				minWaitTime = 1f;
				if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace)
				{
					minWaitTime = 0.65f; //Because of the Ball Target Animation
				}
				turnType = soccer.turn_end.turn_end_type.ANNOUNCE;
				break;
			case GameManager.EndTurnReason.Out:
				minWaitTime = 0.5f;
				if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace)
				{
					minWaitTime = 0f;
				}
				turnType = soccer.turn_end.turn_end_type.OUT;
				break;
			case GameManager.EndTurnReason.Timeout:
				turnType = soccer.turn_end.turn_end_type.TIMEOUT;
				minWaitTime = 1.5f;
				break;
		}

		bool isTargetRace = GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace;
		// The attacker sends its own indexes only on a score, and the defender only on a
		// non-score. For example, a defender whose turn ended with Score gets both flags false.
		bool isPKAttacker = GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Attacker && reason == GameManager.EndTurnReason.Score;
		bool isPKDefender = GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Defender && reason != GameManager.EndTurnReason.Score;
		bool isPlayerPK = GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick && (isPKAttacker || isPKDefender);
		bool isBot_ = GameManager.BotEnabled;
		// When a bot is enabled and neither player case applies, the indexes come from the
		// opponent side. Without a bot and outside target race, both stay -1.
		bool isBotPK = GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick && !isPlayerPK && isBot_;
		int lateralIndexData = -1;
		int distanceIndexData = -1;

		// in PK/TR matches, last data is send only for player. Opponent (or AI) will receive the same data
		if (isTargetRace || isPlayerPK) {
			lateralIndexData = levelManager.GetCurrentLateralIndex(GameManager.PlayerRole.Player);
			distanceIndexData = (int)levelManager.CurrentDistanceType(GameManager.PlayerRole.Player);
		}
		// In AI match, last outcome is from AI for both
		else if (isBotPK){
			lateralIndexData = levelManager.GetCurrentLateralIndex(GameManager.PlayerRole.Opponent);
			distanceIndexData = (int)levelManager.CurrentDistanceType(GameManager.PlayerRole.Opponent);
		}

		// Targe Race: Send END TURN
		if (isBot && GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace)
		{
			if (AITurnEnded)
				return;

			AITurnEnded = true;
			soccer.turn_end turnEnd = new soccer.turn_end();
			turnEnd.type = turnType;
			turnEnd.lateralIndex = lateralIndexData;
			turnEnd.distance = distanceIndexData;

			soccer.req req = new soccer.req();
			req.type = soccer.req.type_enum.TURN_END;
			req.turn_end_data = turnEnd;
			req.rtt_data = lastRTT_Raw;
			SendRequest(req, isBot);
		}
		else
		{
			// At most one end turn is sent until StartTurnReceivedDelayed or a game start or end
			// clears TurnEnded.
			if (TurnEnded)
				return;

			// Local DateTime ticks, in 100 ns units; this is recorded for tutorial turns too.
			endTurnTime = DateTime.Now.Ticks;
			if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Tutorial)
			{
				TurnEnded = true;
				// The tutorial has no server, so the next turn starts at once with null data,
				// which makes StartTurnReceived use minWaitTime and default_timeout.
				StartTurnReceived(null, 0, false);
			}
			else
			{
				TurnEnded = true;

				soccer.turn_end turnEnd = new soccer.turn_end();
				turnEnd.type = turnType;
				turnEnd.lateralIndex = lateralIndexData;
				turnEnd.distance = distanceIndexData;
				soccer.req req = new soccer.req();
				req.type = soccer.req.type_enum.TURN_END;
				req.turn_end_data = turnEnd;
				req.rtt_data = lastRTT_Raw;
				SendRequest(req, isBot);
			}
		}
	}

	/// <summary>
	/// Ignored outside the Playing state, except in tutorial and practice. The wait is computed
	/// here and passed to the delayed coroutine, whose handle is kept so it can be stopped.
	/// </summary>
	public void StartTurnReceived(soccer.turn_start data, float rttOpp, bool isBot)
	{
		if (CurrentState != ClientState.Playing && GameManager.Instance.CurrentGameplay != GameManager.GameplayTypes.Tutorial && GameManager.Instance.CurrentGameplay != GameManager.GameplayTypes.Practice)
		{
			return;
		}

		float wait = 0f;
		if (data == null)
		{
			wait = minWaitTime;
			turnTime = default_timeout;
		}else{
			if(GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.TargetRace)
			{
				wait = minWaitTime;
				turnTime = 0f;//rest of the match should stops
			}
			else
			{
				wait = ComputeSyncWaitTime(1f);
				turnTime = data.turn_timeout / 1000f;
			}
		}

		waitTimeForTurn = wait;
		// With a bot, waitTimeForTurn is set to minWaitTime, but the coroutine still receives the
		// local wait, so the two can differ.
		if (GameManager.BotEnabled)
		{
			waitTimeForTurn = minWaitTime;
			turnTime = data.turn_timeout / 1000f;
		}

		StartTurnReceivedDelayedCoroutine = StartCoroutine(StartTurnReceivedDelayed(data, wait));
	}

	/// <summary>
	/// Stopping also clears the handle; nothing happens when no coroutine is stored.
	/// </summary>
	public void StopStartTurnReceivedDelayedCoroutine()
	{
		if (StartTurnReceivedDelayedCoroutine != null)
		{
			StopCoroutine(StartTurnReceivedDelayedCoroutine);
			StartTurnReceivedDelayedCoroutine = null;
		}
	}

	/// <summary>
	/// Increments the turn counter before the inactive-match check, so a server turn that arrives
	/// after the match stopped still advances currentTurn. Null data, used by the tutorial, skips
	/// that check.
	/// </summary>
	IEnumerator StartTurnReceivedDelayed(soccer.turn_start data, float waitTime)
	{
		currentTurn++;

		if (!multiplayerMatchActive && data != null)
		{
			yield break;
		}

		if (data != null && !data.swap_roles)
		{
			SkipFade = true;
		}

		//We wait for the opponent position much longer than we can wait for the fade duration.
		//Hence, the max wait time is whichever number is largest. [FADE_DURATION, WAIT TIME - FADE_DURATION]
		float fFadeDurationPart = waitTime;
		while (opponentConnectionState == OpponentConnectionState.Waiting)
		{
			yield return null;
		}
		// With a fade, the wait is split: for waitTime 1.5 and a FADE_DURATION of 0.5, it waits
		// 1.0, fades to black, then waits 0.5 more. Without a fade, it waits the full waitTime
		// once.
		if (!SkipFade)
		{
			fFadeDurationPart = FADE_DURATION;
			float fPart1 = waitTime - fFadeDurationPart;

			//Wait for the necessary time to receive opponent data
			yield return new WaitForSeconds(fPart1);

			UIFader.FadeToBlack(fFadeDurationPart);
		}

		//We wait for the duration that is necessary to wait based on the fade out duration only.
		yield return new WaitForSeconds(fFadeDurationPart);

		//Will manually wait for opponent bot reaction (if there's reaction enabled) until the opponent has interacted with the screen once. Only then we'll play the next animation.
		bool wasInConnecting = false;
		while (opponentConnectionState == OpponentConnectionState.Waiting)
		{
			wasInConnecting = true;
			yield return null;
		}
		// After a wait for the opponent, one extra frame passes and the state is checked again, so
		// a reconnection that drops back to Waiting in that frame is still waited out.
		if (wasInConnecting)
		{
			yield return null;
			while (opponentConnectionState == OpponentConnectionState.Waiting)
			{
				yield return null;
			}
		}

		if (!Manager<Soccer.GameplayManager>.Get().GetStateData().aiEnabled)
		{
			UIRoot.Instance.ShowWaitingMiniPanel(LocalizationManager.Instance.GetLocaleString("ingame_waiting_opponent"), 20);
		}

		bool bSwitchRoles = false;

		if (data != null)
		{
			bSwitchRoles = data.swap_roles;
		}

		// Alternates with the turn count: turns 2 and 4 give true, turns 1 and 3 give false.
		bool newPos = currentTurn % 2 == 0;

		// Server scores and shot lists are shown only in non-bot matches with turn data.
		if (!GameManager.BotEnabled && data != null)
		{
			uiMng.ActivePage.GetComponent<UIIngamePage>().PlayerHits = data.player_points;
			uiMng.ActivePage.GetComponent<UIIngamePage>().OpponentHits = data.opponent_points;
			uiMng.ActivePage.GetComponent<UIIngamePage>().UpdateTexts();
			UIRoot.Instance.IngamePage.UpdateGKUiFromServer(data.player_shots_list, data.opponent_shots_list);
		}

		if (bSwitchRoles)
		{
			GameManager.Instance.SwitchRoles(newPos);
		}
		else
		{
			GameManager.Instance.KeepRoles(newPos);
		}

		if (data != null && data.walls != null)
		{
			Soccer.Wall.WallData wallData = new Soccer.Wall.WallData();
			wallData.spawnTime = data.walls.spawn_time;
			wallData.position = (WallManager.WallPosition)data.walls.position;
			wallData.configuration = data.walls.configuration;
			wallData.speed = (float)data.walls.speed;
			wallData.displacement = (float)data.walls.displacement;
			//Ignore walls for AI
			if (!GameManager.BotEnabled)
			{
				SetupWalls(wallData);
			}
		}

		UIRoot.Instance.IngamePage.OnNextTurn();
		// NextTurn only resets the turn timer, so the timer restarts after the roles are set.
		NextTurn(GameManager.PlayerRole.Buddie);

		if (GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick)
		{
			OpponentPositionAlternative(data);
		}

		// TurnEnded is cleared only after the turn is set up, so end-turn calls made during the
		// wait and fade are dropped.
		TurnEnded = false;
		if (!Manager<Soccer.GameplayManager>.Get().GetStateData().aiEnabled)
		{
			UIRoot.Instance.RemoveWaitingMiniPanel(LocalizationManager.Instance.GetLocaleString("ingame_waiting_opponent"));
		}

		if (!SkipFade)
		{
			UIFader.FadeToTransparent(0.5f, 0f);
		}

		// Clearing SkipFade makes the next turn fade unless its data again keeps the roles.
		if(SkipFade)
			SkipFade = false;

		// The handle is cleared when the coroutine finishes, so
		// StopStartTurnReceivedDelayedCoroutine does nothing afterwards.
		StartTurnReceivedDelayedCoroutine = null;
	}

	void NextTurn(GameManager.PlayerRole role = GameManager.PlayerRole.Buddie)
	{
		ResetTurnTimer();
	}

	/// <summary>
	/// After the delay, and only if still playing, tells LevelManager to set up the next shot for
	/// the opponent, or for the player, which also notifies the in-game page.
	/// </summary>
	IEnumerator NextTurnDelayed(GameManager.PlayerRole role = GameManager.PlayerRole.Buddie, float waitTime = 1f)
	{
		yield return new WaitForSeconds(waitTime);
		if (CurrentState == ClientState.Playing)
		{
			if (role != GameManager.PlayerRole.Opponent)
			{
				LevelManager.Instance.BroadcastMessage("SetupNewShotPlayer");
				uiMng.ActivePage.GetComponent<UIIngamePage>().SendMessage("OnSetupNewShot");
			}
			else
			{
				LevelManager.Instance.BroadcastMessage("SetupNewShotOpponent");
			}
		}
	}

	/// <summary>
	/// Does nothing for gameplay without turns. The countdown runs only for the attacker. Outside
	/// bot battles the defender gets the grace period added: a turnTime of 15 with a grace of 2
	/// gives 17.
	/// </summary>
	public void StartTurnTimer()
	{
		if (!GameManager.Instance.IsGameplayWithTurn)
		{
			return;
		}

		turnTimerActive = GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Attacker;
		isTimeoutExpired = false;
		turnTimer = turnTime; //PENALTY BUG FIX
		if (!GameManager.Instance.IsBotBattle && GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Defender)
		{
			turnTimer += turnTimeoutGracePeriod;
		}
		fakeTurnTimer = -1;
	}

	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, this runs for a bot penalty-kick match or for any
	/// multiplayer match in play.
	/// </summary>
	void ResetTurnTimer()
	{
		if (!GameManager.Instance.IsGameplayWithTurn)
		{
			return;
		}

		if (GameManager.BotEnabled && GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Penaltykick || IsMultiplayerMatchPlaying())
		{
			turnTimerActive = GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Attacker;
			isTimeoutExpired = false;
			turnTimer = turnTime; //PENALTY BUG FIX
			fakeTurnTimer = -1;
			if (!GameManager.Instance.IsBotBattle && GameManager.Instance.PlayerAttackerDefenderRole == GameManager.AttackerDefenderRoleType.Defender)
			{
				turnTimer += turnTimeoutGracePeriod;
			}
			// A positive secondPassedDelayed is subtracted once and then set to -1: 17 minus 1.2
			// gives 15.8, and later resets subtract nothing.
			if (secondPassedDelayed > 0)
			{
				turnTimer -= secondPassedDelayed;
				secondPassedDelayed = -1;
			}
		}
	}
	#endregion
}
