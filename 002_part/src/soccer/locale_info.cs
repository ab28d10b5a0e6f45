using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class locale_info
    {
    }
}
