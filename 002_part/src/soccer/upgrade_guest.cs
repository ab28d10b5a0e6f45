using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class upgrade_guest
    {
    }
}
