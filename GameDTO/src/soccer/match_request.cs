/*
 * Protobuf request that names an opponent, a tier id and whether it is a rematch.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class match_request
    {
        [ProtoMember(1)]
        public bool is_rematch;

        [ProtoMember(2)]
        public string opponent_id;

        [ProtoMember(3)]
        public int tier_id;
    }
}
