/*
 * Protobuf pair of a string key and a string value, used in lists.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class kv_map
    {
        [ProtoMember(1)]
        public string key;

        [ProtoMember(2)]
        public string value;
    }
}
