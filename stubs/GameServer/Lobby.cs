// Stands in for the game server's logic: accounts and sessions, the match queue, matches between two
// clients (or a bot match after a wait), relayed turns and shots, and results.
using System;
using System.Collections.Generic;
using System.Threading;

namespace GameServerStandIn
{
    public sealed partial class UserAccount
    {
        public string Id = Guid.NewGuid().ToString();
        public string Token = Guid.NewGuid().ToString("N");
        public string DisplayName;
        public int Level = 1;
        public int Xp;
        public long Coins = 1000;
        public long Bucks = 10;
        public int GamesPlayed;
        public int GamesWon;
        public soccer.create_session.realm_enum Realm;
        public soccer.shop_card Deal;
        public Dictionary<int, int> Products = new Dictionary<int, int>();
        public long Winnings;
        public TimedBagSlot[] TimedBags = new TimedBagSlot[4];
        public bool UpgradeBonusPaid;
        public string Country;
        public EventProgress Event;
        public bool WalletToTell;
        public int TutorialState;
        public List<int> TutorialDone = new List<int>();
        public soccer.player_customization Customization = new soccer.player_customization();
        public soccer.player_customization BackWriting = new soccer.player_customization();
    }

    public sealed class QueueEntry
    {
        public ClientSession Session;
        public soccer.enter_game_queue_request Request;
        public DateTime Since;
    }

    public sealed partial class Lobby
    {
        private readonly ServerSettings settings;
        private readonly object sync = new object();
        private readonly Dictionary<string, UserAccount> accountsByToken = new Dictionary<string, UserAccount>();
        private readonly Dictionary<string, UserAccount> accountsById = new Dictionary<string, UserAccount>();
        private readonly List<QueueEntry> queue = new List<QueueEntry>();
        private readonly List<Match> matches = new List<Match>();
        private readonly Random random = new Random();
        private Timer timer;
        private int guestCounter;
        private ulong sessionCounter;

        public Lobby(ServerSettings settings)
        {
            this.settings = settings;
        }

        public ServerSettings Settings
        {
            get { return settings; }
        }

