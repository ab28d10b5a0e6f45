/*
 * Protobuf-net login request. It carries credentials and tokens as strings, the client version and
 * device platform as integers, a nested login context and locale, and the realm the session is
 * for.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class create_session
    {
        /// <summary>
        /// NOT_LOGGED through Prod take the values 0 to 4. The lower-case and mixed-case names are
        /// aliases for GUEST (1) and FACEBOOK (2), so parsing by name accepts those spellings while
        /// the wire value stays 1 or 2.
        /// </summary>
        public enum realm_enum
        {
            NOT_LOGGED,
            GUEST,
            FACEBOOK,
            anon,
            Prod,
            Guest = GUEST,
            guest = GUEST,
            FB = FACEBOOK,
            facebook = FACEBOOK
        }
    

        [ProtoMember(1)]
        public string alternate_token;

        [ProtoMember(2)]
        public string authentication_token;

        [ProtoMember(3)]
        public int client_version;

        [ProtoMember(4)]
        public login_context context;

        [ProtoMember(5)]
        public string device_name;

        [ProtoMember(6)]
        public int device_platform;

        [ProtoMember(7)]
        public string iad;

        [ProtoMember(8)]
        public locale_info locale;

        [ProtoMember(9)]
        public string openuid;

        [ProtoMember(10)]
        public string password;

        [ProtoMember(11)]
        public string push_notification_token;

        [ProtoMember(12)]
        public realm_enum realm;

        [ProtoMember(13)]
        public string username;
    }
}
