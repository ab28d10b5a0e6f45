/*
 * Protobuf-net message returning one token string under tag 201.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class upgrade_guest_result
    {
        public enum result_enum
        {
        }

        [ProtoMember(201)]
        public string token;
    }
}
