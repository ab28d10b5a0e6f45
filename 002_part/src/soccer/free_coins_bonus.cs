using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class free_coins_bonus
    {
    }
}
