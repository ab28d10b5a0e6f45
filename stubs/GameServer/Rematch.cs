// Stands in for the game server's rematch after a 1v1: the reward page's request passed to the other player of the
// match just ended, a new match of the two on its tier once both asked, and a decline (or leaving the page) passed back.
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
    public sealed partial class Lobby
    {
        private readonly Dictionary<Match, ClientSession> rematchAsked = new Dictionary<Match, ClientSession>();

        /// <summary>A rematch request: the second of the two starts the new match; the first is passed to the opponent,
        /// unless it has left the reward page or is gone, which declines it at once.</summary>
        private void Rematch(ClientSession session)
        {
            Match ended = session.Ended;
            ClientSession other = ended != null ? ended.Opponent(session) : null;
            if (other == null || other.Ended != ended || !other.IsOpen)
            {
                Send(session, soccer.req.type_enum.match_request_declined, r => r.match_request_declined_data = new soccer.match_request_declined { opponent_id = other != null ? other.User.Id : null, is_rematch = true });
                return;
            }
            ClientSession asker;
            if (rematchAsked.TryGetValue(ended, out asker) && asker == other)
            {
                rematchAsked.Remove(ended);
                session.Ended = other.Ended = null;
                Match match = ended.Rematch(random.Next(1, int.MaxValue));
                matches.Add(match);
                match.Begin();
                Console.WriteLine("GameServer: rematch of " + session.User.DisplayName + " and " + other.User.DisplayName + ", coins after the fee " + session.User.Coins + " and " + other.User.Coins);
                return;
            }
            rematchAsked[ended] = session;
            Send(other, soccer.req.type_enum.match_request, r => r.match_request_data = new soccer.match_request { opponent_id = session.User.Id, is_rematch = true });
            Console.WriteLine("GameServer: " + session.User.DisplayName + " asks " + other.User.DisplayName + " for a rematch");
        }

        /// <summary>A rematch declined, or the reward page left: the opponent still on its page is told, and neither
        /// can ask for this rematch any more.</summary>
        private void DeclineRematch(ClientSession session)
        {
            Match ended = session.Ended;
            if (ended == null)
            {
                return;
            }
            ClientSession other = ended.Opponent(session);
            session.Ended = null;
            rematchAsked.Remove(ended);
            if (other.Ended == ended)
            {
                other.Ended = null;
                Console.WriteLine("GameServer: " + session.User.DisplayName + " leaves the rematch; " + other.User.DisplayName + " is told");
                Send(other, soccer.req.type_enum.match_request_declined, r => r.match_request_declined_data = new soccer.match_request_declined { opponent_id = session.User.Id, is_rematch = true });
            }
        }
    }
}
