/*
 * Protobuf-net message that pairs a subsystem_type with a token string.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class subsystem_auth_token
    {
        /// <summary>
        /// CONSENT is 1, so a new instance's type is 0, which no member names.
        /// </summary>
        public enum subsystem_type
        {
            CONSENT = 1
        }

        [ProtoMember(1)]
        public subsystem_type type;
    

        [ProtoMember(2)]
        public string token;
    }
}
