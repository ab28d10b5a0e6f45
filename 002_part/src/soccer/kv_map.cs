using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class kv_map
    {
    }
}
