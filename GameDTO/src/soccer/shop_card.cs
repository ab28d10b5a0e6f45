/*
 * Protobuf shop card with an id, accepted currency strings, prize ids, a quantity, a buy limit and
 * a remaining count. Both lists start empty, so they are never null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class shop_card
    {
        [ProtoMember(1)]
        public List<string> currencies = new List<string>();

        [ProtoMember(2)]
        public int id;

        [ProtoMember(3)]
        public int max_buyable;

        [ProtoMember(4)]
        public List<int> prizes = new List<int>();

        [ProtoMember(5)]
        public int quantity;

        [ProtoMember(6)]
        public int remaining;
    }
}
