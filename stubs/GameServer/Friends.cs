// Stands in for the game server's social side: accounts signed in with the social network (the token the sign-in
// stand-in gives, "id;name", trusted as the real server trusts the network's answer for it), their friends who
// play, challenges between friends that start a 1v1 match as matchmaking does, and gifts kept in the receiver's
// inbox until accepted.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
    public sealed partial class UserAccount
    {
        public string FacebookId;
        public List<string> FacebookFriendIds = new List<string>();
        public readonly List<soccer.gift_action> Inbox = new List<soccer.gift_action>();
    }

    public partial class ServerSettings
    {
        /// <summary>The coins a gift between friends holds.</summary>
        public int GiftCoins = 100;
    }

    public sealed partial class Lobby
    {
        private readonly Dictionary<string, ClientSession> online = new Dictionary<string, ClientSession>();
        private readonly Dictionary<string, soccer.match_request> challenges = new Dictionary<string, soccer.match_request>();
        private readonly List<QueueEntry> challengeQueue = new List<QueueEntry>();

        /// <summary>The account of the social id the token names, made on its first sign-in; null for a token of
        /// another kind.</summary>
        private UserAccount FacebookAccount(string token)
        {
            string[] parts = (token ?? string.Empty).Split(';');
            if (parts.Length != 2 || parts[0].Length == 0)
            {
                return null;
            }
            UserAccount account = accountsById.Values.FirstOrDefault(a => a.FacebookId == parts[0]);
            if (account == null)
            {
                account = new UserAccount { FacebookId = parts[0], DisplayName = parts[1], Realm = soccer.create_session.realm_enum.FACEBOOK };
                SetUpNewAccount(account);
                accountsByToken[account.Token] = account;
                accountsById[account.Id] = account;
            }
            return account;
        }

        /// <summary>A signed-in account is reachable on its session; the gifts waiting for it are sent.</summary>
        private void SignedIn(ClientSession session)
        {
            online[session.User.Id] = session;
            foreach (soccer.gift_action gift in session.User.Inbox)
            {
                Send(session, soccer.req.type_enum.gift_action_request, r => r.gift_action_request_data = gift);
            }
        }

        private ClientSession SessionOf(UserAccount account)
        {
            ClientSession session;
            return online.TryGetValue(account.Id, out session) && session.IsOpen && session.User == account ? session : null;
        }

        /// <summary>Social friends both ways: either one names the other among its friends.</summary>
        private List<UserAccount> FriendsOf(UserAccount account)
        {
            if (account.FacebookId == null)
            {
                return new List<UserAccount>();
            }
            return accountsById.Values.Where(a => a != account && a.FacebookId != null
                && (account.FacebookFriendIds.Contains(a.FacebookId) || a.FacebookFriendIds.Contains(account.FacebookId))).ToList();
        }

        private UserAccount Friend(ClientSession session, string userId)
        {
            return FriendsOf(session.User).FirstOrDefault(a => a.Id == userId);
        }

        /// <summary>The friends who play, as the request's social friends name them (a session signed in again
        /// without the social network names none and keeps the last ones).</summary>
        private void SendFriends(ClientSession session, string facebookFriendIds)
        {
            if (!string.IsNullOrEmpty(facebookFriendIds))
            {
                session.User.FacebookFriendIds = facebookFriendIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            List<soccer.friend_info> friends = new List<soccer.friend_info>();
            foreach (UserAccount friend in FriendsOf(session.User))
            {
                ClientSession friendSession = SessionOf(friend);
                bool isOnline = friendSession != null;
                friends.Add(new soccer.friend_info { user_id = friend.Id, is_online = isOnline, online = isOnline, challengeable = isOnline && friendSession.Match == null });
            }
            Send(session, soccer.req.type_enum.get_friend_response, r => r.get_friend_response_data = friends);
        }

        /// <summary>A challenge goes to a friend who is online and free; otherwise it is declined at once.</summary>
        private void Challenge(ClientSession session, soccer.match_request data)
        {
            UserAccount friend = Friend(session, data.opponent_id);
            ClientSession friendSession = friend != null ? SessionOf(friend) : null;
            if (friendSession == null || friendSession.Match != null)
            {
                Send(session, soccer.req.type_enum.match_request_declined, r => r.match_request_declined_data = new soccer.match_request_declined { opponent_id = data.opponent_id });
                return;
            }
            challenges[session.User.Id + ">" + friend.Id] = data;
            Send(friendSession, soccer.req.type_enum.match_request, r => r.match_request_data = new soccer.match_request { opponent_id = session.User.Id, tier_id = data.tier_id });
            Console.WriteLine("GameServer: " + session.User.DisplayName + " challenges " + friend.DisplayName);
        }

        private void DeclineChallenge(ClientSession session, soccer.match_request_declined data)
        {
            UserAccount challenger;
            if (challenges.Remove(data.opponent_id + ">" + session.User.Id) && accountsById.TryGetValue(data.opponent_id, out challenger) && SessionOf(challenger) != null)
            {
                Send(SessionOf(challenger), soccer.req.type_enum.match_request_declined, r => r.match_request_declined_data = new soccer.match_request_declined { opponent_id = session.User.Id });
            }
        }

        /// <summary>The challenged friend queueing takes the challenge: the challenger is told and, once it queues
        /// too, the two play. A queue for a friend with no challenge between them is declined.</summary>
        private void EnterChallenge(ClientSession session, soccer.enter_game_queue_request data)
        {
            queue.RemoveAll(e => e.Session == session);
            challengeQueue.RemoveAll(e => e.Session == session);
            string taken = data.opponent_id + ">" + session.User.Id;
            QueueEntry waiting = challengeQueue.Find(e => e.Session.IsOpen && e.Session.User.Id == data.opponent_id && e.Request.opponent_id == session.User.Id);
            UserAccount challenger;
            bool accepted = challenges.ContainsKey(taken) && accountsById.TryGetValue(data.opponent_id, out challenger) && SessionOf(challenger) != null;
            soccer.enter_game_queue_result result = new soccer.enter_game_queue_result { result = soccer.enter_game_queue_result.result_enum.SUCCESS };
            Send(session, soccer.req.type_enum.enter_game_queue_response, r => r.enter_game_queue_response_data = result);
            if (waiting != null)
            {
                challengeQueue.Remove(waiting);
                Match match = new Match(this, waiting.Session, waiting.Request, session, data, random.Next(1, int.MaxValue));
                matches.Add(match);
                match.Begin();
            }
            else if (accepted)
            {
                challenges.Remove(taken);
                challengeQueue.Add(new QueueEntry { Session = session, Request = data, Since = DateTime.UtcNow });
                Send(SessionOf(accountsById[data.opponent_id]), soccer.req.type_enum.match_request, r => r.match_request_data = new soccer.match_request { opponent_id = session.User.Id, tier_id = data.tier_id });
            }
            else
            {
                Send(session, soccer.req.type_enum.match_request_declined, r => r.match_request_declined_data = new soccer.match_request_declined { opponent_id = data.opponent_id });
            }
        }

        /// <summary>Gifts and requests go to the sender's friends' inboxes; an accepted gift is paid once, an
        /// accepted request sends the asker a gift.</summary>
        private void GiftAction(ClientSession session, soccer.gift_action data)
        {
            if (data == null)
            {
                return;
            }
            bool done = false;
            if (data.type == soccer.gift_action_type.ACCEPT_GIFT)
            {
                soccer.gift_action gift = session.User.Inbox.Find(g => g.gift_id == data.gift_id);
                done = gift != null && session.User.Inbox.Remove(gift);
                if (done && gift.type == soccer.gift_action_type.SEND_GIFT)
                {
                    session.User.Coins += gift.amount;
                    soccer.user_info_update update = new soccer.user_info_update { type = soccer.user_info_update.type_enum.SOFT_CURRENCY, delta_amount = (int)gift.amount, final_amount = (int)session.User.Coins };
                    Send(session, soccer.req.type_enum.user_info_update, r => r.user_info_update_data.Add(update));
                }
                else if (done)
                {
                    UserAccount asker;
                    if (accountsById.TryGetValue(gift.from.user_id, out asker))
                    {
                        Give(session.User, asker, soccer.gift_action_type.SEND_GIFT);
                    }
                }
            }
            else
            {
                foreach (string userId in data.to_user_ids)
                {
                    UserAccount friend = Friend(session, userId);
                    if (friend != null)
                    {
                        Give(session.User, friend, data.type);
                        done = true;
                    }
                }
            }
            soccer.gift_action_result result = new soccer.gift_action_result { type = data.type, gift_id = data.gift_id };
            result.status = done ? soccer.gift_action_result.status_type.OK : soccer.gift_action_result.status_type.FAILED;
            Send(session, soccer.req.type_enum.gift_action_response, r => r.gift_action_response_data = result);
        }

        private void Give(UserAccount from, UserAccount to, soccer.gift_action_type type)
        {
            soccer.gift_action gift = new soccer.gift_action { type = type, gift_id = Guid.NewGuid().ToString("N") };
            gift.from = new soccer.gifting_exchange_party { user_id = from.Id, display_name = from.DisplayName };
            gift.amount = type == soccer.gift_action_type.SEND_GIFT ? (uint)settings.GiftCoins : 0;
            to.Inbox.Add(gift);
            ClientSession session = SessionOf(to);
            if (session != null)
            {
                Send(session, soccer.req.type_enum.gift_action_request, r => r.gift_action_request_data = gift);
            }
        }

        private static void Send(ClientSession session, soccer.req.type_enum type, Action<soccer.req> fill)
        {
            soccer.req message = new soccer.req();
            message.type = type;
            fill(message);
            session.Send(message);
        }
    }
}
