/*
 * Protobuf-net message that names a player by its string player_id.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class turn_timeout
    {
        [ProtoMember(1)]
        public string player_id;
    }
}
