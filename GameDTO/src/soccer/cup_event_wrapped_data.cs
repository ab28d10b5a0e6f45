/*
 * Message nesting a cup_event_status_data beside a string naming the cup event type.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class cup_event_wrapped_data
    {
        [ProtoMember(1)]
        public cup_event_status_data cup_event_status;

        [ProtoMember(2)]
        public string cup_event_type;
    }
}
