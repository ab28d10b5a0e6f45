/*
 * Protobuf contract with no members, so an instance encodes to zero bytes.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class request_match
    {
    }
}
