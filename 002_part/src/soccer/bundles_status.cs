using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bundles_status
    {
    }
}
