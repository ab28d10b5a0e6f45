using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class wall_configuration
    {
    }
}
