using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bag_response
    {
    }
}
