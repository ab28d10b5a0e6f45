using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class gift_action
    {
    }
}
