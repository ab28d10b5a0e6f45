/*
 * Protobuf message with one objective_type field, which is sent as its integer value.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class mission_progress_update
    {
        public enum objective_type_enum
        {
        }

        [ProtoMember(1)]
        public objective_type_enum objective_type;
    }
}
