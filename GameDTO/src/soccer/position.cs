/*
 * Protobuf 2D point with double x and y coordinates.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class position
    {
        [ProtoMember(1)]
        public double x;

        [ProtoMember(2)]
        public double y;
    }
}
