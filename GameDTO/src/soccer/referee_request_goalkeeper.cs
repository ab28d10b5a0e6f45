/*
 * Protobuf message that carries a single player id string.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class referee_request_goalkeeper
    {
        [ProtoMember(1)]
        public string player_id;
    }
}
