/*
 * Handles the client side of bot matches, timed and event bag rewards, seasonal leaderboards,
 * special event status, session login, matchmaking queue entry, in-match chat, pings and shot
 * telemetry. Most outgoing calls build a soccer.req, set its type enum, fill one data field and
 * pass it to SendRequest, while responses are handed on to managers such as WclManager,
 * SpecialEventsManager or TimedBagManager. A bot match is kept on the client:
 * BotMatchStartResponse runs only while CurrentState is Matching, feeds an enter-queue request
 * straight to FakeServer and stores botMatchId, which SendBotMatchEnded sends in bot_match_end and
 * then clears. Chat that arrives while the reward page is hidden is stored with a timestamp, and
 * CheckChatMsgOutsideReward shows it later only if it is still recent.
 */
using System;
using System.Collections.Generic;
using DALTETEC.Core;
using UnityEngine;

public partial class ServerConnection : MonoBehaviour
{
    /// <summary>
    /// Sets up a match against a bot and sends all the equipped customisation to it
    /// </summary>
    /// <param name="data"> The information to be sent </param>
    void BotMatchStartResponse(soccer.bot_match_start data)
    {
        // A bot match start arriving in any other state is dropped before anything is changed, so
        // no weather, bot name or AI level is set.
        if (CurrentState != ClientState.Matching)
            return;

        // Weather and positioning are pushed to FakeServer before the enter-queue request is
        // delivered to it further down.
        FakeServer.Instance.SetWeatherCondition(data.weather_condition);
        FakeServer.Instance.SetPositioningType(data.position_pattern);

        problemsWithNetwork = false;
        GameManager.BotEnabled = true;
        // The opponent AI is unfrozen before its skill level is assigned below.
        Manager<Soccer.GameplayManager>.Get().GetStateData().otherPlayerAI.UnfreezeBot();
        int min = ConfigurationManager.Instance.GetBotNameRandomMin();
        int max = ConfigurationManager.Instance.GetBotNameRandomMax();
        // With int arguments Random.Range returns a value from min inclusive up to max exclusive;
        // for example min 1000 and max 10000 give 1000 to 9999.
        int randomName = UnityEngine.Random.Range(min, max);
        // Kept so SendBotMatchEnded can put it into bot_match_end; it is reset to an empty string
        // when that method finishes.
        botMatchId = data.match_id;

        // If the player is a Guest
        if (PlayerData.Instance.loginData.realm == soccer.create_session.realm_enum.guest)
        {
            // This is the random number of the name that the player already have since he is a guest
            string playerDisplayName = PlayerData.Instance.userData.diplay_name;

            // The guest's number is the text after the last underscore; for "Guest_4821"
            // separatorIndex is 5 and the substring starts at 6 with length 10 - 5 - 1 = 4, giving
            // "4821". If there is no underscore, LastIndexOf returns -1 and the whole name is
            // parsed. Int32.Parse throws FormatException when that text is not an integer, and the
            // rest of the method does not run.
            int separatorIndex = playerDisplayName.LastIndexOf("_");
            int playerRandomName = Int32.Parse(playerDisplayName.Substring(separatorIndex + 1, playerDisplayName.Length - separatorIndex - 1));

            // Loop until the bot name is not the same as the player name
            do
            {
                // Re-rolls until the bot's number differs from the guest's, so the bot is never
                // shown with the same "Guest_" name as the player. Non-guests keep the first roll.
                randomName = UnityEngine.Random.Range(min, max);
            }
            while (playerRandomName == randomName);
        }

        // Every bot gets the "Guest_" prefix, whatever the player's realm.
        FakeServer.Instance.botData.name = "Guest_" + randomName;
        FakeServer.Instance.botData.difficulty = data.type;

        Soccer.Soccer.AISkillLevel aiSkillLevelType;
        // Maps the server's difficulty string to the AI enum; any unrecognised string, or null,
        // falls into the default branch and gives medium.
        switch (data.type)
        {
            case "very_easy":
                aiSkillLevelType = Soccer.Soccer.AISkillLevel.very_easy;
                break;

            case "easy":
                aiSkillLevelType = Soccer.Soccer.AISkillLevel.easy;
                break;

            case "medium":
                aiSkillLevelType = Soccer.Soccer.AISkillLevel.medium;
                break;

            case "hard":
                aiSkillLevelType = Soccer.Soccer.AISkillLevel.hard;
                break;

            case "very_hard":
                aiSkillLevelType = Soccer.Soccer.AISkillLevel.very_hard;
                break;

            case "ultra_hard":
                aiSkillLevelType = Soccer.Soccer.AISkillLevel.ultra_hard;
                break;

            default:
                aiSkillLevelType = Soccer.Soccer.AISkillLevel.medium;
                break;
        }
        // The outfield AI and the goalkeeper AI always share the same skill level.
        Manager<Soccer.GameplayManager>.Get().GetStateData().otherPlayerAI.skillLevel = aiSkillLevelType;
        Manager<Soccer.GameplayManager>.Get().GetStateData().otherGoalkeeperAI.skillLevel = aiSkillLevelType;

        SoccerAnalyticsEvents.Instance.OnBotMatchStart(data.motivation, data.match_id);

        // The bot queue request goes to FakeServer.ReceiveMessages, not to SendRequest.
        soccer.enter_game_queue_request enter_pb = new soccer.enter_game_queue_request();
        enter_pb.tier_id = -1; //This is invalid to differentiate from the bot
        enter_pb.is_rematch = false;
        enter_pb.is_challenge = false;
        enter_pb.use_cash_conversion = true;

        soccer.player_customization customization = new soccer.player_customization();
        // Each customization object is newly created and then filled by reference from the data
        // holder before it is attached to the request.
        Manager<soccer.PlayerCustomizationDataHolder>.Get().FillInPlayerCustomization(ref customization);
        enter_pb.player_customization = customization;
        soccer.player_customization backWriting = new soccer.player_customization();
        Manager<soccer.PlayerCustomizationDataHolder>.Get().FillInPlayerBackwriting(ref backWriting);
        enter_pb.player_back_writing = backWriting;

        soccer.req enterGameQueue_Req = new soccer.req();
        enterGameQueue_Req.type = soccer.req.type_enum.ENTER_GAME_QUEUE_REQUEST;
        enterGameQueue_Req.enter_game_queue_request_data = enter_pb;

        FakeServer.Instance.ReceiveMessages(enterGameQueue_Req, true);
        // The pending match is marked as a bot match only after FakeServer has received the queue
        // request.
        SetPendingMatch(PendingMatch.Bot);

    }


