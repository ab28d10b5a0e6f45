/*
 * Protobuf result for one kind of leaderboard: its type, an optional award, a country or league
 * scope and a list of top players that starts empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class leaderboard_result
    {
        public enum result_type
        {
            /// <summary>
            /// Values run from 1 to 4, with COUNTRY at 2, FRIENDS at 3 and LEAGUE at 4. Reordering
            /// the members changes the numbers sent on the wire.
            /// </summary>
            WORLD = 1,
            COUNTRY,
            FRIENDS,
            LEAGUE
        }

        [ProtoMember(1)]
        public result_type type;

        [ProtoMember(201)]
        public leaderboard_award award;
    

        [ProtoMember(2)]
        public string country;

        [ProtoMember(3)]
        public uint league;

        [ProtoMember(4)]
        public List<leaderboard_entry> top_players = new List<leaderboard_entry>();
    }
}
