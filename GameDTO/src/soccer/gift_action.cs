/*
 * Message for a gift action. It holds the gift_action_type, the gift id, a repeated list of target
 * user ids, the sending gifting_exchange_party and an unsigned amount.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class gift_action
    {
        [ProtoMember(1)]
        public gift_action_type type;

        [ProtoMember(2)]
        public string gift_id;

        [ProtoMember(3)]
        public List<string> to_user_ids = new List<string>();

        [ProtoMember(4)]
        public gifting_exchange_party from;

        [ProtoMember(5)]
        public uint amount;
    }
}
