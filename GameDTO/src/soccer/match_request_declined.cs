/*
 * Protobuf message that names an opponent id along with a rematch flag.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class match_request_declined
    {
        [ProtoMember(1)]
        public bool is_rematch;

        [ProtoMember(2)]
        public string opponent_id;
    }
}
