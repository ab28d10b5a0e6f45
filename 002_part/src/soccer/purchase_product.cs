using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class purchase_product
    {
    }
}
