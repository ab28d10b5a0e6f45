// Stands in for the game server's timed bags: the account's four slots, a bag won into a free slot, its unlock
// clock, and its opening (once unlocked, or early for bucks) paid into the account.
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
    /// <summary>A bag in a slot: locked until started, then unlocking until ReadyAt.</summary>
    public sealed class TimedBagSlot
    {
        public int BagId;
        public DateTime? ReadyAt;
    }

    public static class TimedBags
    {
        private static readonly Random random = new Random();

        /// <summary>Every slot of the account; an empty one holds bag id 0.</summary>
        public static List<soccer.user_timed_bag> Slots(UserAccount account)
        {
            List<soccer.user_timed_bag> slots = new List<soccer.user_timed_bag>();
            for (int i = 0; i < account.TimedBags.Length; i++)
            {
                slots.Add(account.TimedBags[i] != null ? Slot(account, i) : new soccer.user_timed_bag { slot_id = i });
            }
            return slots;
        }

        private static soccer.user_timed_bag Slot(UserAccount account, int slot)
        {
            TimedBagSlot bag = account.TimedBags[slot];
            soccer.user_timed_bag status = new soccer.user_timed_bag { id = bag.BagId, slot_id = slot, is_opening = bag.ReadyAt.HasValue };
            status.remaining_time = (long)Math.Ceiling(Remaining(bag));
            status.expiration_time = bag.ReadyAt.HasValue ? (long)(bag.ReadyAt.Value - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds : 0;
            return status;
        }

        private static double Remaining(TimedBagSlot bag)
        {
            return bag.ReadyAt.HasValue ? Math.Max(0, (bag.ReadyAt.Value - DateTime.UtcNow).TotalSeconds) : 0;
        }

        /// <summary>A won match gives the bag of the highest tier up to the match's into the first free slot; with
        /// every slot full the player is only told the bag would have been won.</summary>
        public static soccer.timed_bag_info Award(ServerSettings settings, UserAccount account, int tierId)
        {
            soccer.timed_bag_info info = new soccer.timed_bag_info();
            int bagId = 0;
            int bagTier = 0;
            foreach (KeyValuePair<int, ServerSettings.TimedBagOffer> offer in settings.TimedBags)
            {
                if (offer.Value.TierId <= tierId && offer.Value.TierId > bagTier)
                {
                    bagId = offer.Key;
                    bagTier = offer.Value.TierId;
                }
            }
            int slot = Array.IndexOf(account.TimedBags, null);
            if (bagId == 0 || slot < 0)
            {
                info.would_have_won_timed_bag = bagId != 0;
                return info;
            }
            account.TimedBags[slot] = new TimedBagSlot { BagId = bagId };
            info.new_user_timed_bag = Slot(account, slot);
            Console.WriteLine("GameServer: " + account.DisplayName + " won timed bag " + bagId + " into slot " + slot);
            return info;
        }

        /// <summary>Starts unlocking a locked bag.</summary>
        public static void Start(ServerSettings settings, ClientSession session, soccer.start_timed_bag_for_slot_request data)
        {
            UserAccount account = session.User;
            TimedBagSlot bag = Find(account, data != null ? data.slot_id : -1);
            if (bag != null && !bag.ReadyAt.HasValue)
            {
                bag.ReadyAt = DateTime.UtcNow.AddSeconds(settings.TimedBags[bag.BagId].Seconds);
            }
            soccer.start_timed_bag_for_slot_response result = new soccer.start_timed_bag_for_slot_response();
            result.user_timed_bags.AddRange(Slots(account));
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.start_timed_bag_for_slot_response;
            response.start_timed_bag_for_slot_response_field = result;
            session.Send(response);
        }

        /// <summary>Opens an unlocked bag; an unlocking or locked one stays.</summary>
        public static void OpenReady(ServerSettings settings, ClientSession session, soccer.open_timed_bag_for_slot_request data)
        {
            int slot = data != null ? data.slot_id : -1;
            TimedBagSlot bag = Find(session.User, slot);
            soccer.open_timed_bag_for_slot_response result = new soccer.open_timed_bag_for_slot_response();
            if (bag != null && bag.ReadyAt.HasValue && Remaining(bag) <= 0)
            {
                result.bag_response_data = Open(settings, session, slot);
            }
            result.user_timed_bags.AddRange(Slots(session.User));
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.open_timed_bag_for_slot_response;
            response.open_timed_bag_for_slot_response_field = result;
            session.Send(response);
        }

        /// <summary>Opens a bag before its time for bucks: the bag's price for each started span of the time left
        /// (all of its time when not started); refused, the bag and the wallet stay.</summary>
        public static void OpenNow(ServerSettings settings, ClientSession session, soccer.open_timed_bag_for_product_request data)
        {
            UserAccount account = session.User;
            int slot = data != null ? data.slot_id : -1;
            TimedBagSlot bag = Find(account, slot);
            soccer.open_timed_bag_for_product_response result = new soccer.open_timed_bag_for_product_response();
            if (bag != null)
            {
                ServerSettings.TimedBagOffer offer = settings.TimedBags[bag.BagId];
                double left = bag.ReadyAt.HasValue ? Remaining(bag) : offer.Seconds;
                int price = (int)Math.Ceiling(left / offer.TimePerPrice) * offer.PricePerTime;
                if (account.Bucks >= price)
                {
                    account.Bucks -= price;
                    Shop.Wallet(session, true, -price);
                    result.bag_response_data = Open(settings, session, slot);
                }
                else
                {
                    Console.WriteLine("GameServer: " + account.DisplayName + " cannot open timed bag " + slot + " now (" + price + " cash, holds " + account.Bucks + ")");
                }
            }
            result.user_timed_bags.AddRange(Slots(account));
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.open_timed_bag_for_product_response;
            response.open_timed_bag_for_product_response_field = result;
            session.Send(response);
        }

        private static TimedBagSlot Find(UserAccount account, int slot)
        {
            return slot >= 0 && slot < account.TimedBags.Length ? account.TimedBags[slot] : null;
        }

        /// <summary>Empties the slot and pays the bag's coins and cards into the account.</summary>
        private static soccer.bag_response Open(ServerSettings settings, ClientSession session, int slot)
        {
            UserAccount account = session.User;
            ServerSettings.TimedBagOffer offer = settings.TimedBags[account.TimedBags[slot].BagId];
            account.TimedBags[slot] = null;
            Console.WriteLine("GameServer: " + account.DisplayName + " opened the timed bag of slot " + slot);
            int coins = random.Next(offer.CoinsMin, offer.CoinsMax + 1);
            account.Coins += coins;
            Shop.Wallet(session, false, coins);
            int owned;
            account.Products.TryGetValue(offer.CardId, out owned);
            account.Products[offer.CardId] = owned + offer.Cards;
            soccer.bag_response bag = new soccer.bag_response();
            bag.items_won.Add(new soccer.item_won { items_id = offer.CardId, quantity = offer.Cards });
            return bag;
        }
    }
}
