/*
 * Protobuf product purchase with a category, product id and quantity, plus an is_test flag on tag
 * 201.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class purchase_product
    {
        [ProtoMember(201)]
        public bool is_test;
    

        [ProtoMember(1)]
        public string category;

        [ProtoMember(2)]
        public string product_id;

        [ProtoMember(3)]
        public int quantity;
    }
}
