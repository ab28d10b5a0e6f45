/*
 * Protobuf-net message with one flag, request_user_info, under tag 1.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class update_client_state
    {
        [ProtoMember(1)]
        public bool request_user_info;
    }
}
