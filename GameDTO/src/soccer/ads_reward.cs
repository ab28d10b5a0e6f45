/*
 * Message with a single type field. Its enum names no values, so the field defaults to 0.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class ads_reward
    {
        public enum type_enum
        {
        }

        [ProtoMember(1)]
        public type_enum type;
    }
}
