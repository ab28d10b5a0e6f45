using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class turn_timeout
    {
    }
}
