// Stands in for the game server's leaderboards: the players it knows, ranked by the coins they won.
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public static class Leaderboards
    {
        /// <summary>The world and country boards rank every known player (the stand-in holds no countries); the
        /// friends board ranks the player and its friends.</summary>
        public static void Send(ClientSession session, IEnumerable<UserAccount> accounts, List<UserAccount> friends)
        {
            List<UserAccount> ranked = accounts.OrderByDescending(a => a.Winnings).ThenByDescending(a => a.Xp).ToList();
            soccer.leaderboard board = new soccer.leaderboard();
            for (int i = 0; i < ranked.Count; i++)
            {
                board.world_leaderboard.Add(Entry(ranked[i], i + 1));
                board.country_leaderboard.Add(Entry(ranked[i], i + 1));
            }
            List<UserAccount> circle = ranked.Where(a => a == session.User || friends.Contains(a)).ToList();
            for (int i = 0; i < circle.Count; i++)
            {
                board.friends_leaderboard.Add(Entry(circle[i], i + 1));
            }

            soccer.req response = new soccer.req();
            response.type = soccer.req.type_enum.get_leaderboard_response;
            response.get_leaderboard_response_data = board;
            session.Send(response);
        }

        private static soccer.leaderboard_entry Entry(UserAccount account, int rank)
        {
            return new soccer.leaderboard_entry
            {
                user_id = account.Id,
                display_name = account.DisplayName,
                level = account.Level,
                rank = (uint)rank,
                winnings = (ulong)account.Winnings,
            };
        }
    }
}
