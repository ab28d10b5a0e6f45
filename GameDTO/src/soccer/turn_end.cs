/*
 * Protobuf-net message with two int members and a turn_end_type.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class turn_end
    {
        /// <summary>
        /// By implicit increment the values run ANNOUNCE 1, CLEAR 2, OUT 3 and TIMEOUT 4; inserting
        /// a member shifts every later value on the wire.
        /// </summary>
        public enum turn_end_type
        {
            ANNOUNCE = 1,
            CLEAR,
            OUT,
            TIMEOUT
        }
    

        [ProtoMember(1)]
        public int distance;

        [ProtoMember(2)]
        public int lateralIndex;

        [ProtoMember(3)]
        public turn_end_type type;
    }
}
