/*
 * Protobuf wrapper holding a single leaderboard_award, which is null unless sent.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class seasonal_leaderboard_result
    {
        [ProtoMember(1)]
        public leaderboard_award award;
    }
}
