/*
 * Protobuf-net record of a timed bag: its status, id, slot_id and two long timing values, plus an
 * is_opening flag.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class user_timed_bag
    {
        public enum status_enum
        {
        }

        [ProtoMember(1)]
        public status_enum status;

        /// <summary>
        /// Tags 201 to 203 are declared between tags 1 and 2 to 3; protobuf-net matches members by
        /// tag, not by declaration order.
        /// </summary>
        [ProtoMember(201)]
        public long expiration_time;

        [ProtoMember(202)]
        public long remaining_time;

        [ProtoMember(203)]
        public bool is_opening;
    

        [ProtoMember(2)]
        public int id;

        [ProtoMember(3)]
        public int slot_id;
    }
}
