using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class referee_request_goalkeeper
    {
    }
}
