/*
 * Protobuf contract that holds only a nested enum, so an instance encodes empty.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class new_achievement_response
    {
        public enum status_type
        {
        }
    }
}
