/*
 * Protobuf-net contract with no members; it serializes as an empty message.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class ab_test_group_value
    {
    }
}
