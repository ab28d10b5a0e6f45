/*
 * Protobuf-net contract whose single member, id, travels under tag 1.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class tier_info
    {
        [ProtoMember(1)]
        public int id;
    }
}
