/*
 * Stands in for the game server during bot matches. Requests arrive through ReceiveMessages, and
 * answers go back to ServerConnection's handlers, mostly deferred through the task executor. A
 * queue request starts the match, and a coroutine then announces the opponent, waits for the
 * player to be ready and starts the game. Turn ends and shot outcomes update the scores held here;
 * penalty matches end through CheckPenaltyEnd, and target races end through the clock in Update,
 * which starts when the bot is activated. The match flags and scores are shared between the
 * coroutines, Update and the request handlers, and Reset clears them before each match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FakeServer : MonoBehaviour
{
    public class BotData
    {
        public string id = Guid.NewGuid().ToString();
        public string name = "Guest_1";
        public string difficulty = "medium";
        public int level = 1;
        public int botId = 1;
    }

    /// <summary>
    /// Set by the last Awake; OnDestroy clears it only while it still refers to this instance, so
    /// an older instance's destruction does not remove a newer one.
    /// </summary>
    public static FakeServer Instance { get; private set; }

    /// <summary>
    /// These multiply the target-race bot's turn delay in BotWaitFactor, and a lower value means a
    /// faster bot: on ultra_hard a 1 s delay becomes 0.64 s.
    /// </summary>
    public static float SROpponentWaitTime_medium = 0.92f;
    public static float SROpponentWaitTime_hard = 0.9f;
    public static float SROpponentWaitTime_very_hard = 0.75f;
    public static float SROpponentWaitTime_ultra_hard = 0.64f;

    /// <summary>
    /// The highest bot level; GetRandomBotLevel draws from 1 up to and including this value.
    /// </summary>
    public const int BotLevelsCount = 10;

    public BotData botData = new BotData();
    public bool isExtraTime;
    public bool firstMatchAfterTutorial;
    public UIIngamePage ingamePage;

    public float opponentFoundDelay = 1f;
    /// <summary>The match starts once the match-making page says it is ready, or after this fallback (longer than the page's own wait).</summary>
    public float gameStartDelay = 15f;
    public int countdown = 3;
    public int turnTimeoutMs = 15000;
    public float defaultMatchDuration = 60f;
    public float extraTimeDuration = 10f;
    public float targetRaceBotTurnDelay = 1f;

    private string weatherCondition = string.Empty;
    private int positioningType;

    private bool matchRunning;
    private bool matchOver;
    private bool botActive;
    private bool playerReady;
    /// <summary>
    /// Which side kicks in a penalty match; it flips after every counted kick that does not end the
    /// match.
    /// </summary>
    private bool playerAttacking = true;
    private int playerScore;
    private int opponentScore;
    private int playerShots;
    private int opponentShots;
    private int randomSeed;
    /// <summary>
    /// Seconds left on the target-race clock; a negative value means no clock is running, and both
    /// ActivateBot and Update test for that.
    /// </summary>
    private float matchTimeLeft = -1f;
    private float matchDuration;
    private GameManager.GameplayTypes matchGameplay;
    /// <summary>
    /// Every non-null request ReceiveMessages got, in arrival order; Reset leaves it untouched.
    /// </summary>
    private readonly List<soccer.req> receivedRequests = new List<soccer.req>();

    public bool MatchRunning
    {
        get { return matchRunning; }
    }

    public bool MatchOver
    {
        get { return matchOver; }
    }

    public int PlayerScore
    {
        get { return playerScore; }
    }

    public int OpponentScore
    {
        get { return opponentScore; }
    }

    public string WeatherCondition
    {
        get { return weatherCondition; }
    }

    public int PositioningType
    {
        get { return positioningType; }
    }

    public List<soccer.req> ReceivedRequests
    {
        get { return receivedRequests; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Without a range the level is only clamped to 1..10, so 15 gives 10. With a range,
    /// Random.Range's upper bound is exclusive, so BotLevelsCount + 1 lets level 10 be drawn;
    /// minLevel 0 gives 1..10.
    /// </summary>
    public static int GetRandomBotLevel(bool useRange, int minLevel)
    {
        if (!useRange)
        {
            return Mathf.Clamp(minLevel, 1, BotLevelsCount);
        }
        return UnityEngine.Random.Range(Mathf.Clamp(minLevel, 1, BotLevelsCount), BotLevelsCount + 1);
    }

    public void SetWeatherCondition(string weather)
    {
        weatherCondition = weather;
    }

    public void SetPositioningType(int positioning)
    {
        positioningType = positioning;
    }

    /// <summary>
    /// The bot plays once the start countdown is over; a shooting race's clock runs from then.
    /// </summary>
    public void ActivateBot(bool active)
    {
        botActive = active;
        // Starts the clock only once per match: later calls find matchTimeLeft already set, so
        // toggling the bot does not restart it.
        if (active && matchRunning && matchGameplay == GameManager.GameplayTypes.TargetRace && matchTimeLeft < 0f)
        {
            matchTimeLeft = matchDuration;
        }
    }

    public int GetPlayerShotsScored()
    {
        return playerScore;
    }

    /// <summary>
    /// A shoot-out ends when neither side can still catch up within pointsToWin kicks each, or,
    /// once both sides have taken the same number of kicks beyond that, when the scores differ.
    /// </summary>
    public bool CheckPenaltyEnd(int plScore, int plShotIndex, int oppScore, int oppShotIndex, int pointsToWin)
    {
        // A zero or negative kick count never ends a shoot-out.
        if (pointsToWin <= 0)
        {
            return false;
        }
        // Regular phase with pointsToWin 5: if the player scored 3 of 3 and the opponent 0 of 3,
        // the opponent can reach at most 0 + 2 = 2, which is below 3, so the shoot-out ends.
        if (plShotIndex <= pointsToWin && oppShotIndex <= pointsToWin)
        {
            int plLeft = pointsToWin - plShotIndex;
            int oppLeft = pointsToWin - oppShotIndex;
            if (plScore + plLeft < oppScore || oppScore + oppLeft < plScore)
            {
                return true;
            }
            return plShotIndex == pointsToWin && oppShotIndex == pointsToWin && plScore != oppScore;
        }
        // Sudden death ends only after equal kick counts with different scores, such as 6 kicks
        // each at 5 to 4; at 6 kicks against 5 it waits for the reply kick.
        return plShotIndex == oppShotIndex && plScore != oppScore;
    }

    public void Reset()
    {
        // Stops any pending start sequence or bot turn release left from the previous match.
        StopAllCoroutines();
        matchRunning = false;
        matchOver = false;
        botActive = false;
        playerReady = false;
        isExtraTime = false;
        playerAttacking = true;
        playerScore = 0;
        opponentScore = 0;
        playerShots = 0;
        opponentShots = 0;
        matchTimeLeft = -1f;
    }

    /// <summary>
    /// Answers a request the way the game server would during a bot match: the answer goes to the
    /// same ServerConnection handler the network thread would hand it to, on a later frame.
    /// </summary>
    public void ReceiveMessages(soccer.req request, bool isBot)
    {
        if (request == null)
        {
            return;
        }
        // Logged before dispatch, so requests of unhandled types are recorded too.
        receivedRequests.Add(request);
        switch (request.type)
        {
            case soccer.req.type_enum.ENTER_GAME_QUEUE_REQUEST:
                // Only a bot queue request starts a match here; any other queue request is only
                // logged.
                if (isBot)
                {
                    StartBotMatch(request.enter_game_queue_request_data);
                }
                break;
            case soccer.req.type_enum.TURN_END:
                OnTurnEnd(request.turn_end_data, isBot);
                break;
            case soccer.req.type_enum.shot_outcome:
                OnShotOutcome(request.shot_outcome_data, isBot);
                break;
            case soccer.req.type_enum.END_GAME:
                OnEndGame();
                break;
            case soccer.req.type_enum.match_routine_ready:
                // Releases the start sequence's WaitUntil before its fallback time runs out.
                playerReady = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Without a task executor the action runs at once, inside the caller, so its handler can run
    /// before the caller's next line.
    /// </summary>
    private void Schedule(Action action)
    {
        TaskExecutorScript executor = TaskExecutorScript.Get();
        if (executor != null)
        {
            executor.ScheduleTask(new Task(action));
        }
        else
        {
            action();
        }
    }

    /// <summary>
    /// Unknown or empty difficulty strings get the medium factor, and the easy levels keep the full
    /// delay.
    /// </summary>
    private float BotWaitFactor()
    {
        switch (botData.difficulty)
        {
            case "hard":
                return SROpponentWaitTime_hard;
            case "very_hard":
                return SROpponentWaitTime_very_hard;
            case "ultra_hard":
                return SROpponentWaitTime_ultra_hard;
            case "very_easy":
            case "easy":
                return 1f;
            default:
                return SROpponentWaitTime_medium;
        }
    }

    private void StartBotMatch(soccer.enter_game_queue_request request)
    {
        // Reset clears the previous match's scores and coroutines before matchRunning is set
        // again.
        Reset();
        matchRunning = true;
        // Random.Range excludes its upper bound, so the seed lies between 1 and int.MaxValue - 1
        // and is never zero.
        randomSeed = UnityEngine.Random.Range(1, int.MaxValue);
        // Without a GameManager the match is played as a penalty match.
        matchGameplay = GameManager.Instance != null ? GameManager.Instance.CurrentGameplay : GameManager.GameplayTypes.Penaltykick;
        botData.botId = GetRandomBotLevel(true, 1);
        if (string.IsNullOrEmpty(botData.id))
        {
            botData.id = Guid.NewGuid().ToString();
        }

        soccer.enter_game_queue_result result = new soccer.enter_game_queue_result();
        result.result = soccer.enter_game_queue_result.result_enum.SUCCESS;
        // The queue answer is deferred, while the start sequence begins now and first waits
        // opponentFoundDelay.
        Schedule(() =>
        {
            ServerConnection.Instance.EnterGameQueueResultReceived(result, string.Empty);
        });
        StartCoroutine(BotMatchStartSequence(request));
    }

    private IEnumerator BotMatchStartSequence(soccer.enter_game_queue_request request)
    {
        yield return new WaitForSeconds(opponentFoundDelay);
        // OnEndGame can end the match during a wait without stopping this coroutine, which is why
        // the check follows each wait.
        if (!matchRunning)
        {
            yield break;
        }

        float duration = defaultMatchDuration;
        TierData tier = GameManager.Instance != null ? GameManager.Instance.CurrentTierData : null;
        // A tier duration of zero or less keeps the default. The value sent is truncated to whole
        // seconds, so 45.7 goes out as 45, while matchDuration keeps 45.7.
        if (tier != null && tier.matchDuration > 0)
        {
            duration = tier.matchDuration;
        }

        soccer.game_starting starting = new soccer.game_starting();
        starting.opponent_display_name = botData.name;
        starting.opponent_id = botData.id;
        starting.opponent_level = botData.level;
        starting.opponent_client_version = ServerConnection.CLIENT_VERSION.ToString();
        starting.match_duration = (int)duration;
        starting.position_pattern = positioningType;
        starting.random_seed = randomSeed;
        starting.user_id = 0;
        starting.game_metadata = new soccer.game_metadata();
        starting.game_metadata.weather_condition = weatherCondition;
        starting.game_metadata.tier_id = GameManager.Instance != null ? GameManager.Instance.CurrentTierId : 0;
        // The bot wears its own ball and outfit, drawn for its level as a mini game's fake opponent's are.
        CustomizationBotConfiguration botConfiguration = Manager<CharacterCustomizationManager>.Get().FindBotConfiguration(CharacterFilterFlag.All, botData.botId);
        starting.opponent_customization = new soccer.player_customization();
        starting.opponent_customization.equipped_items.Add(new soccer.customization_info { slot_id = soccer.PlayerCustomizationData.DataSlot.BALL, equipped_items = Manager<BallsManager>.Get().ChooseBallForBot(botData.botId, botConfiguration, Manager<Soccer.GameplayManager>.Get().GetStateData().otherPlayerAI.skillLevel).ToString() });
        // Every slot from STRIKER to GOALKEEPER gets a generated set, with the Male filter for the
        // striker and the Female filter for all other slots.
        for (int i = soccer.PlayerCustomizationData.DataSlot.STRIKER; i <= soccer.PlayerCustomizationData.DataSlot.GOALKEEPER; i++)
            starting.opponent_customization.equipped_items.Add(new soccer.customization_info { slot_id = i, equipped_items = Manager<CharacterCustomizationManager>.Get().GenerateRandomEquipmentSetCSV(i == soccer.PlayerCustomizationData.DataSlot.STRIKER ? CharacterFilterFlag.Male : CharacterFilterFlag.Female, botData.botId, false) });
        ServerConnection.Instance.GameStartingReceived(starting);

        // Waits for match_routine_ready or for gameStartDelay seconds, whichever comes first.
        float fallback = Time.time + gameStartDelay;
        yield return new WaitUntil(() => playerReady || Time.time >= fallback);
        if (!matchRunning)
        {
            yield break;
        }

        soccer.game_started started = new soccer.game_started();
        started.starting_player_id = PlayerData.Instance != null ? PlayerData.Instance.userData.id : string.Empty;
        started.countdown = countdown;
        started.turn_timeout = turnTimeoutMs;
        started.server_timestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        started.opponent_rtt = 0;
        // The player always kicks first. The duration is stored here, but ActivateBot starts the
        // clock.
        playerAttacking = true;
        matchDuration = duration;
        ServerConnection.Instance.GameStartedReceived(started);
    }

    // In a target race each shot that hits a target scores the target's points, as the ingame page counts them.
    private void OnShotOutcome(soccer.shot_outcome outcome, bool isBot)
    {
        // Only target-race outcomes whose scoring_player_id is "1" count, and the score is then
        // copied from the ingame page's hit count, not added to.
        if (!matchRunning || matchOver || outcome == null || matchGameplay != GameManager.GameplayTypes.TargetRace || outcome.scoring_player_id != "1")
        {
            return;
        }
        if (isBot)
        {
            opponentScore = ingamePage.OpponentHits;
        }
        else
        {
            playerScore = ingamePage.PlayerHits;
        }
    }

    private void OnTurnEnd(soccer.turn_end turnEnd, bool isBot)
    {
        if (!matchRunning || matchOver || turnEnd == null)
        {
            return;
        }
        // A turn counts as scored only when its type is ANNOUNCE.
        bool scored = turnEnd.type == soccer.turn_end.turn_end_type.ANNOUNCE;

        // In a target race each side counts its own shots, there is no role swap, and the clock in
        // Update ends the match instead of this method.
        if (matchGameplay == GameManager.GameplayTypes.TargetRace)
        {
            if (isBot)
            {
                if (scored)
                {
                    opponentScore++;
                }
                opponentShots++;
            }
            else
            {
                if (scored)
                {
                    playerScore++;
                }
                playerShots++;
            }
            if (isBot)
            {
                // The bot's next turn waits targetRaceBotTurnDelay times the difficulty factor, 1
                // s × 0.9 = 0.9 s on hard, while a player's turn end is answered at once.
                StartCoroutine(ReleaseBotTurn(targetRaceBotTurnDelay * BotWaitFactor()));
            }
            else
            {
                SendTurnStart(false);
            }
            return;
        }

        // The side that just kicked is the one playerAttacking names before the flip below.
        if (playerAttacking)
        {
            playerShots++;
            if (scored)
            {
                playerScore++;
            }
        }
        else
        {
            opponentShots++;
            if (scored)
            {
                opponentScore++;
            }
        }

        TierData tier = GameManager.Instance != null ? GameManager.Instance.CurrentTierData : null;
        // Without a tier, five kicks each decide the shoot-out.
        int pointsToWin = tier != null ? (int)tier.pointsToWin : 5;
        if (CheckPenaltyEnd(playerScore, playerShots, opponentScore, opponentShots, pointsToWin))
        {
            SendGameEnd();
            return;
        }
        // Roles flip only when the match goes on, and the turn start tells the client to swap
        // them.
        playerAttacking = !playerAttacking;
        SendTurnStart(true);
    }

    /// <summary>
    /// In a shooting race the bot shoots again after its wait time, scaled by its difficulty.
    /// </summary>
    private IEnumerator ReleaseBotTurn(float wait)
    {
        yield return new WaitForSeconds(wait);
        if (matchRunning && !matchOver)
        {
            // Clears ServerConnection's AITurnEnded flag, unless the match ended during the wait.
            ServerConnection.Instance.AITurnEnded = false;
        }
    }

    private void SendTurnStart(bool swapRoles)
    {
        // Every turn start carries both current totals.
        soccer.turn_start turnStart = new soccer.turn_start();
        turnStart.swap_roles = swapRoles;
        turnStart.turn_timeout = turnTimeoutMs;
        turnStart.player_points = playerScore;
        turnStart.opponent_points = opponentScore;
        Schedule(() =>
        {
            ServerConnection.Instance.StartTurnReceived(turnStart, 0f, true);
        });
    }

    /// <summary>
    /// Ends the match: the client gets the final outcome, then the result goes to the game server,
    /// whose reward answer closes the match.
    /// </summary>
    private void SendGameEnd()
    {
        // Setting matchOver at once blocks further turns and shot outcomes, while matchRunning
        // stays true until the deferred task runs.
        matchOver = true;
        matchTimeLeft = -1f;
        soccer.shot_outcome outcome = new soccer.shot_outcome();
        outcome.type = soccer.shot_outcome.type_enum.GAME_END;
        outcome.final_player_points = playerScore;
        outcome.final_opponent_points = opponentScore;
        outcome.total_points = playerScore + opponentScore;
        // The player's user id marks a player win, the text "draw" a tie and the bot's id a loss.
        if (playerScore > opponentScore)
        {
            outcome.winner_id = PlayerData.Instance != null ? PlayerData.Instance.userData.id : string.Empty;
        }
        else if (playerScore == opponentScore)
        {
            outcome.winner_id = "draw";
        }
        else
        {
            outcome.winner_id = botData.id;
        }
        // Only a strict player lead counts as a win, so a draw reports 0 like a loss. The scores
        // are copied so the deferred call reports them as they are now.
        int playerWin = playerScore > opponentScore ? 1 : 0;
        int finalPlayer = playerScore;
        int finalOpponent = opponentScore;
        Schedule(() =>
        {
            matchRunning = false;
            ServerConnection.Instance.OpponentShotOutcome(outcome, 0f);
            ServerConnection.Instance.SendBotMatchEnded(playerWin, finalPlayer, finalOpponent, finalPlayer, finalOpponent, false);
            ServerConnection.Instance.RemovePendingMatch(ServerConnection.PendingMatch.Bot);
        });
    }

    /// <summary>
    /// A client-ended match is ignored when no match runs; otherwise it is reported with a zero win
    /// flag and true as the last argument, unlike SendGameEnd.
    /// </summary>
    private void OnEndGame()
    {
        if (!matchRunning)
        {
            return;
        }
        matchOver = true;
        matchRunning = false;
        int finalPlayer = playerScore;
        int finalOpponent = opponentScore;
        Schedule(() =>
        {
            ServerConnection.Instance.SendBotMatchEnded(0, finalPlayer, finalOpponent, finalPlayer, finalOpponent, true);
            ServerConnection.Instance.RemovePendingMatch(ServerConnection.PendingMatch.Bot);
        });
    }

    private void Update()
    {
        // The clock only runs once ActivateBot has started it in a target race, and only while the
        // bot is active and the match is not over.
        if (!matchRunning || matchOver || !botActive || matchTimeLeft < 0f)
        {
            return;
        }
        matchTimeLeft -= Time.deltaTime;
        if (matchTimeLeft > 0f)
        {
            return;
        }
        // A tie at time-out grants one extra period of extraTimeDuration, announced as an
        // EXTRA_TURN outcome. When that runs out the match ends whatever the score, so a tie then
        // ends as a draw.
        if (playerScore == opponentScore && !isExtraTime)
        {
            isExtraTime = true;
            matchTimeLeft = extraTimeDuration;
            soccer.shot_outcome extra = new soccer.shot_outcome();
            extra.type = soccer.shot_outcome.type_enum.EXTRA_TURN;
            ServerConnection.Instance.OpponentShotOutcome(extra, 0f);
            return;
        }
        SendGameEnd();
    }
}
