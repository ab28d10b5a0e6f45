/*
 * Message giving a collected amount and a nested free_coins_bonus, which is null when omitted.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class collect_free_coins_result
    {
        [ProtoMember(1)]
        public int amount;

        [ProtoMember(2)]
        public free_coins_bonus free_coins_bonus;
    }
}
