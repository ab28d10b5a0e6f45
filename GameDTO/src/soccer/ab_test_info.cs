/*
 * Protobuf-net message pairing a test group with a name, both as strings.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class ab_test_info
    {
        [ProtoMember(1)]
        public string group;

        [ProtoMember(2)]
        public string name;
    }
}
