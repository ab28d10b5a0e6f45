using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class product_info
    {
    }
}
