/*
 * Protobuf pair of an integer product id and its quantity.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class product_info
    {
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public int quantity;
    }
}
