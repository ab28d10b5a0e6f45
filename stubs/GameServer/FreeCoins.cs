// Stands in for the game server's timed free coins bonus and its paid video ads: the bonus paid once ready and
// then again after its interval, and each watched video's prize (coins, or a life back to a lost event run) up to the
// day's maximum, kept per account.
using System;

namespace GameServerStandIn
{
    public sealed partial class UserAccount
    {
        public DateTime FreeCoinsReadyAt;
        public DateTime VideosDay;
        public int VideosToday;
        public bool VideoGiven;
    }

    public partial class ServerSettings
    {
        /// <summary>The free coins bonus and the time to the next one; a video's prize and the most videos a day,
        /// as the configuration's videoAds lists them for FreeCoins.</summary>
        public int FreeCoinsBonus = 100;
        public int FreeCoinsSeconds = 4 * 3600;
        public int VideoAdsPrize = 50;
        public int VideoAdsDailyMax = 5;
    }

    public static class FreeCoins
    {
        public static soccer.free_coins_bonus Bonus(UserAccount account)
        {
            return new soccer.free_coins_bonus { secs_until_next = (long)Math.Ceiling(Math.Max(0, (account.FreeCoinsReadyAt - DateTime.UtcNow).TotalSeconds)) };
        }

        /// <summary>Pays the bonus when it is ready (else nothing) and answers with the amount and the next bonus's time.</summary>
        public static void Collect(ServerSettings settings, ClientSession session)
        {
            UserAccount account = session.User;
            soccer.collect_free_coins_result result = new soccer.collect_free_coins_result();
            if (account.FreeCoinsReadyAt <= DateTime.UtcNow)
            {
                result.amount = settings.FreeCoinsBonus;
                account.Coins += result.amount;
                account.FreeCoinsReadyAt = DateTime.UtcNow.AddSeconds(settings.FreeCoinsSeconds);
            }
            result.free_coins_bonus = Bonus(account);
            Console.WriteLine("GameServer: " + account.DisplayName + " collected " + result.amount + " free coins, wallet " + account.Coins);
            session.Send(new soccer.req { type = soccer.req.type_enum.collect_free_coins_response, collect_free_coins_response_data = result });
        }

        /// <summary>A video to watch (its token) while ads are on and the day's maximum is not reached; else the
        /// no-video answer, a video response without prize.</summary>
        public static void VideoToken(ServerSettings settings, ClientSession session)
        {
            UserAccount account = session.User;
            if (account.VideosDay != DateTime.UtcNow.Date)
            {
                account.VideosDay = DateTime.UtcNow.Date;
                account.VideosToday = 0;
            }
            account.VideoGiven = settings.VideoAds && account.VideosToday < settings.VideoAdsDailyMax;
            if (!account.VideoGiven)
            {
                Console.WriteLine("GameServer: " + account.DisplayName + " has no video (" + account.VideosToday + " watched today)");
                session.Send(new soccer.req { type = soccer.req.type_enum.video_ads_response, video_ads_response_data = new soccer.video_ads_response() });
                return;
            }
            session.Send(new soccer.req { type = soccer.req.type_enum.video_ads_token_response, video_ads_token_response_data = new soccer.video_ads_token_response() });
        }

        /// <summary>The watched video's prize: a life back to the event's run that lost its last one (SpecialEvents.RefillLife),
        /// else the coins into the wallet, sent as its new total.</summary>
        public static void VideoEnd(ServerSettings settings, ClientSession session)
        {
            UserAccount account = session.User;
            soccer.video_ads_response response = new soccer.video_ads_response();
            if (account.VideoGiven)
            {
                account.VideoGiven = false;
                account.VideosToday++;
                if (!SpecialEvents.RefillLife(settings, session))
                {
                    account.Coins += settings.VideoAdsPrize;
                    response.product_updates.Add(new soccer.user_info_update { type = soccer.user_info_update.type_enum.CURRENCY_TYPE_SOFT, delta_amount = settings.VideoAdsPrize, final_amount = (int)account.Coins });
                    Console.WriteLine("GameServer: " + account.DisplayName + " watched video " + account.VideosToday + " of " + settings.VideoAdsDailyMax + " today, wallet " + account.Coins);
                }
            }
            session.Send(new soccer.req { type = soccer.req.type_enum.video_ads_response, video_ads_response_data = response });
        }
    }
}
