/*
 * Protobuf list of leaderboard_result entries plus an unsigned 64-bit winnings value.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class leaderboard_result_info_list
    {
        [ProtoMember(1)]
        public List<leaderboard_result> leaderboards = new List<leaderboard_result>();

        [ProtoMember(2)]
        public ulong winnings;
    }
}
