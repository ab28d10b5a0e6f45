/*
 * Message identifying a friend by user id with three flags: challengeable, is_online and online,
 * each false when absent.
 */
using ProtoBuf;

namespace soccer
{
    [ProtoContract]
    public class friend_info
    {
        [ProtoMember(1)]
        public bool challengeable;

        [ProtoMember(2)]
        public bool is_online;

        [ProtoMember(3)]
        public bool online;

        [ProtoMember(4)]
        public string user_id;
    }
}
