using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class lucky_ball
    {
    }
}
