using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class career_status_data
    {
    }
}
