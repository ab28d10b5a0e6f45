using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class ping
    {
    }
}
