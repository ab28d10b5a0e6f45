/*
 * Builds the requests the game sends to the server and handles the server's decoded answers for
 * login, guest upgrade, match queuing, the match itself, friends, user data, images, rewards,
 * purchases, timed bags, career and mini games. Each sender fills one soccer.req with a type and
 * at most one payload and passes it to SendRequest. Each handler updates the shared fields of the
 * partial class, such as CurrentState, the match flags, timers and cached payloads, and then
 * pushes the change to PlayerData, managers or UI pages. Many handlers finish by calling
 * GetUserInfo so the wallet shown matches the server. Match flow moves CurrentState from Logging
 * through Matching or Rematching and Playing back to Offgame or Offline, and GameResults hands off
 * to a coroutine that opens the reward page. Avatar and other images go through a one-at-a-time
 * download queue backed by a URL cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Soccer;
using Soccer.Targets;
using Soccer.Wall;
using UnityEngine;

/// <summary>
/// Requests the rest of the game makes, and the handlers of the server messages the network thread
/// hands to the main thread.
/// </summary>
public partial class ServerConnection
{
    /// <summary>
    /// The name is lower-cased into the avatar URL's size query, so Large becomes "size=large".
    /// </summary>
    public enum AvatarUrlSizeTier
    {
        Small,
        Default,
        Large
    }

    /// <summary>
    /// Keyed by the full URL. An entry is added only after a successful download, and a later
    /// download of the same URL overwrites it.
    /// </summary>
    private readonly Dictionary<string, Texture2D> imageCache = new Dictionary<string, Texture2D>();
    /// <summary>
    /// True while ProcessImageQueue is draining urlsQueue; RequestImage reads it so that only one
    /// download coroutine runs at a time.
    /// </summary>
    private bool imageRequestRunning;
    /// <summary>
    /// The last payloads of their kinds. Each handler replaces the previous one, and each stays
    /// null until its first message arrives.
    /// </summary>
    private soccer.leaderboard lastLeaderboard;
    private soccer.user_info_result lastOpponentInfo;
    private List<soccer.kv_map> serverProps;
    private soccer.friend_online lastFriendOnline;
    /// <summary>
    /// Set by OpenTimedBagNow and read and cleared by ReceivedOpenWaitingTimedBagResponse, which
    /// needs to know which bag to show on the open bag page.
    /// </summary>
    private TimedBag timedBagOpenedNow;

    /// <summary>
    /// Returns the list the server-props handler stored, as the same reference, so callers see null
    /// until props have arrived.
    /// </summary>
    public List<soccer.kv_map> ServerProps
    {
        get { return serverProps; }
    }

    public soccer.leaderboard LastLeaderboard
    {
        get { return lastLeaderboard; }
    }

    public soccer.user_info_result LastOpponentInfo
    {
        get { return lastOpponentInfo; }
    }

    #region login

    /// <summary>
    /// Sends the stored session token (or none, for a new guest) so that the server answers with the
    /// session state.
    /// </summary>
    public void LoginToServer()
    {
        // With no live connection this call starts the server connection instead, and no login
        // request is sent.
        if (!ClientIsConnectedSafe())
        {
            StartServer();
            return;
        }
        // The realm is kept as the enum's name. The first run has no saved value and defaults to
        // GUEST.
        string realm = PlayerPrefs.GetString(realmID, soccer.create_session.realm_enum.GUEST.ToString());
        soccer.create_session.realm_enum realmEnum;
        try
        {
            // Enum.Parse throws ArgumentException for a name that is not a member, so a saved
            // value such as "XYZ" falls back to GUEST instead of breaking login.
            realmEnum = (soccer.create_session.realm_enum)Enum.Parse(typeof(soccer.create_session.realm_enum), realm);
        }
        catch (ArgumentException)
        {
            realmEnum = soccer.create_session.realm_enum.GUEST;
        }
        // force is false, so a login already in the Logging state is not sent a second time.
        LoginWithCredentials(realmEnum, false);
    }

    public void LoginWithCredentials(soccer.create_session.realm_enum realm, bool force)
    {
        // Unlike LoginToServer, this returns quietly when not connected and does not start the
        // connection.
        if (!ClientIsConnectedSafe())
        {
            return;
        }
        // Guards against a duplicate session request while one is pending. Passing force sends a
        // new one anyway.
        if (CurrentState == ClientState.Logging && !force)
        {
            return;
        }
        CurrentState = ClientState.Logging;
        isLoggingIn = true;

        soccer.create_session data = new soccer.create_session();
        data.realm = realm;
        // The GUEST realm reads the guest token key and every other realm reads the social token
        // key. A key never saved gives string.Empty.
        data.authentication_token = PlayerPrefs.GetString(realm == soccer.create_session.realm_enum.GUEST ? tokenGuestID : tokenFBID, string.Empty);
        // A live social login overrides the stored token with the current access token.
        if (realm == soccer.create_session.realm_enum.FACEBOOK && SoccerFacebook.Instance.IsLoggedIn)
        {
            // The social token names the account; the flag that asked for this login is spent.
            data.authentication_token = SoccerFacebook.Instance.AccessToken;
            LoginManager.Instance.isLoggingingFacebook = false;
        }
        data.alternate_token = PlayerPrefs.GetString(alternateTokenID, string.Empty);
        data.client_version = CLIENT_VERSION;
        data.openuid = PluginsUtils.GetUserId();
        // The device name joins a fixed prefix, the model and the OS string with "+", and the
        // platform is always the Android constant.
        data.device_name = "Android+" + SystemInfo.deviceModel + "+" + SystemInfo.operatingSystem;
        data.device_platform = PLATFORM_ANDROID;
        // The realm is saved before any answer arrives, so a later LoginToServer reuses it even if
        // this login does not complete.
        PlayerPrefs.SetString(realmID, realm.ToString());

        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.session_token_request;
        req.create_session_data = data;
        SendRequest(req, false, true);

        // The session state check runs only when the timeout is enabled.
        if (!disableServerConnectionTimeout)
        {
            StartSessionStateCheck();
        }
    }

    public void SendUpgradeGuestRequest(string facebookToken)
    {
        // An empty or null token sends nothing and clears the retry flag, so no retry is left
        // pending.
        if (string.IsNullOrEmpty(facebookToken))
        {
            retryUpgrade = false;
            return;
        }
        // The token and flags stay set until UpgradeGuestResponse clears them.
        retryFbToken = facebookToken;
        retryUpgrade = true;
        isUpgradingToFB = true;
        soccer.upgrade_guest data = new soccer.upgrade_guest();
        data.facebook_token = facebookToken;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.UPGRADE_GUEST_REQUEST;
        req.upgrade_guest_data = data;
        SendRequest(req, false, true);
    }

    private void UpgradeGuestResponse(soccer.upgrade_guest_result data)
    {
        // All upgrade flags and the kept token are cleared whether or not the answer carries a
        // token, so even a null answer ends the upgrade.
        retryUpgrade = false;
        isUpgradingToFB = false;
        isUpdatingGuest = false;
        retryFbToken = string.Empty;
        // Only a non-empty token switches the saved realm. PlayerPrefs.Save writes it to disk now,
        // so the next LoginToServer logs in with the upgraded account.
        if (data != null && !string.IsNullOrEmpty(data.token))
        {
            PlayerPrefs.SetString(tokenFBID, data.token);
            PlayerPrefs.SetString(realmID, soccer.create_session.realm_enum.FB.ToString());
            PlayerPrefs.Save();
        }
    }

    #endregion

    #region match making

    /// <summary>
    /// Queues for a match in the given tier; a challenge from PlayWithFriends queues for that friend.
    /// </summary>
    public void RequestMatch(int tierId)
    {
        // Clears the previous match's end state before queuing, so a result or disconnect left
        // over from the last game cannot end the new one.
        matchEnded = false;
        OpponentDisconnect = false;
        CurrentEndGameStatus = EndGameResult.None;
        // An active friend challenge takes precedence, and tierId is then not used.
        if (PlayWithFriendsManager.Instance != null && PlayWithFriendsManager.Instance.ChallengeActive)
        {
            EnterGameQueueFriendrequest();
        }
        else
        {
            EnterGameQueue(tierId);
        }
    }

    /// <summary>
    /// Timeout for matchmaking. After waitTime seconds it clears the stored handle and sets the
    /// timer to -1. It leaves the queue only if the state is still Matching. For example, with
    /// waitTime 30 and a match found at 10 s, the state is no longer Matching, so only the handle
    /// and timer are reset.
    /// </summary>
    private IEnumerator AbortConnection(float waitTime, bool showError)
    {
        yield return new WaitForSeconds(waitTime);
        watingForMatching_coroutine = null;
        waitingForMatchingTimer = -1f;
        if (CurrentState == ClientState.Matching)
        {
            SendLeaveGameQueue();
            CurrentState = ClientState.Offgame;
            if (showError && UIRoot.Instance != null)
            {
                UIRoot.Instance.ShowNetworkError(UINetworkError.NetworkErrorTypes.NO_NETWORK);
            }
            // Pages are recognised by name, and DontRequireReceiver keeps a page without
            // AbortMatching from logging an error.
            if (uiMng != null && uiMng.ActivePageName == "MatchMakingPage")
            {
                uiMng.ActivePage.SendMessage("AbortMatching", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private IEnumerator OnExitGameQueue(string reason)
    {
        Debug.Log("ServerConnection: left the game queue: " + reason);
        // The state changes at once, and the matchmaking page is told only after one frame has
        // passed.
        CurrentState = ClientState.Offgame;
        yield return null;
        if (uiMng != null && uiMng.ActivePageName == "MatchMakingPage")
        {
            uiMng.ActivePage.SendMessage("AbortMatching", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void SendLeaveGameQueue()
    {
        // With no connection nothing is sent, and the local state is left to the caller.
        if (!IsConnected())
        {
            return;
        }
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.LEAVE_GAME_QUEUE_REQUEST;
        SendRequest(req, false, true);
    }

    public void LeaveGameQueue(string pageToGo, bool changePage = true)
    {
        // Stops the matchmaking timeout first, so it cannot fire later and send a second leave
        // request or show an error.
        if (watingForMatching_coroutine != null)
        {
            StopCoroutine(watingForMatching_coroutine);
            watingForMatching_coroutine = null;
        }
        // The server is told to leave only if a queue request is outstanding, which means the
        // Matching or Rematching state.
        if (CurrentState == ClientState.Matching || CurrentState == ClientState.Rematching)
        {
            SendLeaveGameQueue();
        }
        if (GameManager.BotEnabled && FakeServer.Instance != null)
        {
            FakeServer.Instance.Reset();
        }
        multiplayerMatchWillStart = false;
        multiplayerMatchActive = false;
        // Ends Offline rather than Offgame when the connection has dropped, so later requests are
        // not made as if connected.
        CurrentState = IsConnected() ? ClientState.Offgame : ClientState.Offline;
        if (changePage && uiMng != null)
        {
            uiMng.GoToPage(pageToGo);
            // The page change comes first, then GameManager is told which page was entered.
            GameManager.Instance.OnChangingToPage(pageToGo, false);
        }
    }

    public void SendRematchRequest()
    {
        // Entering Rematching makes LeaveGameQueue send a leave request if the player backs out
        // before an answer.
        rematchNegotiationRequested = true;
        CurrentState = ClientState.Rematching;
        soccer.match_request data = new soccer.match_request();
        data.opponent_id = TurnManager.Instance.OpponentId;
        data.tier_id = GameManager.Instance.CurrentTierId;
        // Uses the same match_request type as friend matches and is marked as a rematch against
        // the current opponent in the current tier.
        data.is_rematch = true;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.match_request;
        req.match_request_data = data;
        SendRequest(req, false, false);
    }

    public void DeclineRematchRequest()
    {
        // Both negotiation flags are cleared, whichever side started the rematch.
        rematchNegotiationReceived = false;
        rematchNegotiationRequested = false;
        soccer.match_request_declined data = new soccer.match_request_declined();
        data.opponent_id = TurnManager.Instance.OpponentId;
        data.is_rematch = true;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.match_request_declined;
        req.match_request_declined_data = data;
        SendRequest(req, false, false);
        // The state is reset only if this client was in Rematching, so a decline during another
        // state leaves it unchanged.
        if (CurrentState == ClientState.Rematching)
        {
            CurrentState = ClientState.Offgame;
        }
    }

    public void OnCountdownFinish()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.match_routine_ready;
        // The last raw round-trip sample rides along with the ready message.
        req.rtt_data = lastRTT_Raw;
        SendRequest(req, false, false);
    }

    #endregion

    #region match

    private bool IsMultiplayerMatchPlaying()
    {
        // True only when a multiplayer match is active, the state is Playing, and the match has
        // not ended.
        return multiplayerMatchActive && CurrentState == ClientState.Playing && !matchEnded;
    }

    private void SendEndGame()
    {
        // Only the Playing state sends END_GAME. The state then becomes Offgame, so a second call
        // returns here without sending.
        if (CurrentState != ClientState.Playing)
        {
            return;
        }
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.END_GAME;
        // The second argument follows BotEnabled, as SendShotOutcome passes isBot.
        SendRequest(req, GameManager.BotEnabled, false);
        matchEnded = true;
        multiplayerMatchActive = false;
        multiplayerMatchWillStart = false;
        CurrentState = ClientState.Offgame;
    }

    public void SendShotOutcome(bool scored, bool post, bool crossbar, bool saved, bool isBot)
    {
        // Forwards with a default TargetHit.
        SendShotOutcome(scored, post, crossbar, saved, default(TargetHit), isBot);
    }

    public void SendShotOutcome(bool scored, bool post, bool crossbar, bool saved, TargetHit targetHit, bool isBot)
    {
        // The player sends one outcome until shotOutcomeAlreadySent is cleared. Bot outcomes
        // bypass the check and never set the flag.
        if (shotOutcomeAlreadySent && !isBot)
        {
            return;
        }
        if (!isBot)
        {
            // The flag is set before the match check, so a call made outside a match still uses up
            // the player's one outcome.
            shotOutcomeAlreadySent = true;
        }
        // Outside a live multiplayer match an outcome is sent only when bots are enabled.
        if (!IsMultiplayerMatchPlaying() && !GameManager.BotEnabled)
        {
            return;
        }
        soccer.shot_outcome outcome = new soccer.shot_outcome();
        outcome.type = soccer.shot_outcome.type_enum.TURN_END;
        // The scored flag becomes the string "1" or "0"; no real player id is sent.
        outcome.scoring_player_id = scored ? "1" : "0";
        outcome.post = post;
        outcome.crossbar = crossbar;
        outcome.saved = saved;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.shot_outcome;
        req.shot_outcome_data = outcome;
        req.rtt_data = lastRTT_Raw;
        SendRequest(req, isBot);
    }

    private void GameResults()
    {
        // Ends the match locally before the results are shown: flags are cleared, the state is set
        // by connection, and the turn timer and delayed start-turn coroutine are stopped.
        waitingForResults = false;
        matchEnded = true;
        multiplayerMatchActive = false;
        multiplayerMatchWillStart = false;
        CurrentState = IsConnected() ? ClientState.Offgame : ClientState.Offline;
        EndTurnTimer();
        StopStartTurnReceivedDelayedCoroutine();
        // Any earlier results coroutine is stopped, so only one ever navigates to the reward page.
        if (gameResultsDelayedCoroutine != null)
        {
            StopCoroutine(gameResultsDelayedCoroutine);
        }
        gameResultsDelayedCoroutine = StartCoroutine(GameResultsDelayed());
    }

    private IEnumerator GameResultsDelayed()
    {
        // As a mini game's end waits for its ball, the results wait for the kicks in flight to rest, so their notices
        // show on the in-game page.
        GameplayManager gameplay = Manager<GameplayManager>.Get();
        // Waits one frame per loop while either ball is still moving. With no GameplayManager the
        // wait is skipped.
        while (gameplay != null && (InFlight(gameplay.GetStateData().ballPhysics) || InFlight(gameplay.GetStateData().otherBallPhysics)))
        {
            yield return null;
        }
        if (GameManager.Instance != null)
        {
            // The reward step finishes before the page change, so its effects are in place when
            // the reward page opens.
            yield return GameManager.Instance.Reward();
        }
        // The handle is cleared before navigating, so a later GameResults does not stop a
        // coroutine that has already finished.
        gameResultsDelayedCoroutine = null;
        if (uiMng != null)
        {
            uiMng.GoToPage("RewardPage");
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnChangingToPage("RewardPage", true);
        }
    }

    private static bool InFlight(Soccer.Ball.BallPhysics ball)
    {
        // A ball counts as in flight only when it exists, has physics enabled and is active in the
        // hierarchy, so a hidden ball never holds the results back.
        return ball != null && ball.physicsEnabled && ball.gameObject.activeInHierarchy;
    }

    private void AbortSession()
    {
        // Ends any queue or match state and returns to the main page.
        LeaveGameQueue("MainPage", true);
    }

    private void RemoveMinimizePanel()
    {
        // -1 marks that no opponent minimize is being timed.
        timeMinimized = -1f;
        resumeArrived = true;
        if (UIRoot.Instance != null)
        {
            UIRoot.Instance.RemoveWaitingMiniPanel();
        }
    }

    private void MinimizeGameReceived(soccer.minimize_game data)
    {
        // A null message is ignored.
        if (data == null)
        {
            return;
        }
        if (data.minimized)
        {
            opponentConnectionState = OpponentConnectionState.Waiting;
            // The native realtime clock is recorded so the minimize time can be measured against
            // it.
            timeMinimized = PluginsUtils.GetNativeRealtimeSinceStartup();
            if (UIRoot.Instance != null && LocalizationManager.Instance != null)
            {
                UIRoot.Instance.ShowWaitingMiniPanel(LocalizationManager.Instance.GetLocaleString("ingame_waiting_opponent"), 20);
            }
        }
        else
        {
            // A resume message marks the opponent connected again and removes the waiting panel.
            opponentConnectionState = OpponentConnectionState.Connected;
            RemoveMinimizePanel();
        }
    }

    private void UpdateTurnTimer()
    {
        // A stopped timer, either inactive or negative, does nothing.
        if (!turnTimerActive || turnTimer < 0f)
        {
            return;
        }
        // Counts down by the frame time on each call. For example, 0.01 left with a frame of 0.016
        // gives -0.006, which fires the timeout.
        turnTimer -= Time.deltaTime;
        // isTimeoutExpired makes the timeout fire once. An end turn is sent only if the turn has
        // not already ended.
        if (turnTimer <= 0f && !isTimeoutExpired)
        {
            isTimeoutExpired = true;
            turnTimerActive = false;
            if (!TurnEnded)
            {
                SendEndTurn(GameManager.EndTurnReason.Timeout);
            }
        }
    }

    private void EndTurnTimer()
    {
        turnTimerActive = false;
        // -1 is the stopped value that makes UpdateTurnTimer return at once.
        turnTimer = -1f;
        fakeTurnTimer = -1f;
    }

    public bool IsTurnTimerActive()
    {
        return turnTimerActive;
    }

    private void TurnTimeoutReceived(soccer.turn_timeout data)
    {
        // Only a payload naming the player's own id counts as the player's timeout; a null payload
        // goes to the opponent branch.
        if (data != null && data.player_id == PlayerData.Instance.userData.id)
        {
            shotsTimeoutArrivedPlayer = true;
        }
        else
        {
            shotsTimeoutArrivedOpponent = true;
        }
        // The local turn ends for a timeout on either side, unless it has already ended.
        if (!TurnEnded)
        {
            SendEndTurn(GameManager.EndTurnReason.Timeout);
        }
    }

    private void ExtraTimeReceived(soccer.extra_time data)
    {
        // One-shot skip: the next extra-time message is consumed and ignored.
        if (ignoreNextExtraTimeMessage)
        {
            ignoreNextExtraTimeMessage = false;
            return;
        }
        // A payload opens the extra-time window, and a null one closes it, with isInExtraTime
        // following it.
        extraTimeWindow = data != null;
        isInExtraTime = extraTimeWindow;
    }

    private void TriggerInnerExtraTime(double startTime)
    {
        // Leaves the window and enters extra time itself, then enables the player's inputs again
        // if gameplay exists.
        extraTimeWindow = false;
        isInExtraTime = true;
        if (Manager<GameplayManager>.Get() != null)
        {
            Manager<GameplayManager>.Get().GetStateData().playerInputs.EnableInputs();
        }
    }

    private void TimeOutReceived(soccer.time_out data)
    {
        // Marks the match as waiting for results and stops the turn timer. GameResults clears
        // waitingForResults.
        isTimeOut = true;
        waitingForResults = true;
        EndTurnTimer();
    }

    public void SetupWalls()
    {
        // Shows the walls stored by the last SetupWalls(WallData) again, if any were stored.
        if (wallData != null)
        {
            SetupWalls(wallData);
        }
    }

    private void SetupWalls(WallData data)
    {
        // The data is stored before the manager check, so walls that arrive without a WallManager
        // can be shown later through SetupWalls().
        wallData = data;
        if (Manager<WallManager>.Get() == null || data == null)
        {
            return;
        }
        // Movement comes from speed: a speed of 0 gives a static wall, and 1.5 gives a moving one.
        data.isMoving = data.speed > 0f;
        if (firstTimeWalls)
        {
            firstTimeWalls = false;
        }
        Manager<WallManager>.Get().ShowWall(data);
    }

    private void RefereeRequestReceived(soccer.referee_request data)
    {
        // The shot owner is set to the named player, or null when the message has no payload.
        refereeShotOwner = data != null ? data.player_id : null;
    }

    private void RefereeRequestGoalkeeperReceived(soccer.referee_request_goalkeeper data)
    {
        refereeShotOwner = data != null ? data.player_id : null;
    }

    #endregion

    #region friends and gifts

    /// <summary>Asks for the friends who play, naming the player's social friends in add_friend_data.</summary>
    public void SendFriendsRequest(List<string> facebookFriendIds)
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.GET_FRIENDS_REQUEST;
        // Ids are comma-joined, so ["a","b"] becomes "a,b". A null list throws
        // NullReferenceException.
        req.add_friend_data = string.Join(",", facebookFriendIds.ToArray());
        SendRequest(req, false, true);
    }

    public void SendMatchWithFriendRequest(soccer.match_request data)
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.match_request;
        // The caller's payload is sent as it is, with true as the third argument, unlike the
        // rematch request.
        req.match_request_data = data;
        SendRequest(req, false, true);
    }

    public void SendMatchWithFriendDeclined(string opponentId)
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.match_request_declined;
        // Unlike DeclineRematchRequest, is_rematch is left at its default.
        req.match_request_declined_data = new soccer.match_request_declined();
        req.match_request_declined_data.opponent_id = opponentId;
        SendRequest(req, false, true);
    }

    public void SendGiftAction(soccer.gift_action data)
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.gift_action_request;
        // The caller builds the gift payload, which is sent as it is.
        req.gift_action_request_data = data;
        SendRequest(req, false, true);
    }

    #endregion

    #region user data

    private void UserInfoReceived(soccer.user_info_result data, string requestedId)
    {
        // A null answer is ignored.
        if (data == null)
        {
            return;
        }
        // The answer is the player's own only when the requested id matches; everything else,
        // including answers that arrive while PlayerData is missing, is stored as opponent info.
        if (PlayerData.Instance != null && requestedId == PlayerData.Instance.userData.id)
        {
            // Both arrival flags are set even when user_data is null.
            playerDataHasBeenReceived = true;
            initPlayerDataArrived = true;
            if (data.user_data != null)
            {
                // The player's own records, as the profile shows them.
                soccer.user_data user = data.user_data;
                PlayerData.Instance.userData.gamesPlayed = user.games_played;
                PlayerData.Instance.userData.gamesWon = user.games_won;
                PlayerData.Instance.userData.goals_scored = user.goals_scored;
                PlayerData.Instance.userData.tournaments_played = user.tournaments_played;
                PlayerData.Instance.userData.tournaments_won = user.tournaments_won;
                PlayerData.Instance.userData.total_winnings = user.total_winnings;
                PlayerData.Instance.userData.win_streak = user.win_streak;
                PlayerData.Instance.userData.best_win_streak = user.best_win_streak;
                PlayerData.Instance.userData.loss_streak = user.loss_streak;
                PlayerData.Instance.userData.league = user.league;
                PlayerData.Instance.userData.best_shots = user.best_shots;
                PlayerData.Instance.userData.best_ad = user.best_ad;
                PlayerData.Instance.userData.best_rank_global = user.best_rank_global;
                PlayerData.Instance.userData.best_rank_country = user.best_rank_country;
            }
            if (UIManager.Instance != null)
            {
                // Every UI object under UIManager gets OnPlayerDataReceived, and those without it
                // are skipped.
                UIManager.Instance.BroadcastMessage("OnPlayerDataReceived", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            lastOpponentInfo = data;
        }
        // An open profile waits for its player's data, whoever it is.
        if (data.user_data != null && UIRoot.Instance != null && UIRoot.Instance.userDataPanel.activeSelf)
        {
            // The equipped ball is passed separately along with the data.
            UIRoot.Instance.userDataPanel.GetComponent<UIUserDataPanel>().OnDataReceived(data.user_data, data.user_data.equipped_ball);
        }
    }

    private void UserInfoUpdated(List<soccer.user_info_update> updates)
    {
        // A null list, or no PlayerData, changes nothing. Null entries inside the list are
        // skipped.
        if (updates == null || PlayerData.Instance == null)
        {
            return;
        }
        for (int i = 0; i < updates.Count; i++)
        {
            soccer.user_info_update update = updates[i];
            if (update != null)
            {
                // Items are added by their delta; everything else takes the server's final amount.
                PlayerData.Instance.UpdateProduct(update.id, update.type, update.type == soccer.user_info_update.type_enum.ADD_ITEM ? update.delta_amount : update.final_amount);
            }
        }
    }

    public void UpdateUserInfo(soccer.user_info_update.type_enum type, int amount)
    {
        soccer.user_info_update update = new soccer.user_info_update();
        update.type = type;
        // Only the change is sent, as delta_amount, and the server computes the new total.
        update.delta_amount = amount;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.UPDATE_USER_INFO_REQUEST;
        // The update goes in the request's update list as its only entry.
        req.user_info_update_data.Add(update);
        SendRequest(req, false, true);
    }

    private void LeaderboardReceived(soccer.leaderboard data)
    {
        // Replaces the previous board, and a null payload is stored as it is.
        lastLeaderboard = data;
    }

    private void FriendOnlineInfoReceived(soccer.friend_online data)
    {
        lastFriendOnline = data;
    }

    private void FriendsActivityReceived(soccer.friends_activity data)
    {
        FriendsActivityData = data;
    }

    private void ConfigurationChangedReceived(soccer.configuration_changed data)
    {
        // The flag is always set; the config file is checked at once only when config downloads
        // are enabled.
        configurationNeedUpdate = true;
        if (ConfigurationManager.Instance != null && DownloadConfigFilesActive)
        {
            ConfigurationManager.Instance.CheckConfigurationFile();
        }
    }

    private void UpdateStateReceived(soccer.update_state data)
    {
        // Only the flag is set here.
        updateData = true;
    }

    private void UpdateClientStateReceived(soccer.update_client_state data)
    {
        updateData = true;
        // Also asks for fresh user info.
        GetUserInfo();
    }

    private void OnServerPropsReceived(List<soccer.kv_map> props)
    {
        // The list is stored by reference and replaces the old one.
        serverProps = props;
    }

    public string GetDefaultAvatarUrl()
    {
        return currentServerData != null ? "https://" + currentServerData.url + profileAvatarUrl + "default/avatar" : profileAvatarUrl + "default/avatar";
    }

    public string GetAvatarUrl(string userId, AvatarUrlSizeTier size)
    {
        if (string.IsNullOrEmpty(userId))
        {
            // An empty or null id falls back to the default avatar.
            return GetDefaultAvatarUrl();
        }
        string host = currentServerData != null ? currentServerData.url : string.Empty;
        return "https://" + host + profileAvatarUrl + userId + "/avatar?size=" + size.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// Downloads an image; requests run one at a time, in the order asked.
    /// </summary>
    public void RequestImage(string url, Action<Texture2D, string> callback, Action<string> failedCallback)
    {
        // The queue is created on first use.
        if (urlsQueue == null)
        {
            urlsQueue = new List<UrlRequest>();
        }
        Texture2D cached;
        // A cached URL answers synchronously on the caller's own call and is never queued. An
        // empty URL always goes to the queue.
        if (!string.IsNullOrEmpty(url) && imageCache.TryGetValue(url, out cached))
        {
            if (callback != null)
            {
                callback(cached, url);
            }
            return;
        }
        urlsQueue.Add(new UrlRequest(url, callback, failedCallback));
        // A running coroutine picks up this entry, because its loop re-checks Count. Unity runs a
        // started coroutine up to its first yield, so imageRequestRunning is already true when the
        // next request arrives.
        if (!imageRequestRunning)
        {
            StartCoroutine(ProcessImageQueue());
        }
    }

    private IEnumerator ProcessImageQueue()
    {
        imageRequestRunning = true;
        // First in, first out: each request is taken from the front and fully downloaded before
        // the next starts.
        while (urlsQueue.Count > 0)
        {
            UrlRequest request = urlsQueue[0];
            urlsQueue.RemoveAt(0);
            // The current* fields show which request is in flight.
            currentUrl = request.url;
            currentCallback = request.callback;
            currentFailedCallback = request.failedCallback;
            WWW www = new WWW(request.url);
            yield return www;
            // Success needs no error and a texture. Only then is the image cached and the success
            // callback run.
            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                imageCache[request.url] = www.texture;
                if (currentCallback != null)
                {
                    currentCallback(www.texture, request.url);
                }
            }
            else if (currentFailedCallback != null)
            {
                currentFailedCallback(request.url);
            }
        }
        // Cleared once the queue is empty, so a new request starts a fresh coroutine.
        currentUrl = null;
        currentCallback = null;
        currentFailedCallback = null;
        imageRequestRunning = false;
    }

    #endregion

    #region rewards and purchases

    private void ReceiveFreeCoinsResponse(soccer.collect_free_coins_result data)
    {
        // A null answer is ignored.
        if (data == null)
        {
            return;
        }
        freeCoinsBonusData = data.free_coins_bonus;
        // The bonus data is stored with its receive time, so the countdown can be measured from
        // when it arrived.
        freeCoinsBonusDataReceiveTime = PluginsUtils.GetNativeRealtimeSinceStartup();
        // Coins are added locally only when some were granted, and the analytics event and wallet
        // refresh run with them.
        if (data.amount > 0)
        {
            PlayerData.Instance.AddSoftCurrency(data.amount);
            SoccerAnalyticsEvents.Instance.OnUIFreeCoinsCollectClick(data.amount);
            UpdateCurrencyBar();
        }
        // The null-conditional prints an empty value when no bonus data came.
        Debug.Log("ServerConnection: free coins collected " + data.amount + ", next in " + data.free_coins_bonus?.secs_until_next + "s");
    }

    /// <summary>Shows the wallet changed by an answer, as the main page does after a user info answer.</summary>
    private void UpdateCurrencyBar()
    {
        // Refreshes the bar only when one is currently present.
        if (Manager<CurrencyBarManager>.Get().HasCurrencyBar)
        {
            Manager<CurrencyBarManager>.Get().CurrencyBar.UpdateInterface();
        }
    }

    public void CollectFreeCoins()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.COLLECT_FREE_COINS_REQUEST;
        SendRequest(req, false, true);
    }

    /// <summary>Asks the server for a video (its token) or for the prize of the one watched.</summary>
    public void RequestVideoAds(soccer.req.type_enum type)
    {
        soccer.req req = new soccer.req();
        req.type = type;
        // The caller picks the request type, and no payload is attached.
        SendRequest(req, false, true);
    }

    public void SpinRequest()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.SPIN_REQUEST;
        SendRequest(req, false, true);
    }

    private void SpinResponse(soccer.spin_result data)
    {
        if (data == null)
        {
            return;
        }
        // The wait time is stored with its receive time. A wait of 0 or less makes the free spin
        // available, so 0 gives true and 3600 gives false.
        freeSpinDataReceiveTime = PluginsUtils.GetNativeRealtimeSinceStartup();
        freeSpinSecsUntilNext = (float)data.secs_until_next_free_spin;
        GameManager.FreeSpinAvailable = data.secs_until_next_free_spin <= 0;
        // The wheel panel is told only while it is open.
        if (UIRoot.Instance != null && UIRoot.Instance.wheelPanel.activeSelf)
        {
            UIRoot.Instance.wheelPanel.GetComponent<UIWheelPanel>().OnSpinResult(data);
        }
    }

    private void DailyBonusTriggerEvent()
    {
        // Makes a free spin available now, with zero wait from the current time.
        GameManager.FreeSpinAvailable = true;
        GameManager.CanShowFreeSpinAvailable = true;
        freeSpinSecsUntilNext = 0f;
        freeSpinDataReceiveTime = PluginsUtils.GetNativeRealtimeSinceStartup();
    }

    public void PurchaseProductTest(string category, int amount, bool consume)
    {
        // The category doubles as the product id.
        PurchaseProductTest(category, category, amount, consume);
    }

    public void PurchaseProductTest(string category, string productId, int amount, bool consume)
    {
        soccer.purchase_product data = new soccer.purchase_product();
        data.product_id = productId;
        data.category = category;
        data.quantity = amount;
        // Always marked as a test purchase.
        data.is_test = true;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.PURCHASE_PRODUCT_REQUEST;
        req.purchase_product_data = data;
        SendRequest(req, false, true);
    }

    public void PurchaseOtherProduct(string productId, string extraData)
    {
        soccer.purchase_other data = new soccer.purchase_other();
        data.product_id = productId;
        // extraData is passed through unchanged.
        data.extra_data = extraData;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.OPAQUE_CONTENT_PURCHASE_REQUEST;
        req.purchase_other_data = data;
        SendRequest(req, false, true);
    }

    private void ReceiveValidateTransactionResult(soccer.validate_transaction_result data)
    {
        if (data != null)
        {
            // Any non-null validation result refreshes user info, so purchased items appear.
            GetUserInfo();
        }
    }

    public void StartTimedBag(int slot)
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.START_TIMED_BAG_FOR_SLOT_REQUEST;
        // Asks to start the bag in the given slot.
        req.start_timed_bag_for_slot_request_data = new soccer.start_timed_bag_for_slot_request { slot_id = slot };
        SendRequest(req, false, true);
    }

    public void OpenReadyTimedBag(int slot)
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.OPEN_TIMED_BAG_FOR_SLOT_REQUEST;
        req.open_timed_bag_for_slot_request_data = new soccer.open_timed_bag_for_slot_request { slot_id = slot };
        SendRequest(req, false, true);
    }

    /// <summary>Asks to open a bag before its time for bucks; the bag opens on the open bag page if the server
    /// takes the price.</summary>
    public void OpenTimedBagNow(TimedBag bag)
    {
        // The bag is kept until the answer arrives. A null bag throws at bag.slotId after this
        // line has already stored null.
        timedBagOpenedNow = bag;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.OPEN_TIMED_BAG_FOR_PRODUCT_REQUEST;
        req.open_timed_bag_for_product_request_data = new soccer.open_timed_bag_for_product_request { slot_id = bag.slotId };
        SendRequest(req, false, true);
    }

    private void UpdateTimedBags(List<soccer.user_timed_bag> slots)
    {
        // The manager is rebuilt from the server's full slot list, and the bar is refreshed if the
        // main page has one.
        Manager<TimedBagManager>.Get().Initialize(slots);
        if (UIRoot.Instance.MainPage.timedBagsBar != null)
        {
            UIRoot.Instance.MainPage.timedBagsBar.OnShow();
        }
    }

    private void ReceivedStartTimedBagResponse(soccer.start_timed_bag_for_slot_response data)
    {
        if (data != null)
        {
            // Each bag response replaces the slot list and then refreshes user info for the
            // changed wallet.
            UpdateTimedBags(data.user_timed_bags);
            GetUserInfo();
        }
    }

    private void ReceivedOpenReadyTimedBagResponse(soccer.open_timed_bag_for_slot_response data)
    {
        if (data != null)
        {
            UpdateTimedBags(data.user_timed_bags);
            if (data.bag_response_data != null)
            {
                // Contents are shown only when the answer includes them.
                ReceiveBagResponse(data.bag_response_data);
            }
            GetUserInfo();
        }
    }

    private void ReceivedOpenWaitingTimedBagResponse(soccer.open_timed_bag_for_product_response data)
    {
        if (data != null)
        {
            UpdateTimedBags(data.user_timed_bags);
            // The page opens only when the answer has contents and a bag was kept.
            if (data.bag_response_data != null && timedBagOpenedNow != null)
            {
                UIRoot.Instance.MainPage.GoToOpenBagPage(timedBagOpenedNow);
                ReceiveBagResponse(data.bag_response_data);
            }
            // Cleared either way, so a later answer cannot reopen an old bag.
            timedBagOpenedNow = null;
            GetUserInfo();
        }
    }

    private void ReceivedShopCardsUpdate(soccer.shop_cards data)
    {
        if (Manager<DealsManager>.Get() != null)
        {
            // Deals are set up only if the manager exists.
            Manager<DealsManager>.Get().SetupDeals(data);
        }
    }

    private void NewAchievementResponseReceived(soccer.new_achievement_response data)
    {
        Debug.Log("ServerConnection: achievement unlocked");
    }

    private void RewardAchievementResponseReceived(soccer.achievement_reward_response data)
    {
        if (data != null)
        {
            GetUserInfo();
        }
    }

    private void OnVideoAdsResetProgressiveResponse(soccer.video_ads_reset_progressive_response data)
    {
        if (SoccerVideoAds.Instance != null && data != null)
        {
            // Progress goes back to 0, and the current value comes from the server.
            SoccerVideoAds.Instance.ProgressiveVideoAdsProgress = 0;
            SoccerVideoAds.Instance.ProgressiveVideoAdsCurrent = data.progressive;
        }
    }

    private void OnVideoAdsResponse(soccer.video_ads_response data)
    {
        int prize = 0;
        if (data != null)
        {
            UserInfoUpdated(data.product_updates);
            // The prize is the sum of every update's delta, so deltas of 50 and 2 report 52. A
            // null answer still reports 0 to the ads component.
            data.product_updates.ForEach(update => prize += update.delta_amount);
            UpdateCurrencyBar();
        }
        if (SoccerVideoAds.Instance != null)
        {
            SoccerVideoAds.Instance.OnVideoAdsAnswer(prize);
        }
    }

    private void OnVideoAdsTokenResponse(soccer.video_ads_token_response data)
    {
        Debug.Log("ServerConnection: video ads token received");
        if (SoccerVideoAds.Instance != null)
        {
            // Only notifies the ads component; the payload is not read.
            SoccerVideoAds.Instance.OnVideoAdsTokenReceived();
        }
    }

    #endregion

    #region career and minigames

    private void CareerStatusUpdateReceived(soccer.career_status_data data)
    {
        if (CareerManager.Instance != null)
        {
            // The payload goes to CareerManager as it is, when it exists.
            CareerManager.Instance.SetupCareerStatus(data);
        }
    }

    private void CareerRewardReceived(soccer.career_reward data)
    {
        if (data != null)
        {
            // A reward refreshes user info so granted items show.
            GetUserInfo();
        }
    }

    private void CareerFriendProgressReceived(soccer.career_friends_progress data)
    {
        Debug.Log("ServerConnection: career friends progress received");
    }

    public void SendCareerSPEnded(int playerWin, int stageId)
    {
        soccer.career_sp_end data = new soccer.career_sp_end();
        data.player_wins = playerWin;
        data.career_stage = stageId;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.CAREER_SP_END_REQUEST;
        req.career_sp_end_data = data;
        SendRequest(req, false, true);
        // The server takes the stage's fee with its end, as the reward page's coins expect it taken.
        CareerStageData stageData = CareerManager.Instance.GetStageData(stageId);
        if (stageData != null)
        {
            PlayerData.Instance.SpendSoftCurrency(stageData.entryFee);
        }
    }

    public void SendCareerInfiniteMatchesRequest()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.CAREER_INFINITE_MATCHES_REQUEST;
        SendRequest(req, false, true);
    }

    public void SendMinigameRequest()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.MINIGAME_REQUEST;
        SendRequest(req, false, true);
    }

    public void SendMinigameResult(int hitIndex, int setupId, float hitX, float hitY)
    {
        soccer.minigame_result data = new soccer.minigame_result();
        // The hit index, setup and hit point are sent as the caller gives them.
        data.hit_index = hitIndex;
        data.setup_id = setupId;
        data.hit_x = hitX;
        data.hit_y = hitY;
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.MINIGAME_RESULT_REQUEST;
        req.minigame_result_data = data;
        SendRequest(req, false, true);
    }

    public void SendMinigameUpdateRequest()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.LUCKY_SHOT_UPDATE_REQUEST;
        SendRequest(req, false, true);
    }

    private void ReceiveMinigameResponse(soccer.minigame_response data)
    {
        if (data != null)
        {
            // The LuckyShot manager gets the result before user info is refreshed.
            Manager<LuckyShotManager>.Get().OnResultResponse(data);
            GetUserInfo();
        }
    }

    private void ReceiveLuckyShotUpdateResponse(soccer.lucky_shot data)
    {
        if (Manager<LuckyShotManager>.Get() != null)
        {
            // Configures the manager when it exists, passing null payloads on.
            Manager<LuckyShotManager>.Get().SetConfigurationData(data);
        }
    }

    public void SendBundleStatus(List<int> bundles)
    {
        soccer.bundles_status data = new soccer.bundles_status();
        // A null list sends an empty id list.
        if (bundles != null)
        {
            data.bundle_ids.AddRange(bundles);
        }
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.BUNDLES_STATUS_REQUEST;
        req.bundles_status_data = data;
        SendRequest(req, false, true);
    }

    #endregion
}
