/*
 * Three protobuf lists of leaderboard_entry, for the country, friends and world views. Each list
 * starts empty, so a list that was never sent decodes as empty instead of null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class leaderboard
    {
        [ProtoMember(1)]
        public List<leaderboard_entry> country_leaderboard = new List<leaderboard_entry>();

        [ProtoMember(2)]
        public List<leaderboard_entry> friends_leaderboard = new List<leaderboard_entry>();

        [ProtoMember(3)]
        public List<leaderboard_entry> world_leaderboard = new List<leaderboard_entry>();
    }
}
