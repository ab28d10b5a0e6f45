/*
 * Protobuf-net vector of three doubles, x, y and z, tagged 1 to 3.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class vector
    {
        [ProtoMember(1)]
        public double x;

        [ProtoMember(2)]
        public double y;

        [ProtoMember(3)]
        public double z;
    }
}
