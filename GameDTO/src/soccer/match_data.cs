/*
 * Protobuf message with one state field, sent as its integer value.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class match_data
    {
        public enum state_enum
        {
        }

        [ProtoMember(1)]
        public state_enum state;
    }
}
