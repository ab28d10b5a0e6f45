using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class tier_info
    {
    }
}
