/*
 * Protobuf lucky shot state: the ids already won, a prize id, a setup id and the seconds until the
 * next free lucky shot.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class lucky_shot
    {
        [ProtoMember(1)]
        public List<int> already_won = new List<int>();

        [ProtoMember(2)]
        public int prizeId;

        [ProtoMember(3)]
        public long secs_until_next_free_lucky_shot;

        [ProtoMember(4)]
        public int setupId;
    }
}
