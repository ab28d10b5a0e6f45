using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class create_session
    {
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
    }
}
