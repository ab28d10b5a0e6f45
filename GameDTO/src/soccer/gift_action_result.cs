/*
 * Message with a status of OK or FAILED plus the action type and gift id. OK is 0, so an absent
 * status reads as OK.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class gift_action_result
    {
        public enum status_type
        {
            OK,
            FAILED
        }

        [ProtoMember(1)]
        public status_type status;

        [ProtoMember(2)]
        public gift_action_type type;

        [ProtoMember(3)]
        public string gift_id;
    }
}