    /// <summary>
    /// Records timed bag information first, before the page check below, so bag state is stored
    /// even when the in-game page is no longer active.
    /// </summary>
    void BotMatchRewardResponse(soccer.bot_match_reward data)
    {
        if (TimedBagManager.AreTimedBagsEnabled)
        {

            if ((data.timed_bag_info != null))
            {
                Manager<TimedBagManager>.Get().WhouldWonTimedBag = data.timed_bag_info.would_have_won_timed_bag; // info used for the final message since the player's account doens't save this info
                // Won flag and last bag are reset for every response that carries timed_bag_info,
                // so a bag won in an earlier match does not carry over.
                Manager<TimedBagManager>.Get().HaveWonTimedBag = false;
                Manager<TimedBagManager>.Get().lastBagWon = null;

                // HaveWonTimedBag becomes true only when a new bag is present and AddBagInSlot
                // returns true. If AddBagInSlot returns false, the flag stays false, while
                // WhouldWonTimedBag still holds the server's value.
                if ((data.timed_bag_info.new_user_timed_bag != null) && Manager<TimedBagManager>.Get().AddBagInSlot((int)data.timed_bag_info.new_user_timed_bag.id))
                {
                    Manager<TimedBagManager>.Get().HaveWonTimedBag = true;
                }
            }
        }


        if (GameManager.isInCareerMode)
        {
            // Set whether or not the in-game page is active.
            CareerManager.Instance.WaitingUpdateStatus = true;
        }

        RemoveMinimizePanel();

        // Everything below runs only from the in-game page; from any other page the match flags,
        // turns and results are left untouched.
        if (uiMng.ActivePageName != "IngamePage")
            return;

        multiplayerMatchActive = false;
        multiplayerMatchWillStart = false;

        TurnManager.Instance.ResetTurn();

        isTimeOut = false;
        // An open front popup is removed and Time.timeScale is put back to normal speed (1.0)
        // before the results are shown.
        if (uiMng.FrontPopup != null)
        {
            uiMng.PopPopup();
            Time.timeScale = 1.0f;
        }

        TurnEnded = false;
        AITurnEnded = false;

        // Turn state and end flags are reset before GameResults runs.
        GameResults();

        SoccerAnalyticsEvents.Instance.OnBotMatchEnded();
    }


    /// <summary>
    /// Adds each won item to the player's inventory immediately through UpdateProduct with
    /// ADDITION, and collects the items for analytics and the reward UI.
    /// </summary>
    public void ReceiveBagResponse(soccer.bag_response data)
    {
        // raise analytics event
        List<BagsProduct> itemsWon = new List<BagsProduct>();
        foreach (var prize in data.items_won)
        {
            BagsProduct toAdd = new BagsProduct();
            toAdd.id = prize.items_id;
            toAdd.quantity = prize.quantity;
            toAdd.duplicateId = prize.duplicate_id;
            toAdd.setproductTypeById();
            PlayerData.Instance.UpdateProduct(toAdd.id.ToString(), soccer.user_info_update.type_enum.ADDITION, toAdd.quantity);

            // Customization items that are not equipped and are flagged as new in PlayerData are
            // recorded by UserPlayerPrefsHandler so the item list is refreshed with them.
            if (PlayerData.ProductIsCustomizationItem(toAdd.id))
            {
                bool c1 = Manager<soccer.PlayerCustomizationDataManager>.Get().IsEquipped(2, toAdd.id, false);
                bool c2 =
                  Manager<soccer.PlayerCustomizationDataManager>.Get().IsEquipped(2, toAdd.id, false);

                bool isEquipped = c1 || c2;
                if (!isEquipped && PlayerData.Instance.GetProductInfo(toAdd.id).isNew)
                {
                    Manager<UserPlayerPrefsHandler>.Get().AddNewItem(toAdd.id);
                    Manager<UserPlayerPrefsHandler>.Get().UpdateItemsList();
                }
            }

            itemsWon.Add(toAdd);
        }

        // Analytics is null-checked here, unlike the analytics calls in the bot match handlers.
        if (SoccerAnalyticsEvents.Instance != null)
        {
            SoccerAnalyticsEvents.Instance.OnSportBagsOpened(UIShopPopup.SelectedBagCategory.ToString(), itemsWon);
        }

        // The items go to the reward picker page when it is active, otherwise to the bag menu's
        // ReceivedItems.
        if (UIManager.Instance.ActivePageName == "RewardPickerPage")
        {
            UIManager.Instance.ActivePage.GetComponent<UIRewardPickerPage>().OnBagDataResponse();
        }
        else
        {
            UIRoot.Instance.OpenBagMenu.ReceivedItems(itemsWon);
        }
        // Bag counts are updated only after the UI has been given the items.
        PlayerData.Instance.UpdateBags(data.products);
        if (SoccerPom.Instance != null)
        {
            SoccerPom.Instance.OnPrizesReceived(data.items_won);
        }
    }


