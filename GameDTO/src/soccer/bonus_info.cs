/*
 * Message with origin and type fields. Both enums declare no names, so each field reads as 0 when
 * absent.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class bonus_info
    {
        public enum origin_enum
        {
        }

        public enum type_enum
        {
        }

        [ProtoMember(1)]
        public origin_enum origin;

        [ProtoMember(2)]
        public type_enum type;
    }
}
