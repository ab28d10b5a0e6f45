/*
 * Protobuf purchase with a currency string, an integer price, a product id and an extra data
 * string on tag 201.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class purchase_other
    {
        [ProtoMember(201)]
        public string extra_data;
    

        [ProtoMember(1)]
        public string currency;

        [ProtoMember(2)]
        public int price;

        [ProtoMember(3)]
        public string product_id;
    }
}