    //Sends the end game data to the server
    public void SendBotMatchEnded(int playerWin, int playerPoints, int opponentPoints,
        int playerPointsForBest, int opponentPointsForBest, bool quitRequested,
        int lastTierId = -1,
        int careerStage = -1,
        bool recoveryMessage = false)
    {

        //Filling information to send
        int tierId = lastTierId;
        // The default -1, or any negative value, means the current tier from GameManager is used.
        if (lastTierId < 0) {
            tierId = GameManager.Instance.CurrentTierId;
        }

        // If no tier data is found, nothing is sent, but the reset at the end of the method still
        // runs.
        TierData tier = ConfigurationManager.Instance.tiersData[tierId];
        if (tier != null)
        {
            soccer.bot_match_end data = new soccer.bot_match_end();
            data.player_wins = playerWin;
            data.player_points = playerPoints;
            data.opponent_points = opponentPoints;
            data.player_points_for_best = playerPointsForBest;
            data.opponent_points_for_best = opponentPointsForBest;
            data.quit_requested = quitRequested;
            data.match_id = botMatchId;
            // The pot starts as the tier prize with taxes; a career stage that is found overrides
            // it with its winPrize, so stage 3 with winPrize 500 sends a pot of 500.
            int pot = tier.GetTierPrizeWithTaxes();

            if (careerStage > -1)
            {
                CareerStageData cStage = CareerManager.Instance.GetStageData(careerStage);
                if (cStage != null)
                {
                    pot = cStage.winPrize;
                }
            }
            data.pot = pot;

            data.player_shots = FakeServer.Instance.GetPlayerShotsScored();
            data.career_stage = careerStage;

            // Special Events can be tier specific, we need to send the event stage as real mode number
            var hasEvent = Manager<SpecialEventsManager>.Get().HasActiveEvent() && Manager<SpecialEventsManager>.Get().GetActiveEvent(false).IsPlaying() && GameManager.isInSpecialEventMode;
            // The special event stage replaces career_stage only outside career mode, so a career
            // stage id is never overwritten.
            if (!GameManager.isInCareerMode && hasEvent)
            {
                data.career_stage = Manager<SpecialEventsManager>.Get().GetActiveEvent(false).currentProgress.currentStageId;
            }

            data.tier_id = tierId;

            if (careerStage > -1) //career minigame uses FakeServer
            {
                CareerManager.Instance.WaitingUpdateStatus = true;
            }

            //Sending
            soccer.req req = new soccer.req();
            req.type = soccer.req.type_enum.BOT_MATCH_END_REQUEST;
            req.bot_match_end_data = data;
            // The tier id is also written into set_accept_challenges_data.
            req.set_accept_challenges_data = tierId; //used for analytics
            req.stat_data = updatedStatData;
            // Joins the session id and rndNumbReceived with " :: "; for example session "abc" and
            // number 42 give "abc :: 42".
            req.add_friend_data = PlayerData.Instance.userData.session_id + " :: " + rndNumbReceived;

            // The end of a bot match is sent through SendRequest, unlike the start, which stayed
            // inside FakeServer.
            SendRequest(req, false, true);

            FakeServer.Instance.isExtraTime = false;
            // The scores are stored first so GetGameWon can be read in the tutorial checks below.
            CurrentEndGameStatus.SetScores(data.player_points, data.opponent_points);

            // Tutorial progress happens only when the player did not quit, a tutorial is running
            // and no friend challenge is active.
            if (!quitRequested && Manager<TutorialManager>.Get().IsInTutorial() && !Manager<PlayWithFriendsManager>.Get().ChallengeActive)
            {
                // Shoot in 12 seconds vs a bot
                if (Manager<TutorialManager>.Get().IsInState(typeof(MatchWithBotShootingRace)))
                {
                    if (CurrentEndGameStatus.GetGameWon())
                    {

                        SoccerAnalyticsEvents.Instance.OnTutorialMatchWin();
                    }
                    else
                    {
                        SoccerAnalyticsEvents.Instance.OnTutorialMatchLost();
                    }
                    // Both tutorial match states report a win or a loss to analytics and then
                    // advance the tutorial by one step.
                    Manager<TutorialManager>.Get().Step();
                }
                else if (Manager<TutorialManager>.Get().IsInState(typeof(MatchWithBotFreeKicks)))
                {
                    if (CurrentEndGameStatus.GetGameWon())
                    {

                        SoccerAnalyticsEvents.Instance.OnTutorialMatchWin();
                    }
                    else
                    {
                        SoccerAnalyticsEvents.Instance.OnTutorialMatchLost();
                    }
                    Manager<TutorialManager>.Get().Step();
                }
                else if (!Manager<TutorialManager>.Get().GetStateDone(typeof(TimedBagsTutorial)))
                {
                    // Outside those two match states, if the timed bags tutorial is not done yet,
                    // the tutorial jumps to the state before it.
                    Manager<TutorialManager>.Get().GoToState(typeof(BeforeTimedBagsTutorial));
                }
            }
        }

        // clear last game variables
        FakeServer.Instance.SendMessage("Reset");
        // Cleared whether or not tier data was found, so a later end message cannot reuse this
        // match id.
        botMatchId = string.Empty;
    }


    public void SendEquippedItems()
    {
    }

