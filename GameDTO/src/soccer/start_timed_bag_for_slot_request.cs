/*
 * Protobuf-net message holding one slot_id, an int sent under tag 1.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class start_timed_bag_for_slot_request
    {
        [ProtoMember(1)]
        public int slot_id;
    }
}
