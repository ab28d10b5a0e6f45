/*
 * Protobuf report of a minigame hit, with the hit index, setup id and the x and y hit coordinates
 * on tags 201 to 204.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class minigame_result
    {
        [ProtoMember(201)]
        public int hit_index;

        [ProtoMember(202)]
        public int setup_id;

        [ProtoMember(203)]
        public float hit_x;

        [ProtoMember(204)]
        public float hit_y;
    }
}
