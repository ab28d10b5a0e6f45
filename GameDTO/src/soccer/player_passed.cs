/*
 * Protobuf message holding one leaderboard type value, sent as an integer.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class player_passed
    {
        public enum leaderboard_type
        {
        }

        [ProtoMember(1)]
        public leaderboard_type type;
    }
}
