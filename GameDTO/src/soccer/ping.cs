/*
 * Protobuf ping with an id, the player's round-trip time as a float and a double timestamp.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class ping
    {
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public float player_rtt;

        [ProtoMember(3)]
        public double timestamp;
    }
}
