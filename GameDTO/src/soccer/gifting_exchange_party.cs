/*
 * Protobuf message pairing a user id with a display name string.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class gifting_exchange_party
    {
        [ProtoMember(1)]
        public string display_name;

        [ProtoMember(2)]
        public string user_id;
    }
}
