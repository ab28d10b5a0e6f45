/*
 * Protobuf record of items won, with an item id, a quantity and a duplicate_id.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class item_won
    {
        [ProtoMember(1)]
        public int duplicate_id;

        [ProtoMember(2)]
        public int items_id;

        [ProtoMember(3)]
        public int quantity;
    }
}
