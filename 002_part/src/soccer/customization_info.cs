using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class customization_info
    {
    }
}