    /// <summary>
    /// Sends one SET_CUSTOMISATION_REQUEST for each tuple, with First as the slot and Second as the
    /// item data; an empty list sends nothing.
    /// </summary>
    public void SendAllEquipments(List<DALTETEC.Core.Tuple<int, string>> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            soccer.req req = new soccer.req();
            req.type = soccer.req.type_enum.SET_CUSTOMISATION_REQUEST;

            req.equipped_items_slot = data[i].First;
            req.equipped_items_data = data[i].Second;
            req.new_items_data = "";

            SendRequest(req, false, true);
        }
    }


    /// <summary>
    /// Works like SendAllEquipments but with the back-writing request type, and does not set
    /// new_items_data.
    /// </summary>
    public void SendAllBackWriting(List<DALTETEC.Core.Tuple<int, string>> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            soccer.req req = new soccer.req();
            req.type = soccer.req.type_enum.SET_PLAYER_BACKWRITING_REQUEST;

            req.equipped_items_slot = data[i].First;
            req.equipped_items_data = data[i].Second;

            SendRequest(req, false, true);
        }
    }

    /// <summary>
    /// Carries no data besides the request type; the result arrives in SeasonalLeaderboardResponse.
    /// </summary>
    public void SeasonalLeaderboardRequest()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.SEASONAL_LEADERBOARD_REQUEST;
        SendRequest(req, false, true);
    }

    public void SeasonalLeaderboardResponse(soccer.seasonal_leaderboard_response response)
    {
        // The leaderboard is passed on to WclManager without any change.
        Manager<WclManager>.Get().OnLeaderboardReceived(response);
    }

    public void SeasonalLeaderboardTopContributorsRequest(string countryCode)
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.SEASONAL_LEADERBOARD_COUNTRY_REQUEST;
        // The country code is passed as given; the reply is handled by
        // SeasonalLeaderboardTopContributorsResponse.
        req.seasonal_leaderboard_country_code = countryCode;
        SendRequest(req, false, true);
    }

    public void SeasonalLeaderboardTopContributorsResponse(soccer.seasonal_leaderboard_country_result response)
    {
        Manager<WclManager>.Get().OnCountryLeaderboardReceived(response);
    }

    public void SpecialEventEntryRequest()
    {
        soccer.req req = new soccer.req();
        // Uses the seasonal entry request type and carries no data besides the type.
        req.type = soccer.req.type_enum.SEASONAL_ENTRY_REQUEST;
        SendRequest(req, false, true);
    }

    public void SpecialEventStatusRequest()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.SPECIAL_EVENT_STATUS_REQUEST;
        SendRequest(req, false, true);
    }

    public void SpecialEventAwardRequest()
    {
        soccer.req req = new soccer.req();
        // Uses the seasonal winner request type; the reply is handled by
        // SpecialEventAwardResponse.
        req.type = soccer.req.type_enum.SEASONAL_WINNER_REQUEST;
        SendRequest(req, false, true);
    }

    public void SpecialEventAwardResponse(soccer.seasonal_leaderboard_result data)
    {
        Manager<WclManager>.Get().OnRewardReceived(data);

        // GetComponent gives null when the active page is not the reward end page, and then only
        // WclManager receives the reward.
        var page = Manager<UIManager>.Get().ActivePage.GetComponent<UIWCEndRewardPage>();
        if (page != null)
        {
            page.OnRewardResponse(data);
        }
    }

    public void OnSpecialEventUpdate(soccer.cup_event_status_data data)
    {
        // A null status means no event: any pending event fires its end callback and is dropped,
        // the active event is unset, and no analytics call is made.
        if (data == null)
        {
            if (Manager<SpecialEventsManager>.Get().pendingActiveEvent != null)
            {
                Manager<SpecialEventsManager>.Get().pendingActiveEvent.FireOnEventEnd();
                Manager<SpecialEventsManager>.Get().pendingActiveEvent = null;
            }

            Manager<SpecialEventsManager>.Get().UnsetActiveEvent();
            return;
        }

        // This is the same list object as data.winnings_count, so padding it changes the message's
        // list too; an empty list becomes [0, 0, 0].
        List<int> winnings_count = data.winnings_count;
        if (data.winnings_count.Count == 0)
        {
            winnings_count.Add(0);
            winnings_count.Add(0);
            winnings_count.Add(0);
        }



        // An existing active event is updated in place; a pending event is dropped here without
        // FireOnEventEnd, unlike in the else branch.
        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            if (Manager<SpecialEventsManager>.Get().pendingActiveEvent != null)
            {
                Manager<SpecialEventsManager>.Get().pendingActiveEvent = null;
            }

            Manager<SpecialEventsManager>.Get().UpdateActiveEvent(
                data.is_playing,
                data.current_stage_id,
                data.lives,
                data.secs_to_coming_soon,
                data.secs_to_start,
                data.secs_to_end,
                data.secs_to_end_session,
                data.secs_to_ui_end,
                data.secs_to_last_continue,
                data.free_ticket_available,
                data.allowed_tier_ids,
                data.custom_fee,
                data.custom_prize,
                data.max_stage_id,
                data.previous_stage_id,
                data.attempt_count,
                winnings_count,
                data.start_level,
                data.can_refill_life);

            // Either flag shows the progress page once: both flags are cleared before navigation,
            // and when no page name is set for the event tag they stay cleared and nothing
            // navigates.
            if (UISpecialEventEnterPopup.ShouldShowProgressPage || UISpecialEventEnterPage.ShouldShowProgressPage)
            {
                GameAudioManager.Instance.PlaySound("menu_career_crowd", false);
                UISpecialEventEnterPopup.ShouldShowProgressPage = false;
                UISpecialEventEnterPage.ShouldShowProgressPage = false;
                string specialEventTag = Manager<SpecialEventsManager>.Get().GetActiveEvent(false).thisEvent.customEventTag;
                string progressPageName = Manager<CustomViewManager>.Get().GetSpecialEventProgressPageName(specialEventTag);
                if (!string.IsNullOrEmpty(progressPageName))
                {
                    UIManager.Instance.GoToPage(progressPageName);
                }
            }
        }
        else
        {
            // With no active event, any pending event is ended first and a new active event is
            // set. SetActiveEvent also receives current_chapter_id, which UpdateActiveEvent does
            // not take.
            if (Manager<SpecialEventsManager>.Get().pendingActiveEvent != null)
            {
                Manager<SpecialEventsManager>.Get().pendingActiveEvent.FireOnEventEnd();
                Manager<SpecialEventsManager>.Get().pendingActiveEvent = null;
            }

            Manager<SpecialEventsManager>.Get().SetActiveEvent(
                data.current_chapter_id,
                data.is_playing,
                data.current_stage_id,
                data.lives,
                data.secs_to_coming_soon,
                data.secs_to_start,
                data.secs_to_end,
                data.secs_to_end_session,
                data.secs_to_ui_end,
                data.secs_to_last_continue,
                data.free_ticket_available,
                data.allowed_tier_ids,
                data.custom_fee,
                data.custom_prize,
                data.max_stage_id,
                data.previous_stage_id,
                data.attempt_count,
                winnings_count,
                data.start_level,
                data.can_refill_life);

            // The badge is set only when the main page is active in the hierarchy at that moment.
            if (UIRoot.Instance.MainPage.gameObject.activeInHierarchy)
            {
                UIRoot.Instance.MainPage.ConfigureSpecialEventBadge(true);
            }

        }

        // Runs after either branch, but not for a null status, which has already returned.
        SoccerAnalyticsEvents.Instance.OnCupEventServerUpdate();
    }

    /// <summary>
    /// Works like ReceiveBagResponse, except that hard or soft currency items are not added to the
    /// inventory here; they only set receivedSpecialEventReward. All other items are added to the
    /// inventory.
    /// </summary>
    public void OnSpecialEventReward(soccer.bag_response data)
    {
        // raise analytics event
        List<BagsProduct> itemsWon = new List<BagsProduct>();
        foreach (var prize in data.items_won)
        {
            BagsProduct toAdd = new BagsProduct();
            toAdd.id = prize.items_id;
            toAdd.quantity = prize.quantity;
            toAdd.duplicateId = prize.duplicate_id;
            toAdd.setproductTypeById();
            itemsWon.Add(toAdd);

            if (PlayerData.ProductIsHardCurrency(toAdd.id) || PlayerData.ProductIsSoftCurrency(toAdd.id))
            {
                GameManager.receivedSpecialEventReward = true;
            }
            else
            {
                PlayerData.Instance.UpdateProduct(toAdd.id.ToString(), soccer.user_info_update.type_enum.ADDITION, toAdd.quantity);
            }

            if (PlayerData.ProductIsCustomizationItem(toAdd.id))
            {
                bool c1 = Manager<soccer.PlayerCustomizationDataManager>.Get().IsEquipped(2, toAdd.id, false);
                bool c2 =
                  Manager<soccer.PlayerCustomizationDataManager>.Get().IsEquipped(2, toAdd.id, false);

                bool isEquipped = c1 || c2;

                if (!isEquipped && PlayerData.Instance.GetProductInfo(toAdd.id).isNew)
                {
                    Manager<UserPlayerPrefsHandler>.Get().AddNewItem(toAdd.id);
                    Manager<UserPlayerPrefsHandler>.Get().UpdateItemsList();
                }
            }
        }

        // Every item, currency included, goes into the cup reward list.
        Manager<SpecialEventsManager>.Get().SetCupReward(itemsWon);

        if (SoccerPom.Instance != null)
        {
            SoccerPom.Instance.OnPrizesReceived(data.items_won);
        }
    }

    /// <summary>
    /// Sends a ping with the last measured round trip time to the server
    /// </summary>
    public void SendPingToServer()
    {
        // Nothing is sent and pingId_RTT is not advanced while offline.
        if (CurrentState == ClientState.Offline)
            return;

        soccer.ping pingMsg = new soccer.ping();
        pingMsg.id = pingId_RTT;
        pingMsg.player_rtt = lastRTT_Raw;
        // DateTime ticks are 100-nanosecond units, so multiplying by 0.0001 gives milliseconds;
        // 10,000 ticks become 1.0. DateTime.Now is local time.
        pingMsg.timestamp = System.DateTime.Now.Ticks * 0.0001;

        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.PING_REQUEST;
        req.ping_data = pingMsg;
        req.rtt_data = lastRTT_Raw;

        SendRequest(req, false, true);
        // The id is incremented only after sending, so each ping carries the next number.
        pingId_RTT++;
    }

    public void CreateSession()
    {
        // Returns without changing CurrentState when there is no connection.
        if (!IsConnected())
        {
            return;
        }

        // A second call while a login is in progress does nothing.
        if (CurrentState == ClientState.Logging)
            return;

        // The state is set before the request is built, so any call made before the session state
        // changes returns at the check above.
        CurrentState = ClientState.Logging;

        PlayerData.LoginData loginData = PlayerData.Instance.loginData;

        soccer.create_session create_session_data = new soccer.create_session();
        create_session_data.realm = loginData.realm;
        create_session_data.push_notification_token = loginData.push_notification_token;
        create_session_data.authentication_token = loginData.authentication_token;
        create_session_data.alternate_token = loginData.alternate_token;
        create_session_data.username = loginData.username;
        create_session_data.password = loginData.password;
        create_session_data.client_version = CLIENT_VERSION;


        string OS = string.Empty;
        // Device platform 1 and the OS name are set without any platform check.
        create_session_data.device_platform = 1;
        OS = "Android";
        create_session_data.openuid = PluginsUtils.GetUserId();
        // Joins OS, device model and operating system string with "+".
        string deviceName = OS + "+" + SystemInfo.deviceModel + "+" + SystemInfo.operatingSystem;
        create_session_data.device_name = deviceName;
        // iad is filled with the same user id as openuid.
        create_session_data.iad = PluginsUtils.GetUserId();

        soccer.locale_info locale = new soccer.locale_info();
        locale.language_code = PluginsUtils.GetLocale(); //the locale is encoded with the language code included
        locale.region_code = PluginsUtils.GetLocale();


        create_session_data.locale = locale;


        //Get login context
        soccer.login_context context = new soccer.login_context();
        // Notification logging
        string notification_type = PluginsUtils.GetOnStartFromNotificationType();
        string notification_messageId = PluginsUtils.GetOnStartFromNotificationMessageId();
        // Reminders and special offers map to TYPE_REMINDERS, friend updates and gift rewards map
        // to TYPE_FRIENDS_UPDATES, and any other value, including null or empty, becomes
        // DIRECT_ACCESS with no type or entry point set.
        switch (notification_type)
        {
            case "reminders":
            case "special_offers":
                context.entry = soccer.login_context.type_entry.NOTIFICATION;
                context.type = soccer.login_context.notification_type.TYPE_REMINDERS;
                context.entry_point = notification_messageId;
                break;
            case "friends_updates":
            case "gifts_rewards":
                context.entry = soccer.login_context.type_entry.NOTIFICATION;
                context.type = soccer.login_context.notification_type.TYPE_FRIENDS_UPDATES;
                context.entry_point = notification_messageId;
                break;
            default:
                context.entry = soccer.login_context.type_entry.DIRECT_ACCESS;
                break;
        }


        create_session_data.context = context;

        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.CREATE_SESSION_REQUEST;
        req.create_session_data = create_session_data;

        SendRequest(req, false, true);

        // The session state check starts only after the request is sent, and only when the timeout
        // is not disabled.
        if (!disableServerConnectionTimeout)
        {
            StartSessionStateCheck();
        }
    }

    void EnterGameQueueFriendrequest()
    {
        // Friend challenges always queue against a real player, so the bot flag is cleared.
        CurrentState = ClientState.Matching;

        GameManager.BotEnabled = false;

        // Leaving career mode for a challenge is remembered in wasInCareerModeBefore, and the
        // special event mode is switched off as well.
        if (GameManager.isInCareerMode)
        {
            GameManager.wasInCareerModeBefore = true;
            GameManager.isInCareerMode = false;
            GameManager.isInSpecialEventMode = false;
        }

        soccer.enter_game_queue_request enter_pb = new soccer.enter_game_queue_request();
        // The tier and opponent come from the current friend request data, not from a room id.
        enter_pb.tier_id = PlayWithFriendsManager.Instance.CurrentRequestData.tier_id;
        enter_pb.opponent_id = PlayWithFriendsManager.Instance.CurrentRequestData.opponent_id;
        enter_pb.is_rematch = false;
        enter_pb.is_challenge = true;

        //Should always equal false, regardless of whether or not you're playing a cash room, because this is how
        //we tell the match room when handling matching that the transaction already happened.
        enter_pb.use_cash_conversion = false;

        enter_pb.game_type = soccer.enter_game_queue_request.game_type_enum.NORMAL;
        soccer.player_customization customization = new soccer.player_customization();
        Manager<soccer.PlayerCustomizationDataHolder>.Get().FillInPlayerCustomization(ref customization);
        enter_pb.player_customization = customization;
        soccer.player_customization backWriting = new soccer.player_customization();
        Manager<soccer.PlayerCustomizationDataHolder>.Get().FillInPlayerBackwriting(ref backWriting);
        enter_pb.player_back_writing = backWriting;
        // -1 is sent as the last career stage for every friend challenge.
        enter_pb.last_career_stage = -1;

        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.ENTER_GAME_QUEUE_REQUEST;
        req.enter_game_queue_request_data = enter_pb;

        // The third argument here is false, unlike in EnterGameQueue, which passes true.
        SendRequest(req, false, false);

        waitingForResults = false;
        extraTimeWindow = false;
        isInExtraTime = false;

        // Any earlier matching timeout is stopped so only one AbortConnection coroutine runs.
        if (watingForMatching_coroutine != null)
        {
            StopCoroutine(watingForMatching_coroutine);
        }

        // The configured maximum is loaded only when the timer is negative; otherwise the current
        // value is reused.
        if (waitingForMatchingTimer < 0)
            waitingForMatchingTimer = ConfigurationManager.Instance.GetMaxWaitingForMatching();

        // AbortConnection runs after waitingForMatchingTimer and ends the matching wait if no
        // match arrives in time.
        watingForMatching_coroutine = StartCoroutine(AbortConnection(waitingForMatchingTimer, false));

        OpponentDisconnect = false;
    }

    /// <summary>
    /// Queues for a normal room using roomID as the tier. Unlike EnterGameQueueFriendrequest, it
    /// starts no matching timeout and leaves the career mode flags as they are.
    /// </summary>
    void EnterGameQueue(int roomID)
    {
        CurrentState = ClientState.Matching;

        GameManager.BotEnabled = false;

        soccer.enter_game_queue_request enter_pb = new soccer.enter_game_queue_request();
        enter_pb.tier_id = roomID;
        enter_pb.is_rematch = false;

        enter_pb.is_challenge = false;

        enter_pb.use_cash_conversion = true;

        //For debug purposes only
        if (GameManager.ForceBotEnabled)
        {
            enter_pb.game_type = soccer.enter_game_queue_request.game_type_enum.FORCE_BOT;
        }
        else
        {
            enter_pb.game_type = soccer.enter_game_queue_request.game_type_enum.NORMAL;
        }

        // Copies the GameManager setting that asks the server to turn off bot logic.
        enter_pb.disable_bot_logics = GameManager.NoBotLogicEnabled;

        soccer.player_customization customization = new soccer.player_customization();
        Manager<soccer.PlayerCustomizationDataHolder>.Get().FillInPlayerCustomization(ref customization);
        enter_pb.player_customization = customization;
        soccer.player_customization backWriting = new soccer.player_customization();
        Manager<soccer.PlayerCustomizationDataHolder>.Get().FillInPlayerBackwriting(ref backWriting);
        enter_pb.player_back_writing = backWriting;
        enter_pb.last_career_stage = GameManager.isInCareerMode ? GameManager.Instance.CurrentCareerStageData.ID : -1; // -1 is an invalid stage

        // Special Events can be tier specific, we need to send the event stage as real mode number
        bool hasEvent = Manager<SpecialEventsManager>.Get().HasActiveEvent() && Manager<SpecialEventsManager>.Get().GetActiveEvent(false).IsPlaying();
        // In special event mode outside career, the event's current stage replaces the -1 set
        // above.
        if (!GameManager.isInCareerMode && hasEvent && GameManager.isInSpecialEventMode)
        {
            enter_pb.last_career_stage = Manager<SpecialEventsManager>.Get().GetActiveEvent(false).currentProgress.currentStageId;
        }


        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.ENTER_GAME_QUEUE_REQUEST;
        req.enter_game_queue_request_data = enter_pb;

        SendRequest(req, false, true);

        // Result and extra time flags are reset for the new match.
        waitingForResults = false;
        extraTimeWindow = false;
        isInExtraTime = false;

    }

    public void GetUserInfo()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.USER_INFO_REQUEST;
        // Requests the player's own info using their user id.
        req.user_info_request_data = PlayerData.Instance.userData.id;
        SendRequest(req, false, true);
    }

    public void GetOpponentInfo(string oppId)
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.USER_INFO_REQUEST;
        req.user_info_request_data = oppId;
        // Uses the same request type as GetUserInfo, but with the opponent's id.
        SendRequest(req, false, false);
    }

    public void GetLeaderboardRequest()
    {
        soccer.req req = new soccer.req();
        req.type = soccer.req.type_enum.LEADERBOARD_REQUEST;
        // The leaderboard request carries the player's id in user_info_request_data.
        req.user_info_request_data = PlayerData.Instance.userData.id;
        SendRequest(req, false, false);
    }

    public void SendChat(ChatManager.ChatIDs eChat, ChatManager.ChatCategories eCategory)
    {
        // Chat is only possible while the reward page is active; otherwise the call does nothing.
        if (!UIRoot.Instance.RewardPage.gameObject.activeSelf)
            return;

        if (GameManager.BotEnabled)
        {
            // In a bot match the message stays local and goes to ChatManager; nothing is sent to
            // the server.
            Manager<ChatManager>.Get().NotifyBotChat((int)eChat);
        }
        else
        {
            soccer.req req = new soccer.req();
            req.type = soccer.req.type_enum.SEND_CHAT_MESSAGE_REQUEST;

            soccer.chat_message data = new soccer.chat_message();
            // user_id_to is set to the player's own id.
            data.user_id_to = PlayerData.Instance.userData.id;
            data.message_category = (int)eCategory;
            data.message_type = (int)eChat;
            req.chat_message_data = data;

            SendRequest(req, false, false);
        }
    }

    public void OnBotChat(soccer.chat_message_notification kChat)
    {
        // Marks the message as coming from the bot so it passes the bot-match filter in
        // OnChatReceived.
        OnChatReceived(kChat, true);
    }

    void OnChatReceived(soccer.chat_message_notification kChat, bool fromBot = false)
    {
        if (kChat == null)
            return;

        // During a bot match, chat that is not from the bot is ignored.
        if (GameManager.BotEnabled && !fromBot)
            return;

        // When the reward page is hidden, the message is stored with the current realtime; a newer
        // message overwrites an older stored one.
        if (!UIRoot.Instance.RewardPage.gameObject.activeSelf)
        {
            chatMsgOutsideRewardTime = PluginsUtils.GetNativeRealtimeSinceStartup();
            chatMsgOutsideReward = kChat;

            return;
        }

        // A message shown directly clears any stored one, so CheckChatMsgOutsideReward will not
        // show an older message later.
        chatMsgOutsideRewardTime = -1;
        chatMsgOutsideReward = null;

        ChatManager.ChatCategories Cat = (ChatManager.ChatCategories)kChat.message_category;
        ChatManager.ChatIDs ID = (ChatManager.ChatIDs)kChat.message_type;
        UIRoot.Instance.RewardPage.chatMenu.ShowChat(global::GameManager.PlayerRole.Opponent, ID);
    }

    public void CheckChatMsgOutsideReward()
    {
        if (chatMsgOutsideRewardTime > 0)
        {
            // The stored message is shown only if less than kPingInterval has passed; with a
            // stored time of 100 and an interval of 5, a check at 103 shows it and a check at 106
            // drops it. In both cases it is cleared afterwards.
            if (PluginsUtils.GetNativeRealtimeSinceStartup() - chatMsgOutsideRewardTime < kPingInterval)
            {
                ChatManager.ChatCategories Cat = (ChatManager.ChatCategories)chatMsgOutsideReward.message_category;
                ChatManager.ChatIDs ID = (ChatManager.ChatIDs)chatMsgOutsideReward.message_type;
                UIRoot.Instance.RewardPage.chatMenu.ShowChat(global::GameManager.PlayerRole.Opponent, ID);
            }

            chatMsgOutsideRewardTime = -1;
            chatMsgOutsideReward = null;
        }
    }

    public soccer.vector GetPBVector(Vector3 data)
    {
        soccer.vector vectorInfo = new soccer.vector();
        // Each component goes through ConvertFloatToDouble, so NaN becomes 0.
        vectorInfo.x = ConvertFloatToDouble(data.x);
        vectorInfo.y = ConvertFloatToDouble(data.y);
        vectorInfo.z = ConvertFloatToDouble(data.z);

        return vectorInfo;
    }

    public soccer.vector GetPBVector(Vector2 data)
    {
        soccer.vector vectorInfo = new soccer.vector();
        vectorInfo.x = ConvertFloatToDouble(data.x);
        vectorInfo.y = ConvertFloatToDouble(data.y);
        // A 2D vector is sent with z set to 0.
        vectorInfo.z = ConvertFloatToDouble(0);

        return vectorInfo;
    }

    public double FloatToDoublePBClamped(float value, double defaultValue = 0)
    {
        double res = defaultValue;
        // Negative values become 0, and +infinity is clamped to float.MaxValue. Mathf.Clamp lets
        // NaN through, and the check below turns it into defaultValue; for example -3.5 gives 0.
        res = Mathf.Clamp(value, 0, float.MaxValue);//avoid negative values
        if (double.IsNaN(res) || double.IsInfinity(res))
        {
            res = defaultValue;
        }
        return res;
    }


    public double ConvertFloatToDouble(float data)
    {
        double res = Convert.ToDouble(data);
        // Only NaN is replaced with 0; infinities are returned as they are.
        if (double.IsNaN(res))
            return 0; //avoid NaN values

        return res;
    }

    public void SendStartShotAnimation()
    {
        // Sent only while a multiplayer match is playing, together with the last raw RTT.
        if (IsMultiplayerMatchPlaying())
        {
            soccer.req req = new soccer.req();
            req.type = soccer.req.type_enum.START_SHOT_ANIMATION_REQUEST;
            req.rtt_data = lastRTT_Raw;
            SendRequest(req, false, false);
        }
    }

    public void SendShotTaken
        (Soccer.Player.PlayerShots.ShotData data, float time,
        float inputLag, float timeMultiplier, int animId)
    {
        // Cleared on every call, even when the shot is not sent.
        shotOutcomeAlreadySent = false;
        // Nothing is sent outside a multiplayer match, or while results are awaited.
        if (IsMultiplayerMatchPlaying() && !waitingForResults)
        {
            soccer.shot_taken shot = new soccer.shot_taken();
            shot.player_id = PlayerData.Instance.userData.id;
            shot.animation_id = animId;
            shot.start = GetPBVector(data.start);
            shot.target = GetPBVector(data.target);
            shot.lateral_force = GetPBVector(data.lateralForce);

            shot.flyingTime = data.flyingTime;

            shot.exitAngle = data.exitAngle;
            shot.strength = data.strength;

            shot.directShot = data.directShot;
            // The distance is converted with ConvertServerDistance before it is sent.
            shot.distance = Soccer.Soccer.ConvertServerDistance(data.distance);
            shot.position_index = data.positionIndex;
            shot.final_target = GetPBVector(data.finalTarget);
            shot.timestamp = time;
            shot.input_lag = inputLag;
            shot.time_multiplier = timeMultiplier;
            // The thunder and gold ball bonuses are sent as fireball and luckyball flags.
            shot.fireball_active = Manager<Soccer.GameplayManager>.Get().GetStateData().ballBonus.thunderBonus;
            shot.luckyball_active = Manager<Soccer.GameplayManager>.Get().GetStateData().ballBonus.goldBonus;
            shot.speed = data.speed;
            shot.compute_hit_wall = data.willHitWall;

            //extra info data:
            Soccer.Player.PlayerInputs.TouchData lastTouch = Manager<Soccer.GameplayManager>.Get().GetStateData().playerInputs.lastTouch;
            // Touch values from the last input are added; durations, speeds and lengths are
            // clamped so negative or NaN values are sent as 0.
            shot.input_start_pos = GetPBVector(lastTouch.startPostion);
            shot.input_end_pos = GetPBVector(lastTouch.endPosition);
            shot.input_duration = FloatToDoublePBClamped(lastTouch.duration, 0);
            shot.input_speed = FloatToDoublePBClamped(lastTouch.speed, 0);
            shot.input_length = FloatToDoublePBClamped(lastTouch.length, 0);
            shot.lateral_input = FloatToDoublePBClamped(lastTouch.lateralInput, 0);

            // Screen and aiming values come from the last stored referee data.
            var lastRefAdditionalData = Soccer.RefereeAdditionalData.LastRefereeAdditionalData;
            shot.screen_size = GetPBVector(lastRefAdditionalData.screenSize);
            shot.screen_inches = FloatToDoublePBClamped(lastRefAdditionalData.screenInches, 0);
            shot.adjust_y_val = FloatToDoublePBClamped(lastRefAdditionalData.adjustYval, 0);
            shot.screen_to_units = FloatToDoublePBClamped(lastRefAdditionalData.screenToUnits, 0);
            shot.last_destination = GetPBVector(lastRefAdditionalData.lastDestination);
            shot.game_type = (int)lastRefAdditionalData.gameType;
            shot.ball_id = lastRefAdditionalData.ballId;
            shot.ball_level = lastRefAdditionalData.ballLevel;

            shot.auto_aim_offset = GetPBVector(lastRefAdditionalData.autoAimOffset);
            // myResult carries the same final target as final_target.
            shot.myResult = GetPBVector(data.finalTarget);

            soccer.req req = new soccer.req();
            req.type = soccer.req.type_enum.SHOT_TAKEN;
            req.shot_taken_data = shot;
            req.rtt_data = lastRTT_Raw;
            SendRequest(req, false, false);
        }

    }

    public void DebugMessageReceived(string message)
    {
    }
}