        public void Start()
        {
            timer = new Timer(_ => Tick(), null, 100, 100);
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        public static ulong Now()
        {
            return (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public void Handle(ClientSession session, soccer.req request)
        {
            lock (sync)
            {
                if (session.User == null && request.type != soccer.req.type_enum.session_token_request)
                {
                    return;
                }
                switch (request.type)
                {
                    case soccer.req.type_enum.session_token_request:
                        Login(session, request.create_session_data);
                        break;
                    case soccer.req.type_enum.USER_INFO_REQUEST:
                        SendUserInfo(session, request.user_info_request_data);
                        break;
                    case soccer.req.type_enum.PING_REQUEST:
                        Pong(session, request);
                        break;
                    case soccer.req.type_enum.ENTER_GAME_QUEUE_REQUEST when request.enter_game_queue_request_data != null && request.enter_game_queue_request_data.is_challenge:
                        EnterChallenge(session, request.enter_game_queue_request_data);
                        break;
                    case soccer.req.type_enum.ENTER_GAME_QUEUE_REQUEST:
                        EnterQueue(session, request.enter_game_queue_request_data);
                        break;
                    case soccer.req.type_enum.LEAVE_GAME_QUEUE_REQUEST:
                        queue.RemoveAll(e => e.Session == session);
                        challengeQueue.RemoveAll(e => e.Session == session);
                        break;
                    case soccer.req.type_enum.GET_FRIENDS_REQUEST:
                        SendFriends(session, request.add_friend_data);
                        break;
                    case soccer.req.type_enum.match_request when request.match_request_data != null && !request.match_request_data.is_rematch:
                        Challenge(session, request.match_request_data);
                        break;
                    case soccer.req.type_enum.match_request_declined when request.match_request_declined_data != null && !request.match_request_declined_data.is_rematch:
                        DeclineChallenge(session, request.match_request_declined_data);
                        break;
                    case soccer.req.type_enum.match_request when request.match_request_data != null:
                        Rematch(session);
                        break;
                    case soccer.req.type_enum.match_request_declined when request.match_request_declined_data != null:
                        DeclineRematch(session);
                        break;
                    case soccer.req.type_enum.gift_action_request:
                        GiftAction(session, request.gift_action_request_data);
                        break;
                    case soccer.req.type_enum.BOT_MATCH_END_REQUEST:
                        BotMatchEnd(session, request.bot_match_end_data);
                        break;
                    case soccer.req.type_enum.CAREER_SP_END_REQUEST:
                        Career.StageEnded(settings, session, request.career_sp_end_data);
                        break;
                    case soccer.req.type_enum.SEND_CHAT_MESSAGE_REQUEST:
                        Chat(session, request.chat_message_data);
                        break;
                    case soccer.req.type_enum.OPAQUE_CONTENT_PURCHASE_REQUEST:
                        if (request.purchase_other_data != null && request.purchase_other_data.product_id == "deal_common")
                        {
                            BuyDeal(session, request.purchase_other_data);
                        }
                        else
                        {
                            Shop.UpgradeBall(settings, session, request.purchase_other_data);
                        }
                        break;
                    case soccer.req.type_enum.BAG_REQUEST:
                        Shop.BuyBag(settings, session, request.bag_request_data);
                        break;
                    case soccer.req.type_enum.MINIGAME_RESULT_REQUEST:
                        LuckyShot.Result(session, request.minigame_result_data);
                        break;
                    case soccer.req.type_enum.LUCKY_SHOT_UPDATE_REQUEST:
                        LuckyShot.SendStatus(session);
                        break;
                    case soccer.req.type_enum.START_TIMED_BAG_FOR_SLOT_REQUEST:
                        TimedBags.Start(settings, session, request.start_timed_bag_for_slot_request_data);
                        break;
                    case soccer.req.type_enum.OPEN_TIMED_BAG_FOR_SLOT_REQUEST:
                        TimedBags.OpenReady(settings, session, request.open_timed_bag_for_slot_request_data);
                        break;
                    case soccer.req.type_enum.OPEN_TIMED_BAG_FOR_PRODUCT_REQUEST:
                        TimedBags.OpenNow(settings, session, request.open_timed_bag_for_product_request_data);
                        break;
                    case soccer.req.type_enum.SPIN_REQUEST:
                        Spin.Request(settings, session);
                        break;
                    case soccer.req.type_enum.COLLECT_FREE_COINS_REQUEST:
                        FreeCoins.Collect(settings, session);
                        break;
                    case soccer.req.type_enum.VIDEO_ADS_TOKEN_REQUEST:
                        FreeCoins.VideoToken(settings, session);
                        break;
                    case soccer.req.type_enum.VIDEO_ADS_END_REQUEST:
                        FreeCoins.VideoEnd(settings, session);
                        break;
                    case soccer.req.type_enum.SPECIAL_EVENT_STATUS_REQUEST:
                        SpecialEvents.SendStatus(settings, session);
                        break;
                    case soccer.req.type_enum.SEASONAL_ENTRY_REQUEST:
                        SpecialEvents.Enter(settings, session);
                        break;
                    case soccer.req.type_enum.SEASONAL_WINNER_REQUEST:
                        SpecialEvents.Award(settings, session);
                        break;
                    case soccer.req.type_enum.SEASONAL_LEADERBOARD_REQUEST:
                        SpecialEvents.Leaderboard(settings, session, accountsById.Values);
                        break;
                    case soccer.req.type_enum.LEADERBOARD_REQUEST:
                        Leaderboards.Send(session, accountsById.Values, FriendsOf(session.User));
                        break;
                    case soccer.req.type_enum.SET_CUSTOMISATION_REQUEST:
                        SetSlot(session.User.Customization, request.equipped_items_slot, request.equipped_items_data);
                        break;
                    case soccer.req.type_enum.SET_PLAYER_BACKWRITING_REQUEST:
                        SetSlot(session.User.BackWriting, request.equipped_items_slot, request.equipped_items_data);
                        break;
                    default:
                        if (session.Match != null)
                        {
                            session.Match.Handle(session, request);
                        }
                        break;
                }
            }
        }

        public void OnSessionClosed(ClientSession session)
        {
            lock (sync)
            {
                queue.RemoveAll(e => e.Session == session);
                challengeQueue.RemoveAll(e => e.Session == session);
                if (session.Match != null)
                {
                    session.Match.Leave(session);
                }
            }
        }

        private void Login(ClientSession session, soccer.create_session data)
        {
            UserAccount account = null;
            string token = data != null ? data.authentication_token : null;
            if (!string.IsNullOrEmpty(token))
            {
                accountsByToken.TryGetValue(token, out account);
            }
            if (account == null && data != null && data.realm == soccer.create_session.realm_enum.FACEBOOK)
            {
                account = FacebookAccount(token);
            }
            if (account == null)
            {
                account = new UserAccount();
                if (!string.IsNullOrEmpty(token))
                {
                    account.Token = token;
                }
                guestCounter++;
                account.DisplayName = "Guest_" + guestCounter;
                account.Realm = data != null ? data.realm : soccer.create_session.realm_enum.GUEST;
                SetUpNewAccount(account);
                accountsByToken[account.Token] = account;
                accountsById[account.Id] = account;
            }
            session.User = account;
            session.SessionId = ++sessionCounter;
            Console.WriteLine("GameServer: " + account.DisplayName + " logged in (" + account.Id + ")");

            soccer.session_state state = new soccer.session_state();
            state.user_id = account.Id;
            state.session_id = session.SessionId;
            state.authentication_token = account.Token;
            state.user_display_name = account.DisplayName;
            state.user_level = account.Level;
            state.user_xp = account.Xp;
            SpecialEvents.Results(settings, account, state);
            state.user_coins = (ulong)account.Coins;
            state.user_bucks = (ulong)account.Bucks;
            state.server_timestamp = Now();
            state.secs_until_next_free_bonus_spin = Spin.SessionSeconds(account);
            state.free_coins_bonus = FreeCoins.Bonus(account);
            SessionSettings(state, account);
            state.user_timed_bags.AddRange(TimedBags.Slots(account));
            state.country_code = account.Country;
            soccer.cup_event_status_data eventStatus = SpecialEvents.Status(settings, account);
            if (eventStatus != null)
            {
                state.cup_event_status_list.Add(new soccer.cup_event_wrapped_data { cup_event_type = "current", cup_event_status = eventStatus });
                state.cup_event_visibility = new soccer.cup_event_visible_data { visible_chapter_id = eventStatus.current_chapter_id, secs_to_end_visibility = eventStatus.secs_to_end_session };
            }
            state.shop_card_data = new soccer.shop_cards { seconds_remaining = 86400f };
            state.shop_card_data.cards.Add(account.Deal);
            foreach (KeyValuePair<int, int> product in account.Products)
            {
                state.products.Add(new soccer.product_info { id = product.Key, quantity = product.Value });
            }
            state.tutorial_data = new soccer.tutorial_shown { index = account.TutorialState };
            state.tutorial_data.completed_states.AddRange(account.TutorialDone);
            state.player_customization = account.Customization;
            state.player_back_writing = account.BackWriting;
            state.lucky_shot_status = LuckyShot.Status(account);
            state.career_status = Career.Status(account);

            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.session_state_data;
            response.session_state_data = state;
            session.Send(response);

            soccer.req time = new soccer.req();
            time.type = soccer.req.type_enum.server_time_response;
            time.server_timestamp = Now();
            session.Send(time);
            SignedIn(session);
        }

        /// <summary>What the server's settings switch on for every session.</summary>
        private void SessionSettings(soccer.session_state state, UserAccount account)
        {
            state.rate_it_enabled = settings.RateItEnabled;
            state.is_client_update_available = settings.ClientUpdateAvailable;
            if (settings.UpgradeBonus > 0 && !account.UpgradeBonusPaid)
            {
                account.UpgradeBonusPaid = true;
                account.Bucks += settings.UpgradeBonus;
                state.user_bucks = (ulong)account.Bucks;
                state.upgrade_bonus = new soccer.user_info_update { type = soccer.user_info_update.type_enum.CURRENCY_TYPE_HARD, delta_amount = settings.UpgradeBonus };
            }
            foreach (KeyValuePair<string, string> test in settings.AbTests)
            {
                state.user_abtests.Add(new soccer.ab_test_info { name = test.Key, group = test.Value });
            }
            if (settings.VideoAds || settings.Interstitials)
            {
                state.video_ads_status = new soccer.video_ads { video_ads_enabled = settings.VideoAds, interstitials_enabled = settings.Interstitials };
            }
            state.daily_bonus_quantity = settings.DailyBonus;
        }

        private void SendUserInfo(ClientSession session, string userId)
        {
            UserAccount account;
            if (string.IsNullOrEmpty(userId) || !accountsById.TryGetValue(userId, out account))
            {
                account = session.User;
            }
            soccer.user_info_result info = new soccer.user_info_result();
            info.user_data = new soccer.user_data();
            info.user_data.user_id = account.Id;
            info.user_data.display_name = account.DisplayName;
            info.user_data.level = account.Level;
            info.user_data.xp = account.Xp;
            info.user_data.games_played = account.GamesPlayed;
            info.user_data.games_won = account.GamesWon;
            info.user_data.total_winnings = (ulong)account.Winnings;
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.user_info_response;
            response.user_info_response_data = info;
            response.user_info_request_data = account.Id;
            session.Send(response);
            if (account == session.User && account.WalletToTell)
            {
                account.WalletToTell = false;
                Shop.Wallet(session, false, 0);
            }
        }

        private void Pong(ClientSession session, soccer.req request)
        {
            session.LastRtt = request.rtt_data;
            soccer.pang pang = new soccer.pang();
            if (request.ping_data != null)
            {
                pang.timestamp = request.ping_data.timestamp;
            }
            ClientSession opponent = session.Match != null ? session.Match.Opponent(session) : null;
            pang.opponent_rtt = opponent != null ? opponent.LastRtt : 0;
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.ping_response;
            response.pang_data = pang;
            session.Send(response);
        }

        private void EnterQueue(ClientSession session, soccer.enter_game_queue_request data)
        {
            queue.RemoveAll(e => e.Session == session);
            soccer.enter_game_queue_result result = new soccer.enter_game_queue_result();
            result.result = soccer.enter_game_queue_result.result_enum.SUCCESS;
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.enter_game_queue_response;
            response.enter_game_queue_response_data = result;
            session.Send(response);

            if (data != null && data.game_type == soccer.enter_game_queue_request.game_type_enum.FORCE_BOT)
            {
                StartBotMatch(new QueueEntry { Session = session, Request = data, Since = DateTime.UtcNow });
                return;
            }
            int tier = data != null ? data.tier_id : 0;
            // An event stage's entry (a career stage's, -1 for a tier match) is paired only with one of the same stage.
            int stage = data != null ? data.last_career_stage : -1;
            QueueEntry waiting = queue.Find(e => e.Session.IsOpen && (e.Request != null ? e.Request.tier_id : 0) == tier
                && (e.Request != null ? e.Request.last_career_stage : -1) == stage);
            if (waiting != null)
            {
                queue.Remove(waiting);
                Match match = new Match(this, waiting.Session, waiting.Request, session, data, random.Next(1, int.MaxValue));
                matches.Add(match);
                match.Begin();
                return;
            }
            queue.Add(new QueueEntry { Session = session, Request = data, Since = DateTime.UtcNow });
        }

        private void StartBotMatch(QueueEntry entry)
        {
            soccer.bot_match_start start = new soccer.bot_match_start();
            start.match_id = Guid.NewGuid().ToString();
            string[] levels = { "easy", "medium", "hard" };
            start.type = levels[random.Next(levels.Length)];
            start.weather_condition = settings.Weathers[random.Next(settings.Weathers.Length)];
            start.position_pattern = random.Next(0, 2);
            start.motivation = "queue_timeout";
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.bot_match_start_response;
            response.bot_match_start_data = start;
            entry.Session.Send(response);
            Console.WriteLine("GameServer: bot match for " + entry.Session.User.DisplayName + " (" + start.type + ")");
        }

        private void BotMatchEnd(ClientSession session, soccer.bot_match_end data)
        {
            if (data == null)
            {
                return;
            }
            // Every end tells of the timed bag, none when not won: the game keeps the last answer's bag otherwise.
            soccer.bot_match_reward reward = new soccer.bot_match_reward();
            reward.timed_bag_info = data.player_wins > 0 && !data.quit_requested ? TimedBags.Award(settings, session.User, data.tier_id) : new soccer.timed_bag_info();
            bool eventMatch = SpecialEvents.MatchEnded(settings, session, data.career_stage, data.player_wins > 0 && !data.quit_requested);
            long coins = data.player_wins > 0 && !data.quit_requested && !eventMatch ? data.pot : 0;
            int fee = 0;
            if (!eventMatch)
            {
                settings.TierFees.TryGetValue(data.tier_id, out fee);
            }
            session.User.Coins += coins - fee;
            session.User.Winnings += coins;
            session.User.Xp += data.player_wins > 0 && !data.quit_requested ? settings.Rule(data.tier_id).XpWin : settings.Rule(data.tier_id).XpLose;
            session.User.GamesPlayed++;
            if (data.player_wins > 0)
            {
                session.User.GamesWon++;
            }
            if (!data.quit_requested)
            {
                AdvanceTutorial(session.User);
            }
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.bot_match_reward_response;
            response.bot_match_reward_data = reward;
            session.Send(response);

            soccer.user_info_update update = new soccer.user_info_update();
            update.type = soccer.user_info_update.type_enum.SOFT_CURRENCY;
            update.delta_amount = (int)coins - fee;
            update.final_amount = (int)session.User.Coins;
            soccer.req wallet = new soccer.req();
            wallet.type = soccer.req.type_enum.user_info_update;
            wallet.user_info_update_data.Add(update);
            wallet.user_info_update_data.Add(Experience(session.User));
            session.Send(wallet);
            Console.WriteLine("GameServer: bot match ended for " + session.User.DisplayName + ", " + data.player_points + "-" + data.opponent_points + ", xp " + session.User.Xp + ", coins " + session.User.Coins);
        }

        /// <summary>The account's new xp total, as a match's end tells it.</summary>
        public static soccer.user_info_update Experience(UserAccount account)
        {
            return new soccer.user_info_update { type = soccer.user_info_update.type_enum.EXPERIENCE, final_amount = account.Xp };
        }

        /// <summary>What a new account starts with: the starting products, equipment and tutorial state, the deal and the country.</summary>
        private void SetUpNewAccount(UserAccount account)
        {
            account.Level = settings.NewAccountLevel;
            account.Products = new Dictionary<int, int>(settings.StartingProducts);
            account.Deal = NewDeal(settings.DealBallId);
            account.Country = settings.Country;
            StartTutorial(account);
            foreach (KeyValuePair<int, string> slot in settings.StartingEquipment)
            {
                SetSlot(account.Customization, slot.Key, slot.Value);
            }
            EquipFirstBall(account);
        }

        private void StartTutorial(UserAccount account)
        {
            account.TutorialState = settings.NewAccountTutorialState;
            for (int i = 0; i < Math.Min(account.TutorialState, settings.TutorialStates); i++)
            {
                account.TutorialDone.Add(i);
            }
        }

        /// <summary>A finished bot match during the tutorial ends its next match state and the states before it (the
        /// last match all of them); the account goes on at the first state not done, past the last once all are.</summary>
        private void AdvanceTutorial(UserAccount account)
        {
            if (account.TutorialState >= settings.TutorialStates)
            {
                return;
            }
            int[] matches = Array.FindAll(settings.TutorialMatchStates, s => !account.TutorialDone.Contains(s));
            int end = matches.Length > 1 ? matches[0] : settings.TutorialStates - 1;
            for (int i = 0; i <= end; i++)
            {
                if (!account.TutorialDone.Contains(i))
                {
                    account.TutorialDone.Add(i);
                }
            }
            account.TutorialState = 0;
            while (account.TutorialDone.Contains(account.TutorialState))
            {
                account.TutorialState++;
            }
            Console.WriteLine("GameServer: " + account.DisplayName + " goes on in the tutorial at state " + account.TutorialState);
        }

        /// <summary>A new account's customization: the first of the balls it owns (products 5000-5999, as the game
        /// numbers its balls) in the balls' slot.</summary>
        private static void EquipFirstBall(UserAccount account)
        {
            foreach (int id in new SortedSet<int>(account.Products.Keys))
            {
                if (id >= 5000 && id < 6000 && account.Products[id] > 0)
                {
                    SetSlot(account.Customization, 1, id.ToString());
                    return;
                }
            }
        }

        private static void SetSlot(soccer.player_customization customization, int slot, string items)
        {
            customization.equipped_items.RemoveAll(i => i.slot_id == slot);
            customization.equipped_items.Add(new soccer.customization_info { slot_id = slot, equipped_items = items });
        }

        /// <summary>The deal every account is offered: three buys of three cards of the ball, at 150 coins, 5 cash, then 900 coins.</summary>
        public static soccer.shop_card NewDeal(int ballId)
        {
            soccer.shop_card card = new soccer.shop_card { id = ballId, quantity = 3, remaining = 3, max_buyable = 3 };
            card.prizes.AddRange(new[] { 150, 5, 900 });
            card.currencies.AddRange(new[] { "coins", "cash", "coins" });
            return card;
        }

        /// <summary>A purchase of the deal card (sent as "deal_common"): charged at the card's current price if the
        /// wallet holds it, answered with the wallet's new total and the card's item; otherwise nothing changes.</summary>
        private void BuyDeal(ClientSession session, soccer.purchase_other data)
        {
            UserAccount account = session.User;
            soccer.shop_card deal = account.Deal;
            if (data == null || data.product_id != "deal_common" || deal.remaining <= 0)
            {
                return;
            }
            int bought = deal.max_buyable - deal.remaining;
            int price = deal.prizes[Math.Min(bought, deal.prizes.Count - 1)];
            bool cash = deal.currencies[Math.Min(bought, deal.currencies.Count - 1)] == "cash";
            if ((cash ? account.Bucks : account.Coins) < price)
            {
                Console.WriteLine("GameServer: " + account.DisplayName + " cannot pay " + data.product_id + " (" + price + (cash ? " cash" : " coins") + ", holds " + account.Coins + " coins, " + account.Bucks + " cash)");
                return;
            }
            if (cash)
            {
                account.Bucks -= price;
            }
            else
            {
                account.Coins -= price;
            }
            deal.remaining--;
            int owned;
            account.Products.TryGetValue(settings.DealCardId, out owned);
            account.Products[settings.DealCardId] = owned + deal.quantity;

            soccer.purchase_product_result result = new soccer.purchase_product_result();
            result.purchase_id = data.product_id;
            result.result = soccer.purchase_product_result.result_enum.OK;
            result.product_updates.Add(new soccer.user_info_update
            {
                type = cash ? soccer.user_info_update.type_enum.CURRENCY_TYPE_HARD : soccer.user_info_update.type_enum.CURRENCY_TYPE_SOFT,
                product_id = cash ? 8001 : 8000,
                delta_amount = -price,
                final_amount = (int)(cash ? account.Bucks : account.Coins),
            });
            result.product_updates.Add(new soccer.user_info_update
            {
                type = soccer.user_info_update.type_enum.ADD_ITEM,
                product_id = settings.DealCardId,
                delta_amount = deal.quantity,
                final_amount = deal.quantity,
            });
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.purchase_product_response;
            response.purchase_product_response_data = result;
            session.Send(response);
        }

        private void Chat(ClientSession session, soccer.chat_message data)
        {
            Match match = session.Match ?? session.Ended;
            ClientSession opponent = match != null ? match.Opponent(session) : null;
            if (opponent == null || data == null)
            {
                return;
            }
            soccer.chat_message_notification notification = new soccer.chat_message_notification();
            notification.user_id_from = session.User.Id;
            notification.message_category = data.message_category;
            notification.message_type = data.message_type;
            soccer.req message = new soccer.req();
            message.type = soccer.req.type_enum.chat_message_notification;
            message.chat_message_notification_data = notification;
            opponent.Send(message);
        }

        public void OnMatchOver(Match match)
        {
            matches.Remove(match);
        }

        /// <summary>Skipped while the lobby is busy: ticks waiting for it would hold the thread pool its sends need.</summary>
        private void Tick()
        {
            if (!Monitor.TryEnter(sync))
            {
                return;
            }
            try
            {
                DateTime now = DateTime.UtcNow;
                for (int i = queue.Count - 1; i >= 0; i--)
                {
                    QueueEntry entry = queue[i];
                    if (!entry.Session.IsOpen)
                    {
                        queue.RemoveAt(i);
                    }
                    else if ((now - entry.Since).TotalSeconds >= settings.BotWaitSeconds)
                    {
                        queue.RemoveAt(i);
                        StartBotMatch(entry);
                    }
                }
                foreach (Match match in matches.ToArray())
                {
                    match.Tick(now);
                }
                Spin.Due(online.Values, now);
            }
            finally
            {
                Monitor.Exit(sync);
            }
        }
    }
}
