// Stands in for the game server's shop: ball upgrades and bags, paid from the wallet the server holds.
using System;

namespace GameServerStandIn
{
    public static class Shop
    {
        /// <summary>A ball upgrade (the ball's upgrade product, the ball id as extra data): charged at the price of the
        /// ball's level if the wallet holds it, the level raised and the upgrade confirmed (the game takes the same price
        /// from its wallet on the confirmation); otherwise nothing changes.</summary>
        public static void UpgradeBall(ServerSettings settings, ClientSession session, soccer.purchase_other data)
        {
            UserAccount account = session.User;
            ServerSettings.PricedProduct product;
            int ballId;
            if (data == null || !settings.UpgradeProducts.TryGetValue(data.product_id ?? "", out product) || !int.TryParse(data.extra_data, out ballId))
            {
                return;
            }
            int level;
            account.Products.TryGetValue(ballId, out level);
            int index = Math.Max(0, Math.Min(level - 1, product.Prices.Length - 1));
            string currency = product.Currencies[Math.Min(index, product.Currencies.Length - 1)];
            if (!Pay(session, currency, product.Prices[index], "upgrade of ball " + ballId))
            {
                return;
            }
            account.Products[ballId] = level + 1;

            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.opaque_content_purchase_response;
            response.purchase_other_response_data = new soccer.purchase_other_result
            {
                purchase_id = data.extra_data,
                result = soccer.purchase_other_result.result_enum.SUCCESS,
            };
            session.Send(response);
        }

        /// <summary>A bag of a category: charged at its price if the wallet holds it, then its cards (of the category's
        /// ball) are added to the player's products and sent after the wallet's new total; otherwise nothing changes.</summary>
        public static void BuyBag(ServerSettings settings, ClientSession session, soccer.bag_request data)
        {
            ServerSettings.BagOffer bag;
            if (data == null || !settings.Bags.TryGetValue(data.bag_category ?? "", out bag))
            {
                return;
            }
            if (!Pay(session, bag.Currency, bag.Price, data.bag_category + " bag"))
            {
                return;
            }
            Wallet(session, bag.Currency == "cash", -bag.Price);
            int owned;
            session.User.Products.TryGetValue(bag.CardId, out owned);
            session.User.Products[bag.CardId] = owned + bag.Cards;

            soccer.bag_response result = new soccer.bag_response();
            result.items_won.Add(new soccer.item_won { items_id = bag.CardId, quantity = bag.Cards });
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.bag_response;
            response.bag_response_data = result;
            session.Send(response);
        }

        /// <summary>Tells the player the wallet's change in coins or bucks and its new total.</summary>
        public static void Wallet(ClientSession session, bool cash, int delta)
        {
            soccer.req wallet = new soccer.req();
            wallet.type = soccer.req.type_enum.user_info_update;
            wallet.user_info_update_data.Add(new soccer.user_info_update
            {
                type = cash ? soccer.user_info_update.type_enum.CURRENCY_TYPE_HARD : soccer.user_info_update.type_enum.CURRENCY_TYPE_SOFT,
                id = cash ? "8001" : "8000",
                product_id = cash ? 8001 : 8000,
                delta_amount = delta,
                final_amount = (int)(cash ? session.User.Bucks : session.User.Coins),
            });
            session.Send(wallet);
        }

        /// <summary>Takes the price from the wallet; false when it is short.</summary>
        private static bool Pay(ClientSession session, string currency, int price, string what)
        {
            UserAccount account = session.User;
            bool cash = currency == "cash";
            if ((cash ? account.Bucks : account.Coins) < price)
            {
                Console.WriteLine("GameServer: " + account.DisplayName + " cannot pay the " + what + " (" + price + " " + currency + ")");
                return false;
            }
            if (cash)
            {
                account.Bucks -= price;
            }
            else
            {
                account.Coins -= price;
            }
            return true;
        }
    }
}
