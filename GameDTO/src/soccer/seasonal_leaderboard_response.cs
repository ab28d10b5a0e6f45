/*
 * Protobuf seasonal standings: a list of country entries plus one leaderboard_country_entry for
 * the user. The list starts empty, and the user entry is null unless sent.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class seasonal_leaderboard_response
    {
        [ProtoMember(1)]
        public List<leaderboard_country_entry> country_leaderboard = new List<leaderboard_country_entry>();

        [ProtoMember(2)]
        public leaderboard_country_entry user_leaderboard;
    }
}
