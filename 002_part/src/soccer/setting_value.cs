using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class setting_value
    {
    }
}
