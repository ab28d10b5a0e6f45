using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class extra_time
    {
    }
}
