/*
 * Protobuf award that gives an amount in one of two currency types.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class leaderboard_award
    {
        public enum result_type
        {
            SOFT_CURRENCY = 1,
            /// <summary>
            /// HARD_CURRENCY is 2 implicitly, and a type left unset reads as 0, which names no
            /// member.
            /// </summary>
            HARD_CURRENCY
        }

        [ProtoMember(1)]
        public result_type type;
    

        [ProtoMember(2)]
        public int amount;
    }
}
