/*
 * Message with one long, secs_until_next, under tag 201.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class free_coins_bonus
    {
        [ProtoMember(201)]
        public long secs_until_next;
    }
}
