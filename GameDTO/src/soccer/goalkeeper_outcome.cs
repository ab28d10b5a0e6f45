/*
 * Protobuf record of one goalkeeper reaction: animation and hitbox ids, save and mirror flags,
 * speed, movement and target vectors, and a timestamp.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class goalkeeper_outcome
    {
        [ProtoMember(1)]
        public int animation_id;

        [ProtoMember(2)]
        public bool ball_saved;

        [ProtoMember(3)]
        public vector delta_movement;

        [ProtoMember(4)]
        public int hitbox_id;

        [ProtoMember(5)]
        public bool mirrored;

        [ProtoMember(6)]
        public float speed;

        [ProtoMember(7)]
        public vector target;

        /// <summary>
        /// A float keeps about seven significant digits, so near 100000 the gap between
        /// neighbouring values is about 0.0078.
        /// </summary>
        [ProtoMember(8)]
        public float timestamp;
    }
}
