/*
 * Protobuf message holding one seasonal leaderboard id string.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class seasonal_leaderboard_registration
    {
        [ProtoMember(1)]
        public string seasonal_leaderboard_id;
    }
}
