/*
 * Protobuf timing message with a double timestamp and a double opponent round-trip time.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class pang
    {
        [ProtoMember(201)]
        public double timestamp;

        [ProtoMember(202)]
        public double opponent_rtt;
    }
}
