using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class cup_event_visible_data
    {
    }
}
