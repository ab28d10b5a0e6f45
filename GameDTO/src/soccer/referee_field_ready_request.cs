/*
 * Protobuf contract that holds only a nested enum, so an instance encodes empty.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class referee_field_ready_request
    {
        public enum game_type_enum
        {
        }
    }
}
