/*
 * Message pairing an integer slot id with a string of equipped items.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class customization_info
    {
        [ProtoMember(1)]
        public string equipped_items;

        [ProtoMember(2)]
        public int slot_id;
    }
}
