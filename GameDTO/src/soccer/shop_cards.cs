/*
 * Protobuf list of shop cards plus a float count of seconds remaining.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class shop_cards
    {
        [ProtoMember(1)]
        public List<shop_card> cards = new List<shop_card>();

        [ProtoMember(2)]
        public float seconds_remaining;
    }
}
