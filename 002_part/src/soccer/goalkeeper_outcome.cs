using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class goalkeeper_outcome
    {
    }
}
