/*
 * Protobuf message with a single flag, is_player, for a lucky ball.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class lucky_ball
    {
        [ProtoMember(1)]
        public bool is_player;
    }
}
