using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class shop_cards
    {
    }
}
