/*
 * Protobuf request that carries one integer slot id for opening a timed bag.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class open_timed_bag_for_slot_request
    {
        [ProtoMember(1)]
        public int slot_id;
    }
}
