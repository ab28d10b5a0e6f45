/*
 * Message pairing a user id with an online flag.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class friend_online
    {
        [ProtoMember(1)]
        public bool online;

        [ProtoMember(2)]
        public string user_id;
    }
}
