// Stands in for the game server's prize wheel (spin and win): each account's daily free spin, available to a new account
// and again a day after the last one (offered in the session when it comes due then), the spins it owns, and the prize
// drawn from the configuration's free or gold wheel.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public sealed partial class UserAccount
    {
        /// <summary>When the next free spin is ready; never spun while it is the default.</summary>
        public DateTime FreeSpinReadyAt;

        /// <summary>The ready time of the free spin the account was last told is due (by the session state or the event).</summary>
        public DateTime FreeSpinTold;
    }

    public partial class ServerSettings
    {
        /// <summary>The time from a free spin to the next.</summary>
        public int FreeSpinSeconds = 24 * 3600;

        /// <summary>The free and the gold wheel's prizes by category, each with its chance, as the configuration's dailySpin
        /// and wheelItemsDistribution list them.</summary>
        public Dictionary<int, SpinPrize> FreeWheel = new Dictionary<int, SpinPrize>();
        public Dictionary<int, SpinPrize> GoldWheel = new Dictionary<int, SpinPrize>();

        public sealed class SpinPrize
        {
            public string Type;
            public int Amount;
            public int Chance;
        }

        /// <summary>The wheels' prizes from the configuration's dailySpin, their chances from its wheelItemsDistribution
        /// (a category's option1chance; negative categories lay out the game's wheel only).</summary>
        private void ReadSpinWheels(Dictionary<string, object> config)
        {
            FreeWheel = new Dictionary<int, SpinPrize>();
            GoldWheel = new Dictionary<int, SpinPrize>();
            foreach (Dictionary<string, object> prize in (List<object>)config["dailySpin"])
            {
                Dictionary<int, SpinPrize> wheel = ((string)Value(prize, "isGoldSpinPrize")).ToLower() == "yes" ? GoldWheel : FreeWheel;
                int category = Convert.ToInt32(Value(prize, "category"));
                if (!wheel.ContainsKey(category))
                {
                    wheel[category] = new SpinPrize { Type = (string)Value(prize, "type"), Amount = Convert.ToInt32(Value(prize, "amount")) };
                }
            }
            foreach (Dictionary<string, object> row in (List<object>)config["wheelItemsDistribution"])
            {
                Dictionary<int, SpinPrize> wheel = ((string)Value(row, "isGoldSpinPrize")).ToLower() == "yes" ? GoldWheel : FreeWheel;
                SpinPrize prize;
                if (wheel.TryGetValue(Convert.ToInt32(Value(row, "category")), out prize))
                {
                    prize.Chance = Convert.ToInt32(Value(row, "option1chance"));
                }
            }
        }
    }

    public static class Spin
    {
        /// <summary>The product id of the spins an account owns.</summary>
        public const int DailySpinId = 99990;

        private static readonly Random random = new Random();

        /// <summary>The seconds to the free spin as the session state gives them: -1 for an account that never spun (available,
        /// without the welcome-back popup), 0 once ready again (told so, it needs no event).</summary>
        public static long SessionSeconds(UserAccount account)
        {
            if (account.FreeSpinReadyAt <= DateTime.UtcNow)
            {
                account.FreeSpinTold = account.FreeSpinReadyAt;
            }
            return account.FreeSpinReadyAt == default(DateTime) ? -1L : Seconds(account);
        }

        /// <summary>A free spin that comes due while its account is logged in is offered by the daily bonus trigger event.</summary>
        public static void Due(IEnumerable<ClientSession> sessions, DateTime now)
        {
            foreach (ClientSession session in sessions)
            {
                UserAccount account = session.User;
                if (session.IsOpen && account.FreeSpinReadyAt <= now && account.FreeSpinTold != account.FreeSpinReadyAt)
                {
                    account.FreeSpinTold = account.FreeSpinReadyAt;
                    Console.WriteLine("GameServer: " + account.DisplayName + "'s free spin is due: daily bonus trigger event sent");
                    session.Send(new soccer.req { type = soccer.req.type_enum.daily_bonus_trigger_event });
                }
            }
        }

        private static long Seconds(UserAccount account)
        {
            return (long)Math.Ceiling(Math.Max(0, (account.FreeSpinReadyAt - DateTime.UtcNow).TotalSeconds));
        }

        /// <summary>A spin: the free one when ready, else one the account owns, else refused (no prize). The prize is drawn
        /// from the free or the gold wheel by its chances and paid into the account; the answer names its category and the
        /// time to the next free spin, and the wallet's new total follows.</summary>
        public static void Request(ServerSettings settings, ClientSession session)
        {
            UserAccount account = session.User;
            soccer.spin_result result = new soccer.spin_result();
            bool free = account.FreeSpinReadyAt <= DateTime.UtcNow;
            int owned;
            account.Products.TryGetValue(DailySpinId, out owned);
            ServerSettings.SpinPrize prize = null;
            if (free || owned > 0)
            {
                if (free)
                {
                    account.FreeSpinReadyAt = DateTime.UtcNow.AddSeconds(settings.FreeSpinSeconds);
                }
                else
                {
                    account.Products[DailySpinId] = owned - 1;
                }
                Dictionary<int, ServerSettings.SpinPrize> wheel = free ? settings.FreeWheel : settings.GoldWheel;
                result.prize_category = Draw(wheel);
                prize = wheel[result.prize_category];
            }
            result.secs_until_next_free_spin = Seconds(account);
            Console.WriteLine("GameServer: " + account.DisplayName + (prize == null ? " has no spin (free spin in " + result.secs_until_next_free_spin + "s)"
                : " spun the " + (free ? "free" : "gold") + " wheel: category " + result.prize_category + ", " + prize.Amount + " " + prize.Type));
            session.Send(new soccer.req { type = soccer.req.type_enum.spin_response, spin_response_data = result });
            if (prize != null)
            {
                Pay(session, prize);
            }
        }

        private static int Draw(Dictionary<int, ServerSettings.SpinPrize> wheel)
        {
            int total = wheel.Values.Sum(p => Math.Max(0, p.Chance));
            int roll = random.Next(Math.Max(1, total));
            foreach (KeyValuePair<int, ServerSettings.SpinPrize> category in wheel.OrderBy(c => c.Key))
            {
                roll -= Math.Max(0, category.Value.Chance);
                if (roll < 0)
                {
                    return category.Key;
                }
            }
            return wheel.Keys.Min();
        }

        private static void Pay(ClientSession session, ServerSettings.SpinPrize prize)
        {
            UserAccount account = session.User;
            if (prize.Type == "coins" || prize.Type == "cash")
            {
                bool cash = prize.Type == "cash";
                if (cash)
                {
                    account.Bucks += prize.Amount;
                }
                else
                {
                    account.Coins += prize.Amount;
                }
                Shop.Wallet(session, cash, prize.Amount);
                return;
            }
            int owned;
            account.Products.TryGetValue(DailySpinId, out owned);
            account.Products[DailySpinId] = owned + prize.Amount;
        }
    }
}
