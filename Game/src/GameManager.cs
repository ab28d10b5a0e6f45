/*
 * Holds the game's session-wide state and moves the player between menus and matches. Static flags
 * and amounts, set elsewhere from server data, mark pending prizes and panels; each Check method
 * shows or pays its own one and then clears it. StartGameplay starts single-player kinds at once
 * through the gameplay manager and the in-game page. It sends every other kind to matchmaking,
 * where StartMultiplayerGameplayConfirm begins the match once the server confirms it. EndGameplay,
 * OnAbortMatch and OnConnectionLost lead back off-game, and Update sends one user-info request
 * when its countdown runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : Manager<GameManager>
{
    /// <summary>
    /// Kinds of play a tier can hold; IsSinglePlayer, IsGameplayWithTurn and IsGameplayWithTime
    /// group them, and ToGameType maps each one to the gameplay manager's game type.
    /// </summary>
    public enum GameplayTypes
    {
        Practice,
        Penaltykick,
        TargetRace,
        Tutorial,
        MiniGame,
        Shootout,
        FriendlyMatch,
        AlwaysSaveTiming
    }

    public enum GameplayRuleTypes
    {
        Standard,
        PointsToWin,
        SuddenDeath
    }

    public enum PlayerRole
    {
        Player,
        Buddie,
        Opponent
    }

    public enum EndTurnReason
    {
        Score,
        Out,
        Timeout
    }

    /// <summary>
    /// The sides in a penalty kick match; ApplyRoles turns Attacker into the striker and Defender
    /// into the goalkeeper.
    /// </summary>
    public enum AttackerDefenderRoleType
    {
        Attacker,
        Defender
    }

    /// <summary>
    /// These static flags outlive any one instance and are set from elsewhere; BotEnabled adds
    /// AgainstBot to a multiplayer start, and OnConnectionLost clears it when going offline.
    /// </summary>
    public static bool BotEnabled;
    public static bool ForceBotEnabled;
    public static bool NoBotLogicEnabled;
    public static bool isInCareerMode;
    public static bool wasInCareerModeBefore;
    public static bool isInSpecialEventMode;
    public static bool receivedSpecialEventReward;
    public static bool WaveModeEnabled;
    public static bool UsePracticeSolo;
    public static bool CanShowAchiUI = true;

    /// <summary>
    /// Pending offers and prizes; the matching Check method consumes each one, so a flag or amount
    /// still set is acted on again at the next check.
    /// </summary>
    public static bool mustShowLikeOnFacebook;
    public static bool mustShowGiftIncentive;
    public static bool ShowFacebookInviteLogin;
    public static bool ShowFacebookFriendsInvite;
    public static List<soccer.referral_reward_info> FacebookInviteRewardList;
    public static long FacebookLoginPrize;
    public static bool FacebookLoginName;
    public static long UpgradeGamePrize;
    public static bool UpgradeGameInvite;
    public static bool ShowUpgradeInfoPanel;

    public static bool FreeSpinAvailable;
    public static bool CanShowFreeSpinAvailable;
    public static bool FirstSessionGiftAvailable;
    public static long DailyBonusQuantity;
    public static soccer.session_state.daily_bonus_enum DailyBonusType;

    public static int LeaguePromoIdx = -1;
    public static soccer.leaderboard_result_info_list CompetitionResultInfo;
    public static List<soccer.leaderboard_result> CompetitionAwardResultList;
    public static bool ShowLastCompetitionLeagueResult;
    /// <summary>
    /// DateTime.MinValue means no notification is due, and TimeToNextCompetitionNotification then
    /// returns 0.
    /// </summary>
    public static DateTime CompetitionNotifDateTime = DateTime.MinValue;

    public static bool ReceiveFriendsOnlineStatusEnabled = true;
    public static bool SendMyOnlineStatusEnabled = true;

    /// <summary>
    /// Empty means no promotion pack is active; CheckPromoActivation empties it once the pack is
    /// stored as bought.
    /// </summary>
    public static string PromoPackName = string.Empty;

    /// <summary>
    /// Seconds left before Update asks the server for user info; zero or below means no request is
    /// pending.
    /// </summary>
    private static float userInfoUpdateDelay = -1f;

    public GameplayTypes CurrentGameplay = GameplayTypes.Practice;
    public GameplayTypes GameplayTypeForOffgame = GameplayTypes.Practice;
    public CareerStageData CurrentCareerStageData;
    /// <summary>
    /// Key into ConfigurationManager.tiersData; CurrentTierData looks it up again on every read.
    /// </summary>
    public int CurrentTierId = 1;
    /// <summary>
    /// True outside a match; OnChangingToPage sets it from the page name, and the start and end
    /// methods set it directly.
    /// </summary>
    public bool IsOffgame = true;
    public bool FirstSession;
    public bool PlayedInCurrentCompetition;
    public bool attackerDefenderUnlockLaunched;
    public bool BoughtAPromoBag;
    public bool ChallengingFromOnlineNotif;
    public soccer.friend_info ChallengingFriendInfo;
    /// <summary>
    /// Reset to zero when a game starts and by ResetGameplay; OInt accepts a plain int assignment.
    /// </summary>
    public OInt PlayerHits;
    public OInt OpponentHits;
    /// <summary>
    /// Starts with the player attacking. StartMultiplayerGameplayConfirm sets both fields from who
    /// kicks first, and SwitchRoles swaps them.
    /// </summary>
    public AttackerDefenderRoleType PlayerAttackerDefenderRole = AttackerDefenderRoleType.Attacker;
    public AttackerDefenderRoleType OpponentAttackerDefenderRole = AttackerDefenderRoleType.Defender;

    private string currentPageName = string.Empty;
    private bool gameplayActive;
    /// <summary>
    /// Set true only by StartMultiplayerGameplayConfirm; OnConnectionLost ends the game only while
    /// it is true.
    /// </summary>
    private bool multiplayerGameplay;
    /// <summary>
    /// Whether the server named this client as the first to kick.
    /// </summary>
    private bool startingPlayer;
    /// <summary>
    /// Counts InitSession calls in this run only; the stored count in PlayerPrefs is the one that
    /// persists.
    /// </summary>
    private int sessionCount;

    public string CurrentPageName
    {
        get { return currentPageName; }
    }

    public bool IsGameplayActive
    {
        get { return gameplayActive; }
    }

    /// <summary>
    /// This is null when the configuration or its tier table is missing, or when CurrentTierId has
    /// no entry, because TryGetValue leaves the tier null on a miss.
    /// </summary>
    public TierData CurrentTierData
    {
        get
        {
            if (ConfigurationManager.Instance == null || ConfigurationManager.Instance.tiersData == null)
            {
                return null;
            }
            TierData tier;
            ConfigurationManager.Instance.tiersData.TryGetValue(CurrentTierId, out tier);
            return tier;
        }
    }

    public bool IsInPracticeGameplay
    {
        // Practice and AlwaysSaveTiming count only inside a match, so a CurrentGameplay still set
        // to Practice reads false off-game.
        get { return !IsOffgame && (CurrentGameplay == GameplayTypes.Practice || CurrentGameplay == GameplayTypes.AlwaysSaveTiming); }
    }

    public bool IsGameplayWithTurn
    {
        get { return CurrentGameplay == GameplayTypes.Penaltykick || CurrentGameplay == GameplayTypes.Shootout; }
    }

    public bool IsGameplayWithTime
    {
        get { return CurrentGameplay == GameplayTypes.TargetRace || CurrentGameplay == GameplayTypes.FriendlyMatch; }
    }

    /// <summary>
    /// A bot battle needs bots on, a match running and a kind other than practice; for example,
    /// BotEnabled with Practice gives false.
    /// </summary>
    public bool IsBotBattle
    {
        get { return BotEnabled && !IsOffgame && !IsInPracticeGameplay; }
    }

    public static void ResetUserInfoUpdateDelayed()
    {
        // Setting -1 stops Update's countdown, which cancels any pending user-info request.
        userInfoUpdateDelay = -1f;
    }

    public static soccer.leaderboard_award GetLeaderboardAward(soccer.leaderboard_result result)
    {
        if (result == null)
        {
            return null;
        }
        return result.award;
    }

    public void InitSession()
    {
        sessionCount++;
        // FirstSession is read from the stored count before that count is raised. For example, a
        // stored 0 gives true and stores 1, and every later session reads false.
        FirstSession = PlayerPrefs.GetInt("gm_sessions", 0) == 0;
        PlayerPrefs.SetInt("gm_sessions", PlayerPrefs.GetInt("gm_sessions", 0) + 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Told by whoever changes the page: keeps the page and whether the player is out of a match,
    /// and lets the promotions count the visit.
    /// </summary>
    public void OnChangingToPage(string pageName, bool fade = true)
    {
        currentPageName = pageName;
        // Only the in-game and matchmaking pages count as being in a match; any other page name
        // sets IsOffgame.
        IsOffgame = pageName != "IngamePage" && pageName != "MatchMakingPage";
        if (PromoManager.Instance != null)
        {
            // DontRequireReceiver lets the promo manager lack an OnChangePage handler without an
            // error.
            PromoManager.Instance.SendMessage("OnChangePage", pageName, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Back off the match. The bot stays set until the next queue clears it, as the reward page's
    /// chat and rematch read it after this, so keepBot changes nothing.
    /// </summary>
    public void SetupForOffgame(bool keepCareer = false, bool keepBot = false)
    {
        // Career history is kept when asked to or while career mode is still on; otherwise the
        // earlier-career flag clears.
        if (!keepCareer && !isInCareerMode)
        {
            wasInCareerModeBefore = false;
        }
    }

    /// <summary>
    /// Starts a game in the tier: single-player kinds (practice, tutorial, minigames) start here at
    /// once; the others queue for a match, which starts when the server confirms it.
    /// </summary>
    public void StartGameplay(TierData tier, int perkId)
    {
        // A null tier starts nothing and leaves every field as it was.
        if (tier == null)
        {
            return;
        }
        // A career mini stage is played as its own mini game, whichever tier its card shows.
        if (isInCareerMode && CurrentCareerStageData != null && CurrentCareerStageData.stageType == CareerManager.CareerStageTypes.mini && tier.gameplayType != GameplayTypes.MiniGame)
        {
            // The stage tier keeps the card's id, so CurrentTierId and CurrentTierData still name
            // the card's tier, while the gameplay type and the mini game data come from the stage.
            TierData stageTier = new TierData();
            stageTier.id = tier.id;
            stageTier.gameplayType = GameplayTypes.MiniGame;
            stageTier.miniGameType = CurrentCareerStageData.minigameData.minigameType;
            stageTier.miniGameData = CurrentCareerStageData.minigameData;
            // A mini game skips matchmaking, so the client is put in the playing state and the
            // matchmaking page's stage is loaded here.
            ServerConnection.Instance.CurrentState = ClientState.Playing;
            StageGraphicManager.Instance.LoadStage(UIMatchMakingPage.StageToLoad, true);
            tier = stageTier;
        }
        CurrentTierId = tier.id;
        CurrentGameplay = tier.gameplayType;
        IsOffgame = false;
        // Hit counts reset for every new game, whichever path it takes.
        PlayerHits = 0;
        OpponentHits = 0;
        // Cleared here; only the server's confirmation sets it again.
        multiplayerGameplay = false;
        if (IsSinglePlayer(CurrentGameplay))
        {
            gameplayActive = true;
            Soccer.GameplayManager.GameStartFlags flags = Soccer.GameplayManager.GameStartFlags.SinglePlayer;
            if (IsInPracticeGameplay)
            {
                flags |= Soccer.GameplayManager.GameStartFlags.Practice;
            }
            // The match is set up before its page shows, as the page's show reads the mini game's state.
            StartGameplayManager(flags, tier);
            ShowIngamePage();
        }
        else if (ServerConnection.Instance != null)
        {
            // The page change is skipped when matchmaking is already showing, but OnChangingToPage
            // still runs so IsOffgame and the promotions update.
            if (UIManager.Instance != null && UIManager.Instance.ActivePageName != "MatchMakingPage")
            {
                UIManager.Instance.GoToPage("MatchMakingPage");
            }
            OnChangingToPage("MatchMakingPage");
            // Nothing more happens here; the match begins when the server's confirmation reaches
            // StartMultiplayerGameplayConfirm, and gameplayActive is left unchanged until then.
            ServerConnection.Instance.RequestMatch(tier.id);
        }
    }

    /// <summary>
    /// These kinds play without a server match; Penaltykick, TargetRace, Shootout and FriendlyMatch
    /// queue for one instead.
    /// </summary>
    private static bool IsSinglePlayer(GameplayTypes gameplay)
    {
        return gameplay == GameplayTypes.Practice || gameplay == GameplayTypes.Tutorial ||
            gameplay == GameplayTypes.AlwaysSaveTiming || gameplay == GameplayTypes.MiniGame;
    }

    /// <summary>
    /// For example, FriendlyMatch gives PenaltyKicks and Shootout falls to Targets.
    /// </summary>
    public static Soccer.GameplayManager.GameType ToGameType(GameplayTypes gameplay)
    {
        switch (gameplay)
        {
            case GameplayTypes.Penaltykick:
            case GameplayTypes.FriendlyMatch:
                return Soccer.GameplayManager.GameType.PenaltyKicks;
            case GameplayTypes.MiniGame:
                return Soccer.GameplayManager.GameType.MiniGame;
            default:
                // Target races, shootouts, practice and the tutorial are all shot at the targets.
                return Soccer.GameplayManager.GameType.Targets;
        }
    }

    private void ShowIngamePage()
    {
        // Avoids reloading a page that is already showing, but always refreshes the tracked page
        // and IsOffgame.
        if (UIManager.Instance != null && UIManager.Instance.ActivePageName != "IngamePage")
        {
            UIManager.Instance.GoToPage("IngamePage");
        }
        OnChangingToPage("IngamePage");
    }

    private void StartGameplayManager(Soccer.GameplayManager.GameStartFlags flags, TierData tier)
    {
        Soccer.GameplayManager gameplay = Manager<Soccer.GameplayManager>.Get();
        // The stage is made active even when there is no gameplay manager or tier to start.
        if (StageGraphicManager.Instance != null)
        {
            StageGraphicManager.Instance.SetStageActive(true);
        }
        // ToGameType reads CurrentGameplay, so callers must set it before this call.
        if (gameplay != null && tier != null)
        {
            gameplay.StartGame(ToGameType(CurrentGameplay), flags, tier);
        }
    }

    public void StartSpecialEventGame(bool targetRace)
    {
        isInSpecialEventMode = true;
        GameplayTypeForOffgame = targetRace ? GameplayTypes.TargetRace : GameplayTypes.Penaltykick;
        TierData tier = CurrentTierData;
        // Free kicks are tier 4's, as the main page plays them; a race stays in the race tier last played.
        if (tier == null || tier.gameplayType != GameplayTypeForOffgame)
        {
            ConfigurationManager.Instance.tiersData.TryGetValue(targetRace ? 1 : 4, out tier);
        }
        // If the tier is missing from the configuration, nothing starts, but isInSpecialEventMode
        // stays set.
        if (tier != null)
        {
            // Special events are Penaltykick or TargetRace, so StartGameplay sends them to
            // matchmaking rather than starting them at once.
            StartGameplay(tier, tier.id);
        }
    }

    /// <summary>
    /// The server has started the match: roles follow who kicks first, and the match is played
    /// against the other client or, with bots enabled, against the bot.
    /// </summary>
    public void StartMultiplayerGameplayConfirm(GameplayTypes gameplay, bool isStartingPlayer)
    {
        CurrentGameplay = gameplay;
        multiplayerGameplay = true;
        gameplayActive = true;
        startingPlayer = isStartingPlayer;
        IsOffgame = false;
        // For example, isStartingPlayer true gives the player Attacker and the opponent Defender;
        // false gives the reverse.
        PlayerAttackerDefenderRole = isStartingPlayer ? AttackerDefenderRoleType.Attacker : AttackerDefenderRoleType.Defender;
        OpponentAttackerDefenderRole = isStartingPlayer ? AttackerDefenderRoleType.Defender : AttackerDefenderRoleType.Attacker;
        Soccer.GameplayManager.GameStartFlags flags = Soccer.GameplayManager.GameStartFlags.MultiPlayer;
        if (BotEnabled)
        {
            flags |= Soccer.GameplayManager.GameStartFlags.AgainstBot;
        }
        // Only penalty kicks have a goalkeeper turn, so a second player in any other kind starts
        // with no extra flag.
        if (!isStartingPlayer && gameplay == GameplayTypes.Penaltykick)
        {
            flags |= Soccer.GameplayManager.GameStartFlags.StartAsGoalkeeper;
        }
        // Unlike the single-player path, the page shows before the gameplay manager starts.
        ShowIngamePage();
        // This is the tier set when the match was requested; if it is null, StartGameplayManager
        // only activates the stage.
        StartGameplayManager(flags, CurrentTierData);
    }

    public bool IsStartingPlayer
    {
        get { return startingPlayer; }
    }

    /// <summary>
    /// Swaps the two roles, then moves the player into the new one; KeepRoles re-applies the
    /// current roles without swapping, and newPosition passes straight to the gameplay manager.
    /// </summary>
    public void SwitchRoles(bool newPosition)
    {
        AttackerDefenderRoleType previous = PlayerAttackerDefenderRole;
        PlayerAttackerDefenderRole = OpponentAttackerDefenderRole;
        OpponentAttackerDefenderRole = previous;
        ApplyRoles(newPosition);
    }

    public void KeepRoles(bool newPosition)
    {
        ApplyRoles(newPosition);
    }

    private void ApplyRoles(bool newPosition)
    {
        Soccer.GameplayManager gameplay = Manager<Soccer.GameplayManager>.Get();
        // Roles only move the player in penalty kicks; in other kinds SwitchRoles still swaps the
        // fields, but nothing moves.
        if (gameplay == null || CurrentGameplay != GameplayTypes.Penaltykick)
        {
            return;
        }
        if (PlayerAttackerDefenderRole == AttackerDefenderRoleType.Attacker)
        {
            gameplay.SwitchToStriker(newPosition);
        }
        else
        {
            gameplay.SwitchToGoalkeeper(newPosition);
        }
    }

    /// <summary>
    /// Leaves IsOffgame, CurrentGameplay and the tier as they are, unlike EndGameplay, which can
    /// return to off-game.
    /// </summary>
    public void ResetGameplay()
    {
        gameplayActive = false;
        multiplayerGameplay = false;
        PlayerHits = 0;
        OpponentHits = 0;
        PlayerAttackerDefenderRole = AttackerDefenderRoleType.Attacker;
        OpponentAttackerDefenderRole = AttackerDefenderRoleType.Defender;
    }

    public void EndGameplay(bool toOffgame)
    {
        gameplayActive = false;
        multiplayerGameplay = false;
        if (toOffgame)
        {
            IsOffgame = true;
            // isInCareerMode is passed as keepCareer, so wasInCareerModeBefore clears only when
            // career mode is off.
            SetupForOffgame(isInCareerMode);
        }
    }

    /// <summary>
    /// Coroutine that waits one frame at a time while the server's time has expired but the match
    /// end has not arrived; otherwise, or with no connection, it ends at once.
    /// </summary>
    public IEnumerator Reward()
    {
        while (ServerConnection.Instance != null && ServerConnection.Instance.IsTimeExpired && !ServerConnection.Instance.IsMatchEnded)
        {
            yield return null;
        }
    }

    public void OnConnectionLost(bool goOffline, bool showError)
    {
        // Only a server match is ended here; a single-player game keeps running after the
        // connection drops.
        if (multiplayerGameplay)
        {
            EndGameplay(true);
        }
        if (goOffline)
        {
            // Going offline turns bots off, so later matches do not start with AgainstBot.
            BotEnabled = false;
        }
        if (showError)
        {
            OnNetworkNotReachable();
        }
    }

    public void OnNetworkNotReachable()
    {
        if (UIRoot.Instance != null)
        {
            UIRoot.Instance.ShowNetworkError(UINetworkError.NetworkErrorTypes.NO_NETWORK);
        }
    }

    public void OnAbortMatch(string reason)
    {
        // Read before EndGameplay, which sets IsOffgame and would make IsInPracticeGameplay false.
        bool practice = IsInPracticeGameplay;
        if (ServerConnection.Instance != null)
        {
            ServerConnection.Instance.EndGame();
        }
        EndGameplay(true);
        Manager<Soccer.GameplayManager>.Get().QuitGame(true);
        // A match ends on the server's answer; practice has none, so it goes back where its mode's exits go.
        if (practice && UIManager.Instance != null)
        {
            string page = isInCareerMode ? "Career3DPage" : "MainPage";
            OnChangingToPage(page);
            UIManager.Instance.GoToPage(page);
        }
    }

    /// <summary>
    /// ServerConnection has already applied the purchase's updates to the player's data; what is left is
    /// showing them.
    /// </summary>
    public void OnPurchaseProductResponse(soccer.purchase_product_result data, List<soccer.user_info_update> products)
    {
        CurrencyBarManager currencyBars = Manager<CurrencyBarManager>.Get();
        if (currencyBars != null && currencyBars.HasCurrencyBar)
        {
            currencyBars.CurrencyBar.UpdateCurrencyBar(false);
        }
        if (UIManager.Instance != null)
        {
            // BroadcastMessage reaches every component under the UI manager that has
            // UpdateInterface and skips the rest without an error.
            UIManager.Instance.BroadcastMessage("UpdateInterface", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnEquipBall(BallJsonData ballData)
    {
        if (ballData != null)
        {
            // The ball id is only stored locally; nothing here tells the server.
            PlayerPrefs.SetInt("equipped_ball", ballData.id);
            PlayerPrefs.Save();
        }
    }

    public void BuyDealProduct(string dealName, int price, string currency)
    {
        // Price and currency travel as one string; for example, 100 and gems give 100:gems.
        ServerConnection.Instance.PurchaseOtherProduct(dealName, price + ":" + currency);
    }

    public void BuyBag(BagData.BagCategory category)
    {
        soccer.bag_request data = new soccer.bag_request();
        // The category travels as its enum name inside a BAG_REQUEST.
        data.bag_category = category.ToString();
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.BAG_REQUEST;
        req.bag_request_data = data;
        ServerConnection.Instance.SendRequest(req, false, true);
    }

    public bool IsFreeCoinsBonusReady(bool consume)
    {
        // Ready once the wait is zero, and that includes having no bonus data yet.
        return TimeToNextFreeCoinsBonus() <= 0f;
    }

    public float TimeToNextFreeCoinsBonus()
    {
        ServerConnection sc = ServerConnection.Instance;
        // No connection, no data, or a negative receive time means no known wait, which is
        // returned as 0.
        if (sc == null || sc.FreeCoinsBonusData == null || sc.FreeCoinsBonusDataReceiveTime < 0f)
        {
            return 0f;
        }
        // Counts down from the server's seconds by the real time since the data arrived. For
        // example, 600 seconds received 250 seconds ago gives 350, and the result never drops
        // below 0.
        float elapsed = PluginsUtils.GetNativeRealtimeSinceStartup() - sc.FreeCoinsBonusDataReceiveTime;
        return Mathf.Max(0f, (float)sc.FreeCoinsBonusData.secs_until_next - elapsed);
    }

    public float TimeToNextFreeSpin()
    {
        ServerConnection sc = ServerConnection.Instance;
        // The same countdown as the coins bonus, and a negative seconds value also means no wait.
        if (sc == null || sc.FreeSpinDataReceiveTime < 0f || sc.FreeSpinSecsUntilNext < 0f)
        {
            return 0f;
        }
        float elapsed = PluginsUtils.GetNativeRealtimeSinceStartup() - sc.FreeSpinDataReceiveTime;
        return Mathf.Max(0f, sc.FreeSpinSecsUntilNext - elapsed);
    }

    public float TimeToNextCompetitionNotification()
    {
        if (CompetitionNotifDateTime == DateTime.MinValue)
        {
            return 0f;
        }
        // DateTime.Now is local time, so the stored time is compared as local time; a time already
        // past gives 0.
        return (float)Math.Max(0.0, (CompetitionNotifDateTime - DateTime.Now).TotalSeconds);
    }

    public string GetTimeString(TimeSpan time, bool withSeconds)
    {
        // From one hour up the hours are total hours, so whole days fold in; for example, 26h 5m
        // 7s gives 26:05:07, or 26h 05m without seconds.
        if (time.TotalHours >= 1)
        {
            return withSeconds
                ? string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds)
                : string.Format("{0}h {1:00}m", (int)time.TotalHours, time.Minutes);
        }
        // Under an hour, 4m 9s gives 04:09 with seconds, or 4m without them, with the seconds
        // dropped.
        return withSeconds ? string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds) : string.Format("{0}m", time.Minutes);
    }

    public void SavePromoPurchased(string productId)
    {
        // Keys are a prefix plus the given name, so CheckPromoActivation finds this purchase only
        // when the product id equals PromoPackName.
        PlayerPrefs.SetInt("promo_purchased_" + productId, 1);
        PlayerPrefs.Save();
    }

    public void SavePromoRewardTriggerDone(string promoName, int level)
    {
        // Any level of 0 or more marks the trigger as done for CheckPromoRewardTrigger, which
        // reads -1 as never triggered.
        PlayerPrefs.SetInt("promo_trigger_" + promoName, level);
        PlayerPrefs.Save();
    }

    public void SavePromoStartDate(string promoName)
    {
        // Stored as UTC ticks in a string, since PlayerPrefs has no long type.
        PlayerPrefs.SetString("promo_start_" + promoName, DateTime.UtcNow.Ticks.ToString());
        PlayerPrefs.Save();
    }

    public void CheckPromoActivation()
    {
        if (!string.IsNullOrEmpty(PromoPackName) && PlayerPrefs.GetInt("promo_purchased_" + PromoPackName, 0) == 1)
        {
            PromoPackName = string.Empty;
        }
    }

    public bool CheckPromoRewardTrigger()
    {
        if (string.IsNullOrEmpty(PromoPackName))
        {
            return false;
        }
        // True only for an active pack that has neither been triggered nor bought.
        return PlayerPrefs.GetInt("promo_trigger_" + PromoPackName, -1) < 0 && PlayerPrefs.GetInt("promo_purchased_" + PromoPackName, 0) == 0;
    }

    public bool GetLastFacebookFriendsInviteDate(ref DateTime when)
    {
        string stored = PlayerPrefs.GetString("fb_invite_date", string.Empty);
        long ticks;
        // Empty or unparsable text means no date, and when is left unchanged.
        if (stored == string.Empty || !long.TryParse(stored, out ticks))
        {
            return false;
        }
        when = new DateTime(ticks);
        return true;
    }

    public bool FacebookInviteLoginAlreadyShown(int level)
    {
        // The method answers and records at once: the first call for a level returns false and
        // stores 1, so every later call returns true.
        string key = "fb_invite_login_" + level;
        bool shown = PlayerPrefs.GetInt(key, 0) == 1;
        if (!shown)
        {
            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
        }
        return shown;
    }

    // The session state takes the server's bonuses back out of the wallet it sets; the main page pays each one
    // in again as it shows it.
    public void CheckFacebookLoginPrize()
    {
        if (FacebookLoginPrize > 0 && UIRoot.Instance != null)
        {
            // Cast to int and paid as hard currency, then zeroed so the next check does not pay it
            // again.
            PlayerData.Instance.AddHardCurrency((int)FacebookLoginPrize);
            UIRoot.Instance.ShowAcquisitionFeedback(string.Empty, string.Empty, (int)FacebookLoginPrize, true);
            FacebookLoginPrize = 0;
        }
    }

    public void CheckFacebookLoginName()
    {
        FacebookLoginName = false;
    }

    public void CheckUpdateConfigNeeded()
    {
        if (ServerConnection.Instance != null && ServerConnection.Instance.configurationNeedUpdate)
        {
            // The flag clears before the check, so the check runs once per raise.
            ServerConnection.Instance.configurationNeedUpdate = false;
            ConfigurationManager.Instance.CheckConfigurationFile();
        }
    }

    public void CheckUpgradeGameInvite()
    {
        if (UpgradeGameInvite)
        {
            UpgradeGameInvite = false;
            // The invite only shows the configured upgrade reward and pays nothing;
            // CheckUpgradeGamePrize pays the actual prize.
            ShowUpgradeGamePanel(ConfigurationManager.Instance.GetUpgradeCashReward());
        }
    }

    public void CheckUpgradeGamePrize()
    {
        if (UpgradeGamePrize > 0)
        {
            PlayerData.Instance.AddHardCurrency((int)UpgradeGamePrize);
            ShowUpgradeGamePanel((int)UpgradeGamePrize);
            UpgradeGamePrize = 0;
        }
    }

    private static void ShowUpgradeGamePanel(int amount)
    {
        LocalizationManager texts = LocalizationManager.Instance;
        // Shared by the invite and the prize, which differ only in the amount shown.
        UIRoot.Instance.ShowUpgradeGamePanel(true, texts.GetLocaleString("upgrade_title"), texts.GetLocaleString("upgrade_prize_descr"), texts.GetLocaleString("upgrade_footer"), amount);
    }

    public void CheckFirstSessionGift()
    {
        FirstSessionGiftAvailable = false;
    }

    public void CheckCompetitionPrize()
    {
        if (CompetitionAwardResultList == null)
        {
            return;
        }
        foreach (soccer.leaderboard_result result in CompetitionAwardResultList)
        {
            soccer.leaderboard_award award = GetLeaderboardAward(result);
            // An award is paid as hard currency only when its type says so; every other type pays
            // as soft currency.
            if (award.type == soccer.leaderboard_award.result_type.HARD_CURRENCY)
            {
                PlayerData.Instance.AddHardCurrency((int)award.amount);
            }
            else
            {
                PlayerData.Instance.AddSoftCurrency((int)award.amount);
            }
        }
        UIRoot.Instance.ShowCompetitionPrizePanel(CompetitionAwardResultList);
        // Cleared after paying, so the same awards are not paid again at the next check.
        CompetitionAwardResultList = null;
    }

    public void CheckShowLastCompetitionLeagueResult()
    {
        if (ShowLastCompetitionLeagueResult)
        {
            ShowLastCompetitionLeagueResult = false;
            UIRoot.Instance.ShowLeaderboardLastResultsPanel(UILeaderboardPopup.LeaderboardCategories.World);
        }
    }

    public void CheckUpgradeInfoPanel()
    {
        ShowUpgradeInfoPanel = false;
    }

    public void CheckRewardedLinksPopup()
    {
    }

    public void CheckPromotionPopup()
    {
        CheckPromoActivation();
    }

    public void CheckFacebookInviteLogin()
    {
        if (ShowFacebookInviteLogin)
        {
            ShowFacebookInviteLogin = false;
            UIRoot.Instance.ShowFacebookInviteLoginPanel();
        }
    }

    public void CheckFacebookInvitePrize()
    {
        if (FacebookInviteRewardList == null)
        {
            return;
        }
        foreach (soccer.referral_reward_info reward in FacebookInviteRewardList)
        {
            // Each reward pays its coins as soft currency before the panel lists them all.
            PlayerData.Instance.AddSoftCurrency(reward.coins);
        }
        UIRoot.Instance.ShowFacebookInviteRewardPanel(FacebookInviteRewardList);
        FacebookInviteRewardList = null;
    }

    public void CheckFreeSpin()
    {
        if (CanShowFreeSpinAvailable)
        {
            CanShowFreeSpinAvailable = false;
            UIRoot.Instance.ShowInfoWheelPanel(true);
        }
    }

    public void CheckRateIt()
    {
        SoccerRateIt.Instance.ShowPopupIfConditionsAreMet();
    }

    private void Update()
    {
        if (userInfoUpdateDelay > 0f)
        {
            userInfoUpdateDelay -= Time.deltaTime;
            // The request goes once, on the frame the countdown crosses zero, and only if the
            // connection can send then; otherwise it is not retried, because the delay is no
            // longer above zero.
            if (userInfoUpdateDelay <= 0f && ServerConnection.Instance != null && ServerConnection.Instance.CanSendRequest())
            {
                ServerConnection.Instance.GetUserInfo();
            }
        }
    }
}
