// Stands in for the game server's lucky shot: the status a player logs in with, and the prize of a ring hit.
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
    public static class LuckyShot
    {
        /// <summary>The prizes of the rings (centre first) of prize set 1, as the configuration's luckyShotPrizes lists them.</summary>
        public static readonly int[] Prizes = { 100, 5, 1 };
        public static readonly string[] Currencies = { "coins", "cash", "coins" };

        /// <summary>The rings each account has won (1 a ring won), by account id.</summary>
        static readonly Dictionary<string, int[]> won = new Dictionary<string, int[]>();

        /// <summary>Setup 1 with prize set 1 and the rings the account has won; its free shot ready until it is played.</summary>
        public static soccer.lucky_shot Status(UserAccount account)
        {
            int[] rings;
            bool played = won.TryGetValue(account.Id, out rings);
            soccer.lucky_shot status = new soccer.lucky_shot { setupId = 1, prizeId = 1, secs_until_next_free_lucky_shot = played ? 86400 : 0 };
            status.already_won.AddRange(rings ?? new int[Prizes.Length]);
            return status;
        }

        /// <summary>The answer to the game's request for the status after a shot.</summary>
        public static void SendStatus(ClientSession session)
        {
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.lucky_shot_update_response;
            response.lucky_shot_update_response_data = Status(session.User);
            session.Send(response);
        }

        /// <summary>A shot's result: a ring hit wins its prize into the wallet (sent as its new total), a miss wins nothing.</summary>
        public static void Result(ClientSession session, soccer.minigame_result data)
        {
            soccer.minigame_response result = new soccer.minigame_response();
            if (!won.ContainsKey(session.User.Id))
            {
                won[session.User.Id] = new int[Prizes.Length];
            }
            if (data != null && data.hit_index >= 0 && data.hit_index < Prizes.Length)
            {
                UserAccount account = session.User;
                won[account.Id][data.hit_index] = 1;
                bool cash = Currencies[data.hit_index] == "cash";
                int prize = Prizes[data.hit_index];
                if (cash)
                {
                    account.Bucks += prize;
                }
                else
                {
                    account.Coins += prize;
                }
                result.result = soccer.minigame_response.result_enum.WIN;
                result.prize = new soccer.user_info_update
                {
                    type = cash ? soccer.user_info_update.type_enum.SCOIN : soccer.user_info_update.type_enum.CHIPS,
                    delta_amount = prize,
                };
                soccer.req wallet = new soccer.req();
                wallet.type = soccer.req.type_enum.user_info_update;
                wallet.user_info_update_data.Add(new soccer.user_info_update
                {
                    type = cash ? soccer.user_info_update.type_enum.CURRENCY_TYPE_HARD : soccer.user_info_update.type_enum.CURRENCY_TYPE_SOFT,
                    delta_amount = prize,
                    final_amount = (int)(cash ? account.Bucks : account.Coins),
                });
                session.Send(wallet);
                Console.WriteLine("GameServer: " + account.DisplayName + " won " + prize + " " + Currencies[data.hit_index] + " at the lucky shot");
            }
            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.minigame_response;
            response.minigame_response_data = result;
            session.Send(response);
        }
    }
}
