using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class match_request
    {
    }
}
