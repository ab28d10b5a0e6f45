using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class shop_card
    {
    }
}
