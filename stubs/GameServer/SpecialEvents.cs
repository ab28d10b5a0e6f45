// Stands in for the game server's special (cup) events and the weekly competition: the status of the event under
// way, its entry fee, each event match's progress and lives, the prize of a passed stage, the competition's
// leaderboard of the players' countries and its award at the end.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    /// <summary>An account's run in an event: the stage it stands on, the stage before it, its lives left, whether a
    /// video gave it a life back.</summary>
    public sealed class EventProgress
    {
        public int EventId;
        public bool Playing;
        public int Stage;
        public int PreviousStage;
        public int Lives;
        public int Attempts;
        public int StartLevel;
        public int Points;
        public bool Awarded;
        public bool Refilled;
    }

    public partial class ServerSettings
    {
        /// <summary>The event's start, from which its entries' and its results' windows count: the server's.</summary>
        public DateTime EventStart = DateTime.UtcNow;
    }

    public static class SpecialEvents
    {
        /// <summary>The seconds left until the given seconds from the event's start have passed, at least 0.</summary>
        private static long Left(ServerSettings settings, int seconds)
        {
            return Math.Max(0, (long)(settings.EventStart.AddSeconds(seconds) - DateTime.UtcNow).TotalSeconds);
        }

        /// <summary>The event under way, as the session and the status updates carry it; null with none or once its
        /// results are over.</summary>
        public static soccer.cup_event_status_data Status(ServerSettings settings, UserAccount account)
        {
            ServerSettings.CupEvent cup;
            long session = Left(settings, settings.EventSeconds + settings.EventResultsSeconds);
            if (!settings.Events.TryGetValue(settings.CurrentEvent, out cup) || session <= 0)
            {
                return null;
            }
            EventProgress progress = Progress(settings, account);
            long left = Left(settings, settings.EventSeconds);
            soccer.cup_event_status_data status = new soccer.cup_event_status_data
            {
                current_chapter_id = cup.Id,
                is_playing = progress.Playing,
                current_stage_id = cup.Stages[progress.Stage],
                previous_stage_id = cup.Stages[progress.PreviousStage],
                max_stage_id = cup.Stages[cup.Stages.Length - 1],
                lives = progress.Lives,
                attempt_count = progress.Attempts,
                start_level = progress.StartLevel,
                custom_fee = cup.Fee,
                secs_to_end = left,
                secs_to_ui_end = left,
                secs_to_end_session = session,
                can_refill_life = left > 0 && CanRefillLife(settings, progress),
            };
            status.winnings_count.Add(progress.Points);
            return status;
        }

        /// <summary>A run that lost its last life may get one back for a watched video, once, while ads are on.</summary>
        private static bool CanRefillLife(ServerSettings settings, EventProgress progress)
        {
            return settings.VideoAds && !progress.Playing && progress.Lives <= 0 && !progress.Refilled;
        }

        /// <summary>A watched video's prize while the run can have a life back: the life, sent with the event's status.
        /// False (nothing given) otherwise.</summary>
        public static bool RefillLife(ServerSettings settings, ClientSession session)
        {
            EventProgress progress = session.User.Event;
            if (progress == null || progress.EventId != settings.CurrentEvent || !settings.Events.ContainsKey(progress.EventId)
                || Left(settings, settings.EventSeconds) <= 0 || !CanRefillLife(settings, progress))
            {
                return false;
            }
            progress.Refilled = progress.Playing = true;
            progress.Lives = 1;
            Console.WriteLine("GameServer: " + session.User.DisplayName + " watched a video for a life in event " + progress.EventId);
            SendStatus(settings, session);
            return true;
        }

        private static EventProgress Progress(ServerSettings settings, UserAccount account)
        {
            if (account.Event == null || account.Event.EventId != settings.CurrentEvent)
            {
                account.Event = new EventProgress { EventId = settings.CurrentEvent, Lives = settings.Events[settings.CurrentEvent].Lives };
            }
            return account.Event;
        }

        public static void SendStatus(ServerSettings settings, ClientSession session)
        {
            soccer.req update = new soccer.req();
            update.type = soccer.req.type_enum.cup_event_status_update;
            update.cup_event_status_update_data = Status(settings, session.User);
            session.Send(update);
        }

        /// <summary>Entering takes the event's fee and starts a run from its first stage with all its lives; refused
        /// while the wallet is short, the event is closed or a run is under way.</summary>
        public static void Enter(ServerSettings settings, ClientSession session)
        {
            UserAccount account = session.User;
            soccer.cup_event_status_data status = Status(settings, account);
            if (status == null)
            {
                return;
            }
            ServerSettings.CupEvent cup = settings.Events[settings.CurrentEvent];
            EventProgress progress = Progress(settings, account);
            if (!progress.Playing && status.secs_to_end > 0 && account.Coins >= cup.Fee)
            {
                account.Coins -= cup.Fee;
                Shop.Wallet(session, false, -cup.Fee);
                progress.Playing = true;
                progress.Stage = progress.PreviousStage = 0;
                progress.Lives = cup.Lives;
                progress.Refilled = false;
                progress.Attempts++;
                progress.StartLevel = account.Level;
                Console.WriteLine("GameServer: " + account.DisplayName + " entered event " + cup.Id + " for " + cup.Fee + " coins");
            }
            SendStatus(settings, session);
        }

        /// <summary>A match of the run (played at its stage): won, the run moves on a stage and the passed stage's
        /// prize is paid (the run ends on reaching the last stage, which has no match); lost, a life goes, and the run ends with the
        /// last. True when the match was the event's.</summary>
        public static bool MatchEnded(ServerSettings settings, ClientSession session, int stageId, bool won)
        {
            UserAccount account = session.User;
            if (!Counts(settings, account, stageId))
            {
                return false;
            }
            ServerSettings.CupEvent cup = settings.Events[settings.CurrentEvent];
            EventProgress progress = account.Event;
            progress.PreviousStage = progress.Stage;
            int prize = 0;
            if (won)
            {
                cup.Prizes.TryGetValue(stageId, out prize);
                progress.Stage++;
                progress.Playing = progress.Stage < cup.Stages.Length - 1;
            }
            else if (--progress.Lives <= 0)
            {
                progress.Playing = false;
            }
            Console.WriteLine("GameServer: " + account.DisplayName + " " + (won ? "won" : "lost") + " the match of stage " + stageId + " of event " + cup.Id + ": stage " + cup.Stages[progress.Stage] + ", " + progress.Lives + " lives" + (prize > 0 ? ", prize " + prize : ""));
            SendStatus(settings, session);
            if (prize > 0)
            {
                account.Coins += prize;
                progress.Points += prize;
                Shop.Wallet(session, false, prize);
                soccer.req reward = new soccer.req();
                reward.type = soccer.req.type_enum.bag_for_seasonal_leaderboard_award;
                reward.bag_response_data = new soccer.bag_response();
                reward.bag_response_data.items_won.Add(new soccer.item_won { items_id = 8000, quantity = prize });
                session.Send(reward);
            }
            return true;
        }

        /// <summary>Whether a match of the stage counts for the account's run: the current event's stage it is playing.</summary>
        public static bool Counts(ServerSettings settings, UserAccount account, int stageId)
        {
            ServerSettings.CupEvent cup;
            return settings.Events.TryGetValue(settings.CurrentEvent, out cup) && account.Event != null && account.Event.Playing
                && account.Event.EventId == cup.Id && cup.Stages[account.Event.Stage] == stageId;
        }

        /// <summary>The competition's award once its entries have closed: the points the player won in it, paid once (the wallet
        /// the game shows takes it on the end page's Collect).</summary>
        public static void Award(ServerSettings settings, ClientSession session)
        {
            UserAccount account = session.User;
            if (!settings.Events.ContainsKey(settings.CurrentEvent) || Left(settings, settings.EventSeconds) > 0 || account.Event == null
                || account.Event.EventId != settings.CurrentEvent || account.Event.Awarded)
            {
                return;
            }
            account.Event.Awarded = true;
            account.Coins += account.Event.Points;
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.seasonal_leaderboard_result;
            response.seasonal_leaderboard_result_data = Result(account.Event);
            session.Send(response);
        }

        /// <summary>At a login once the competition's results are over, its award not taken yet: paid into the wallet the
        /// session sends, with the result (the event visible for its end page).</summary>
        public static void Results(ServerSettings settings, UserAccount account, soccer.session_state state)
        {
            ServerSettings.CupEvent cup;
            EventProgress progress = account.Event;
            if (!settings.Events.TryGetValue(settings.CurrentEvent, out cup) || !cup.Competition || progress == null || progress.EventId != cup.Id
                || progress.Awarded || progress.Points <= 0 || Left(settings, settings.EventSeconds + settings.EventResultsSeconds) > 0)
            {
                return;
            }
            progress.Awarded = true;
            account.Coins += progress.Points;
            state.seasonal_leaderboard_result_data = Result(progress);
            state.cup_event_visibility = new soccer.cup_event_visible_data { visible_chapter_id = cup.Id };
            Console.WriteLine("GameServer: " + account.DisplayName + " gets the award of event " + cup.Id + " at login: " + progress.Points + " coins");
        }

        /// <summary>The award the game's wallet shows only once its end page's Collect is pressed: the points won.</summary>
        private static soccer.seasonal_leaderboard_result Result(EventProgress progress)
        {
            return new soccer.seasonal_leaderboard_result
            {
                award = new soccer.leaderboard_award { type = soccer.leaderboard_award.result_type.SOFT_CURRENCY, amount = progress.Points },
            };
        }

        /// <summary>The players' countries ranked by the points their players won in the event under way.</summary>
        public static void Leaderboard(ServerSettings settings, ClientSession session, IEnumerable<UserAccount> accounts)
        {
            List<soccer.leaderboard_country_entry> countries = accounts
                .Where(a => a.Event != null && a.Event.EventId == settings.CurrentEvent)
                .GroupBy(a => a.Country ?? "")
                .Select(g => new soccer.leaderboard_country_entry { country_code = g.Key, winnings = g.Sum(a => a.Event.Points) })
                .OrderByDescending(c => c.winnings)
                .ToList();
            for (int i = 0; i < countries.Count; i++)
            {
                countries[i].rank = (uint)(i + 1);
            }
            soccer.seasonal_leaderboard_response leaderboard = new soccer.seasonal_leaderboard_response();
            leaderboard.country_leaderboard.AddRange(countries);
            leaderboard.user_leaderboard = countries.Find(c => c.country_code == (session.User.Country ?? ""));
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.seasonal_leaderboard_response;
            response.seasonal_leaderboard_response_data = leaderboard;
            session.Send(response);
        }
    }
}
