using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class cup_event_wrapped_data
    {
    }
}
