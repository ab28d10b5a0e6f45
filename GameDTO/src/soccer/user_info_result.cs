/*
 * Protobuf-net message wrapping one user_data under tag 201, which is null when absent.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class user_info_result
    {
        public enum result_enum
        {
        }

        [ProtoMember(201)]
        public user_data user_data;
    }
}
