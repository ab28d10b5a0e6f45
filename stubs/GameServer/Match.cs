// Stands in for the game server's match room: two clients of one tier, turns and shots relayed between them, the
// score kept by the tier's rules, and the result sent to both, their wallets paid (an event stage's match counts
// for the player's event run instead).
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
    public sealed class Match
    {
        private readonly Lobby lobby;
        private readonly ClientSession[] players = new ClientSession[2];
        private readonly soccer.enter_game_queue_request[] requests = new soccer.enter_game_queue_request[2];
        private readonly int[] scores = new int[2];
        private readonly int[] shots = new int[2];
        private readonly bool[] turnEnded = new bool[2];
        private readonly bool[] ready = new bool[2];
        private readonly int seed;
        private readonly int tier;
        private readonly ServerSettings.TierRule rule;
        private readonly bool[] shotPending = new bool[2];
        private readonly bool[] eventMatch = new bool[2];
        private bool extraTime;
        private DateTime endAt = DateTime.MaxValue;
        private int attacker;
        private bool started;
        private bool over;
        private DateTime startAt;
        private DateTime turnDeadline = DateTime.MaxValue;

        public Match(Lobby lobby, ClientSession first, soccer.enter_game_queue_request firstRequest,
            ClientSession second, soccer.enter_game_queue_request secondRequest, int seed)
        {
            this.lobby = lobby;
            players[0] = first;
            players[1] = second;
            requests[0] = firstRequest;
            requests[1] = secondRequest;
            tier = firstRequest != null ? firstRequest.tier_id : 0;
            rule = lobby.Settings.Rule(tier);
            this.seed = seed;
        }

        /// <summary>A new match between the same two players on the same tier.</summary>
        public Match Rematch(int newSeed)
        {
            return new Match(lobby, players[0], requests[0], players[1], requests[1], newSeed);
        }

        public int Score(int player)
        {
            return scores[player];
        }

        public ClientSession Opponent(ClientSession session)
        {
            return players[0] == session ? players[1] : players[0];
        }

        private int IndexOf(ClientSession session)
        {
            return players[0] == session ? 0 : 1;
        }

        public void Begin()
        {
            players[0].Match = this;
            players[1].Match = this;
            int fee;
            lobby.Settings.TierFees.TryGetValue(tier, out fee);
            for (int i = 0; i < 2; i++)
            {
                eventMatch[i] = requests[i] != null && SpecialEvents.Counts(lobby.Settings, players[i].User, requests[i].last_career_stage);
                players[i].User.Coins -= eventMatch[i] ? 0 : fee;
                ClientSession other = players[1 - i];
                soccer.game_starting starting = new soccer.game_starting();
                starting.user_id = i;
                starting.random_seed = seed;
                starting.opponent_id = other.User.Id;
                starting.opponent_display_name = other.User.DisplayName;
                starting.opponent_level = other.User.Level;
                starting.opponent_client_version = "100";
                starting.match_duration = rule.Duration;
                starting.position_pattern = seed % 2;
                starting.game_metadata = new soccer.game_metadata();
                starting.game_metadata.weather_condition = lobby.Settings.Weathers[seed % lobby.Settings.Weathers.Length];
                starting.game_metadata.tier_id = tier;
                starting.opponent_customization = other.User.Customization;
                starting.opponent_back_writing = other.User.BackWriting;
                soccer.req message = new soccer.req();
                message.type = soccer.req.type_enum.game_starting;
                message.game_starting_data = starting;
                players[i].Send(message);
            }
            startAt = DateTime.UtcNow.AddSeconds(lobby.Settings.MatchStartDelaySeconds);
            Console.WriteLine("GameServer: match " + players[0].User.DisplayName + " vs " + players[1].User.DisplayName);
        }

        private void SendStarted()
        {
            started = true;
            attacker = 0;
            for (int i = 0; i < 2; i++)
            {
                soccer.game_started data = new soccer.game_started();
                data.starting_player_id = players[0].User.Id;
                data.countdown = 3;
                data.turn_timeout = lobby.Settings.TurnTimeoutMs;
                data.server_timestamp = Lobby.Now();
                data.opponent_rtt = (int)players[1 - i].LastRtt;
                soccer.req message = new soccer.req();
                message.type = soccer.req.type_enum.game_started;
                message.game_started_data = data;
                players[i].Send(message);
            }
            if (!rule.Race)
            {
                turnDeadline = DateTime.UtcNow.AddMilliseconds(lobby.Settings.TurnTimeoutMs + 3000 + 5000);
            }
            endAt = DateTime.UtcNow.AddSeconds(3 + rule.Duration);
        }

        public void Handle(ClientSession session, soccer.req request)
        {
            if (over)
            {
                return;
            }
            int index = IndexOf(session);
            ClientSession other = players[1 - index];
            switch (request.type)
            {
                case soccer.req.type_enum.match_routine_ready:
                    ready[index] = true;
                    if (!started && ready[0] && ready[1])
                    {
                        SendStarted();
                    }
                    break;
                case soccer.req.type_enum.SHOT_TAKEN:
                {
                    shotPending[index] = true;
                    soccer.req relay = new soccer.req();
                    relay.type = soccer.req.type_enum.shot_taken;
                    relay.shot_taken_data = request.shot_taken_data;
                    relay.rtt_data = request.rtt_data;
                    other.Send(relay);
                    break;
                }
                case soccer.req.type_enum.shot_outcome:
                {
                    // In a race each side's own shot scores when it hits a target; the outcome the other side sends
                    // of the same shot comes after it.
                    if (rule.Race && shotPending[index] && request.shot_outcome_data != null)
                    {
                        shotPending[index] = false;
                        if (request.shot_outcome_data.scoring_player_id == "1")
                        {
                            scores[index]++;
                        }
                    }
                    soccer.req relay = new soccer.req();
                    relay.type = soccer.req.type_enum.shot_outcome;
                    relay.shot_outcome_data = request.shot_outcome_data;
                    relay.rtt_data = request.rtt_data;
                    other.Send(relay);
                    break;
                }
                case soccer.req.type_enum.TURN_END:
                    OnTurnEnd(index, request.turn_end_data);
                    break;
                case soccer.req.type_enum.END_GAME:
                    Leave(session);
                    break;
            }
        }

        private void OnTurnEnd(int index, soccer.turn_end data)
        {
            if (!started || rule.Race)
            {
                return;
            }
            // The keeper's side, where the dive is played, tells whether the kick went in.
            if (index != attacker && data != null && data.type == soccer.turn_end.turn_end_type.ANNOUNCE && !turnEnded[index])
            {
                scores[attacker]++;
            }
            turnEnded[index] = true;
            if (index == attacker && data != null && data.type == soccer.turn_end.turn_end_type.TIMEOUT && !turnEnded[1 - index])
            {
                // No kick comes: the keeper's side is told so and ends the turn too.
                soccer.req timeout = new soccer.req();
                timeout.type = soccer.req.type_enum.turn_time_out;
                timeout.turn_timeout_data = new soccer.turn_timeout { player_id = players[index].User.Id };
                players[1 - index].Send(timeout);
            }
            if (turnEnded[0] && turnEnded[1])
            {
                NextTurn();
            }
        }

        private void NextTurn()
        {
            shots[attacker]++;
            turnEnded[0] = false;
            turnEnded[1] = false;
            if (IsDecided())
            {
                End();
                return;
            }
            attacker = 1 - attacker;
            for (int i = 0; i < 2; i++)
            {
                soccer.turn_start data = new soccer.turn_start();
                data.swap_roles = true;
                data.turn_timeout = lobby.Settings.TurnTimeoutMs;
                data.player_points = scores[i];
                data.opponent_points = scores[1 - i];
                soccer.req message = new soccer.req();
                message.type = soccer.req.type_enum.turn_start;
                message.turn_start_data = data;
                message.rtt_data = players[1 - i].LastRtt;
                players[i].Send(message);
            }
            turnDeadline = DateTime.UtcNow.AddMilliseconds(lobby.Settings.TurnTimeoutMs + 5000);
        }

        /// <summary>
        /// A shoot-out is decided when one side can no longer catch up within the kicks left, or after the regular
        /// kicks, once both have kicked equally often and the scores differ.
        /// </summary>
        private bool IsDecided()
        {
            int kicks = rule.Kicks;
            if (shots[0] <= kicks && shots[1] <= kicks)
            {
                if (scores[0] + (kicks - shots[0]) < scores[1] || scores[1] + (kicks - shots[1]) < scores[0])
                {
                    return true;
                }
                return shots[0] == kicks && shots[1] == kicks && scores[0] != scores[1];
            }
            return shots[0] == shots[1] && scores[0] != scores[1];
        }

        private void End()
        {
            over = true;
            for (int i = 0; i < 2; i++)
            {
                bool won = scores[i] > scores[1 - i];
                if (eventMatch[i])
                {
                    SpecialEvents.MatchEnded(lobby.Settings, players[i], requests[i].last_career_stage, won);
                    // Told once the reward page, which takes the tier's fee and adds its prize itself, asks for the player's info.
                    players[i].User.WalletToTell = true;
                }
                soccer.shot_outcome outcome = new soccer.shot_outcome();
                outcome.type = soccer.shot_outcome.type_enum.GAME_END;
                outcome.final_player_points = scores[i];
                outcome.final_opponent_points = scores[1 - i];
                outcome.total_points = scores[0] + scores[1];
                outcome.winner_id = scores[0] == scores[1] ? "draw" : players[scores[0] > scores[1] ? 0 : 1].User.Id;
                soccer.req result = new soccer.req();
                result.type = soccer.req.type_enum.shot_outcome;
                result.shot_outcome_data = outcome;
                players[i].Send(result);

                soccer.game_ended ended = new soccer.game_ended();
                ended.type = soccer.game_ended.type_enum.ENDED;
                ended.opponent_points = scores[1 - i];
                ended.timed_bag_info = won ? TimedBags.Award(lobby.Settings, players[i].User, requests[i] != null ? requests[i].tier_id : 0) : new soccer.timed_bag_info();
                soccer.req message = new soccer.req();
                message.type = soccer.req.type_enum.game_ended;
                message.game_ended_data = ended;
                players[i].Send(message);
                UserAccount account = players[i].User;
                account.GamesPlayed++;
                account.Xp += won ? rule.XpWin : rule.XpLose;
                soccer.req xp = new soccer.req { type = soccer.req.type_enum.user_info_update };
                xp.user_info_update_data.Add(Lobby.Experience(account));
                players[i].Send(xp);
                if (won)
                {
                    account.GamesWon++;
                }
                if (won && !eventMatch[i])
                {
                    account.Coins += rule.Prize;
                    account.Winnings += rule.Prize;
                }
            }
            Console.WriteLine("GameServer: match ended " + scores[0] + "-" + scores[1]);
            for (int i = 0; i < 2; i++)
            {
                players[i].Match = null;
                players[i].Ended = this;
            }
            lobby.OnMatchOver(this);
        }

        public void Leave(ClientSession session)
        {
            if (over)
            {
                return;
            }
            over = true;
            int index = IndexOf(session);
            ClientSession other = players[1 - index];
            soccer.game_ended left = new soccer.game_ended();
            left.type = soccer.game_ended.type_enum.LEFT_GAME;
            left.opponent_points = scores[index];
            left.timed_bag_info = new soccer.timed_bag_info();
            soccer.req message = new soccer.req();
            message.type = soccer.req.type_enum.game_ended;
            message.game_ended_data = left;
            other.Send(message);

            soccer.req notice = new soccer.req();
            notice.type = soccer.req.type_enum.opponent_left;
            other.Send(notice);

            soccer.game_ended ended = new soccer.game_ended();
            ended.type = soccer.game_ended.type_enum.ENDED;
            ended.opponent_points = scores[1 - index];
            ended.timed_bag_info = new soccer.timed_bag_info();
            soccer.req own = new soccer.req();
            own.type = soccer.req.type_enum.game_ended;
            own.game_ended_data = ended;
            session.Send(own);
            session.User.Xp += rule.XpLose;
            if (eventMatch[index])
            {
                // Left, the event's match is lost, as a bot match quit.
                SpecialEvents.MatchEnded(lobby.Settings, session, requests[index].last_career_stage, false);
                Shop.Wallet(session, false, 0);
            }
            soccer.req xp = new soccer.req { type = soccer.req.type_enum.user_info_update };
            xp.user_info_update_data.Add(Lobby.Experience(session.User));
            session.Send(xp);

            players[0].Match = null;
            players[1].Match = null;
            lobby.OnMatchOver(this);
        }

        public void Tick(DateTime now)
        {
            if (over)
            {
                return;
            }
            if (!started && now >= startAt)
            {
                SendStarted();
            }
            else if (started && now >= endAt)
            {
                OnClockEnd(now);
            }
            else if (started && now >= turnDeadline)
            {
                NextTurn();
            }
        }

        /// <summary>A level race gets its extra time once; otherwise the clock ends the match as it stands.</summary>
        private void OnClockEnd(DateTime now)
        {
            if (!rule.Race || extraTime || scores[0] != scores[1])
            {
                End();
                return;
            }
            extraTime = true;
            endAt = now.AddSeconds(lobby.Settings.ExtraTimeSeconds);
            for (int i = 0; i < 2; i++)
            {
                soccer.req message = new soccer.req();
                message.type = soccer.req.type_enum.shot_outcome;
                message.shot_outcome_data = new soccer.shot_outcome { type = soccer.shot_outcome.type_enum.EXTRA_TURN };
                players[i].Send(message);
            }
        }
    }
}
